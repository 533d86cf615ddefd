using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SQLite4Unity3d;
using System.Linq;
using System;
using UnityEngine.UI;
using System.IO;

public class DataService
{
	private SQLiteConnection _connection;
	private bool bPurge = false;

	public DataService(string DatabaseName)
	{
		#if UNITY_EDITOR
		var dbPath = string.Format(@"Assets/BD/{0}", DatabaseName);
		#else
		var dbPath = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseName);

		WWW reader;
		if (!File.Exists (dbPath)) {
			Debug.Log ("Database not in Persistent path");
			string firstPath = "jar:file://" + Application.dataPath + "!/assets/" + DatabaseName;
			reader = new WWW (firstPath);
			while (!reader.isDone);
			
			File.WriteAllBytes(dbPath, reader.bytes);
			Debug.Log ("Database written");
		}
		#endif

		_connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
	}

	public void PurgeDB()
	{
		bPurge = true;
	}

	public void BeginTransaction()
	{
		_connection.BeginTransaction();
	}

	public void Commit()
	{
		_connection.Commit();
	}

	public void Rollback()
	{
		_connection.Rollback();
	}

	public void FillDB()
	{
		if (bPurge || isDBEmpty()) { // para asegurarnos que no quede información de debug sin limpiar
			ResetAutoIncrements ();
			FillKms ();
			FillThresholdTimeUnitTypes();
			FillVehicleImages();
			FillTacoImages();
			FillServiceHistory ();
			FillVehiclePresets();
			FillTacoPresets();
			PurgeTacos ();
		}
	}

	private void ResetAutoIncrements()
	{
		_connection.Execute ("delete from sqlite_sequence;");
	}

	public bool isDBEmpty()
	{
		return _connection.Table<TacoImages> ().Count () == 0;
	}

	private void PurgeTacos()
	{
		_connection.DeleteAll<Tacos>();
	}

	public void CreateTutorialVehicle(int idVehicleImg, string name, int idColor, long inscriptionDate)
	{
		Globals.Log ("DataService", "CreateTutorialVehicle()");

		_connection.DeleteAll<Vehicles> ();
		_connection.DeleteAll<Tacos> ();

		//Creo el vehiculo del tutorial
		CreateVehicle(idVehicleImg, name, idColor, inscriptionDate);
	}

	private void FillServiceHistory()
	{
		_connection.DeleteAll<TacoServiceHistory> ();
	}

	private void FillKms()
	{
		_connection.DeleteAll<KmsHistory> ();
		_connection.DeleteAll<Kms> ();
	}

	private void FillThresholdTimeUnitTypes()
	{
		_connection.DeleteAll<ThresholdTimeUnitTypes> ();
		_connection.InsertAll(new[]{
			new ThresholdTimeUnitTypes() { TimeUnit = "DIAS" },
			new ThresholdTimeUnitTypes() { TimeUnit = "SEMANAS" },
			new ThresholdTimeUnitTypes() { TimeUnit = "MESES" },
			new ThresholdTimeUnitTypes() { TimeUnit = "AÑOS" }
		});
	}

	private void FillTacoPresets()
	{	
		_connection.DeleteAll<TacoPresets> ();
		_connection.InsertAll(new[]{
			new TacoPresets(){ Name = "SERVICE", IDTacoImage = 1, IDVehiclePreset = 1, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 10000 },
			new TacoPresets(){ Name = "ALINEACION Y BALANCEO", IDTacoImage = 7, IDVehiclePreset = 1, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 10000 },
			new TacoPresets(){ Name = "RENOVACION TEFLON", IDTacoImage = 9, IDVehiclePreset = 1, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "CAMBIO DE ACEITE", IDTacoImage = 3, IDVehiclePreset = 1, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 10000 },
			new TacoPresets(){ Name = "MATAFUEGO", IDTacoImage = 9, IDVehiclePreset = 1, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "VTV", IDTacoImage = 9, IDVehiclePreset = 1, PresetThresholdTime = 24, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "LAVADO", IDTacoImage = 2, IDVehiclePreset = 1, PresetThresholdTime = 15, PresetThresholdTimeUnitType = 0, PresetThresholdKm = 100 },
			                            
			new TacoPresets(){ Name = "SERVICE", IDTacoImage = 1, IDVehiclePreset = 2, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 1000 },
			new TacoPresets(){ Name = "PAGAR SEGURO", IDTacoImage = 1, IDVehiclePreset = 2, PresetThresholdTime = 1, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "REVISION DE LUCES", IDTacoImage = 9, IDVehiclePreset = 2, PresetThresholdTime = 1, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0},
			new TacoPresets(){ Name = "CAMBIO DE ACEITE", IDTacoImage = 3, IDVehiclePreset = 2, PresetThresholdTime = 6, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 2000},
			new TacoPresets(){ Name = "FILTRO DE ACEITE", IDTacoImage = 3, IDVehiclePreset = 2, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 4000},
			new TacoPresets(){ Name = "VTV", IDTacoImage = 9, IDVehiclePreset = 2, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0},
			new TacoPresets(){ Name = "LAVADO", IDTacoImage = 2, IDVehiclePreset = 2, PresetThresholdTime = 15, PresetThresholdTimeUnitType = 0, PresetThresholdKm = 100},
			                            
			new TacoPresets(){ Name = "SERVICE", IDTacoImage = 1, IDVehiclePreset = 4, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 7500 },
			new TacoPresets(){ Name = "CAMBIO DE ACEITE", IDTacoImage = 3, IDVehiclePreset = 4, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 10000 },
			new TacoPresets(){ Name = "MATAFUEGO", IDTacoImage = 9, IDVehiclePreset = 4, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "VTV", IDTacoImage = 9, IDVehiclePreset = 4, PresetThresholdTime = 24, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			                            
			new TacoPresets(){ Name = "FRENOS", IDTacoImage = 6, IDVehiclePreset = 3, PresetThresholdTime = 3, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 600 },
			new TacoPresets(){ Name = "LAVADO", IDTacoImage = 2, IDVehiclePreset = 3, PresetThresholdTime = 1, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "AIRE NEUMATICOS", IDTacoImage = 7, IDVehiclePreset = 3, PresetThresholdTime = 15, PresetThresholdTimeUnitType = 0, PresetThresholdKm = 100 },
			                            
			new TacoPresets(){ Name = "BENGALAS", IDTacoImage = 1, IDVehiclePreset = 5, PresetThresholdTime = 3, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "LAVADO", IDTacoImage = 2, IDVehiclePreset = 5, PresetThresholdTime = 6, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "MOTOR", IDTacoImage = 4, IDVehiclePreset = 5, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 120 },
			                            
			new TacoPresets(){ Name = "BENGALAS", IDTacoImage = 1, IDVehiclePreset = 6, PresetThresholdTime = 3, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "LAVADO", IDTacoImage = 2, IDVehiclePreset = 6, PresetThresholdTime = 6, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 0 },
			new TacoPresets(){ Name = "MOTOR", IDTacoImage = 4, IDVehiclePreset = 6, PresetThresholdTime = 12, PresetThresholdTimeUnitType = 2, PresetThresholdKm = 120 },

		});
	}

	private void FillVehicleImages()
	{
		_connection.DeleteAll<VehicleImages> ();
		_connection.InsertAll(new[]{
			new VehicleImages(){ ImageFile = "veh_auto" },
			new VehicleImages(){ ImageFile = "veh_moto" },
			new VehicleImages(){ ImageFile = "veh_bici" },
			new VehicleImages(){ ImageFile = "veh_camion" },
			new VehicleImages(){ ImageFile = "veh_barco" },
			new VehicleImages(){ ImageFile = "veh_avion" }
		});
	}

	private void FillVehiclePresets()
	{
		_connection.DeleteAll<VehiclePresets> ();
		_connection.InsertAll(new[]{
			new VehiclePresets() { Name = "AUTOMOVIL", IDVehicleImage = 1, IDColor = 1 },
			new VehiclePresets() { Name = "MOTOCICLETA", IDVehicleImage = 2, IDColor = 2 },
			new VehiclePresets() { Name = "BICICLETA", IDVehicleImage = 3, IDColor = 3 },
			new VehiclePresets() { Name = "CAMION", IDVehicleImage = 4, IDColor = 4 },
			new VehiclePresets() { Name = "BARCO", IDVehicleImage = 5, IDColor = 5 },
			new VehiclePresets() { Name = "AVION", IDVehicleImage = 6, IDColor = 6 }
		});

		_connection.DeleteAll<Vehicles>();
	}

	private void FillTacoImages()
	{
		_connection.DeleteAll<TacoImages> ();
		_connection.InsertAll(new[]{
			new TacoImages(){ ImageFile = "tac_welneza" },
			new TacoImages(){ ImageFile = "tac_lavado" },
			new TacoImages(){ ImageFile = "tac_aceite" },
			new TacoImages(){ ImageFile = "tac_motor" },
			new TacoImages(){ ImageFile = "tac_bateria" },
			new TacoImages(){ ImageFile = "tac_frenos" },
			new TacoImages(){ ImageFile = "tac_neumaticos" },
			new TacoImages(){ ImageFile = "tac_direccion" },
			new TacoImages(){ ImageFile = "tac_generico" }
		});
	}

	public int GetKms(int vehicleId)
	{
		return LoadKms (vehicleId).LastUpdateValue;
	}

	public void DeleteVehicle(int vehicleId)
	{
		Globals.Log ("_DateService", "DeleteVehicle (" + vehicleId + ")");

		DeleteServicesFromVehicleId (vehicleId);

		DeleteVehiclesTacos (vehicleId);

		DeleteKms (vehicleId);

		_connection.Execute ("update Vehicles set Deleted = " + 1 + ", Synchronized = " + 0 + " where IDVehicle = " + vehicleId + ";");
	}

	public void DeleteVehicleFromBD(int vehicleId)
	{
		_connection.Execute ("delete from vehicles where IDVehicle = " + vehicleId + ";");
	}

	public void DeleteVehiclesTacos(int vehicleId)
	{
		Globals.Log ("_DateService", "DeleteVehiclesTacos (" + vehicleId + ")");

		_connection.Execute ("delete from tacos where IDVehicle = " + vehicleId + ";");
	}

	public void DeleteTaco(int tacoId, int vehicleId)
	{
		Globals.Log ("_DateService", "DeleteTaco (" + tacoId + ")");

		DeleteServicesFromTacoId (tacoId);

		_connection.Execute ("delete from tacos where IDTaco = " + tacoId + ";");

		//actualizar sync
		UnSyncVehicle(vehicleId);
	}

	public void DeleteKms(int vehicleId)
	{
		Globals.Log ("_DateService", "DeleteKms (" + vehicleId + ")");

		_connection.Execute ("delete from kms where IDVehicle = " + vehicleId + ";");
	}

	public void DeleteServicesFromTacoId(int tacoId)
	{
		Globals.Log ("_DateService", "DeleteServicesFromTacoId (" + tacoId + ")");

		_connection.Execute ("delete from tacoservicehistory where IDTaco = " + tacoId + ";");
	}

	public void DeleteServicesFromVehicleId(int vehicleId)
	{
		Globals.Log ("_DateService", "DeleteServicesFromVehicleId (" + vehicleId + ")");

		_connection.Execute ("delete from tacoservicehistory where IDVehicle = " + vehicleId + ";");
	}

	public void SaveKms(int vehicleId, int newValue, bool bDefaultKms = false)
	{
		_connection.Execute ("delete from kms where IDVehicle = " + vehicleId + ";");

		long milliseconds = Globals.TPDateTimeToMillisecondsNow ();
		_connection.Execute ("insert into Kms(IDVehicle,LastUpdateValue,LastUpdateTimestamp) values (" + vehicleId + "," + newValue + "," + milliseconds + ");");
		_connection.Execute ("insert into KmsHistory(IDVehicle,UpdateValue,UpdateTimestamp) values (" + vehicleId + "," + newValue + "," + milliseconds + ");");

		if (!bDefaultKms) {
			UnSyncVehicle (vehicleId);
		}
	}

	public Kms LoadKms(int vehicleId)
	{		
		return _connection.Table<Kms> ().Where (x => x.IDVehicle == vehicleId).OrderByDescending (x => x.LastUpdateTimestamp).FirstOrDefault ();
	}

	public IEnumerable<TacoServiceHistory> GetTacoServiceHistory()
	{
		return _connection.Table<TacoServiceHistory> ();
	}

	public IEnumerable<TacoServiceHistory> GetTacoServiceHistory(int idTaco)
	{
		return _connection.Table<TacoServiceHistory> ().Where (x => x.IDTaco == idTaco).OrderByDescending(x => x.Timestamp);
	}

	public IEnumerable<ThresholdTimeUnitTypes> GetThresholdTimeUnitTypes ()
	{
		return _connection.Table<ThresholdTimeUnitTypes> ();
	}

	public IEnumerable<TacoPresets> GetTacoPresets()
	{
		return _connection.Table<TacoPresets>();
	}

	public IEnumerable<TacoPresets> GetTacoPresetsFromVehicleType (int vehicleType)
	{
		return _connection.Table<TacoPresets> ().Where (x => x.IDVehiclePreset == vehicleType);
	}

	public IEnumerable<TacoImages> GetTacoPresetImages()
	{
		return _connection.Table<TacoImages> ().OrderBy (x => x.IDTacoImage);
	}

	public string GetTacoPresetImage(int IDTacoImage)
	{
		return _connection.Table<TacoImages>().Where (x => x.IDTacoImage == IDTacoImage).FirstOrDefault ().ImageFile;
	}

	public int GetTacoPresetID(string tacoImage)
	{
		return _connection.Table<TacoImages>().Where (x => x.ImageFile == tacoImage).FirstOrDefault ().IDTacoImage;
	}
	
	public IEnumerable<Tacos> GetTacos(int idVehicle)
	{
		return _connection.Table<Tacos> ().Where (x => x.IDVehicle == idVehicle).OrderByDescending(x => x.LastThresholdTime);
	}

	public IEnumerable<Tacos> GetTacosById(int idVehicle)
	{
		return _connection.Table<Tacos> ().Where (x => x.IDVehicle == idVehicle).OrderBy(x => x.IDTaco);
	}
	
	public Tacos GetTaco(int idTaco)
	{
		return _connection.Table<Tacos> ().Where (x => x.IDTaco == idTaco).FirstOrDefault ();
	}
	
	public int MakeServiceTaco(int idVehicle, int idTaco, int km, long timestamp)
	{
		Globals.Log ("_DateService", "MakeServiceTaco");

		_connection.Table<TacoServiceHistory> ();

		var newTaco = new TacoServiceHistory {
			IDVehicle = idVehicle,
			IDTaco = idTaco,
			Km = km,
			Timestamp = timestamp
		};

		UnSyncVehicle (idVehicle);

		return _connection.Insert (newTaco);
	}
	
	public int CreateTaco(int idTacoImg, int idVehicle, string name, int thresholdTime, int thresholdTimeUnitType, int thresholdKm, int lastThresholdKm, long lastThresholdTime, bool bTacoDefault = false)
	{
		_connection.Table<Tacos> ();

		var newTaco = new Tacos {
			IDTacoImage = idTacoImg,
			IDVehicle = idVehicle,
			Name = name,
			ThresholdTime = thresholdTime,
			ThresholdTimeUnitType = thresholdTimeUnitType,
			ThresholdKm = thresholdKm,
			LastThresholdKm = lastThresholdKm,
			LastThresholdTime = lastThresholdTime
		};

		if (!bTacoDefault) {
			UnSyncVehicle (idVehicle);
		}

		return _connection.Insert (newTaco);
	}

	public void UpdateTaco(int IDTaco, int idTacoImg, int idVehicle, string name, int thresholdTime, int thresholdTimeUnitType, int thresholdKm, int lastThresholdKm, long lastThresholdTime)
	{
		_connection.Table<Tacos> ();

		_connection.Execute("update Tacos set IDTacoImage =" + idTacoImg + ", Name = ?, ThresholdTime = " + thresholdTime + ", ThresholdTimeUnitType = " + thresholdTimeUnitType + ", ThresholdKm = " + thresholdKm + ", LastThresholdKm = " + lastThresholdKm + ", LastThresholdTime = " + lastThresholdTime + " where IDVehicle = " + idVehicle + " and IDTaco = " + IDTaco + ";", name);

		UnSyncVehicle (idVehicle);
	}

	public IEnumerable<VehicleImages> GetVehicleImages()
	{
		return _connection.Table<VehicleImages> ();
	}

	public IEnumerable<VehiclePresets> GetVehiclePresets()
	{
		return _connection.Table<VehiclePresets> ();
	}

	public IEnumerable<Vehicles> GetVehicles()
	{
		return _connection.Table<Vehicles> ().Where (x => x.Deleted == TPConstants.VEHICLE_DELETED_NO);
	}

	public IEnumerable<Vehicles> GetUnSyncedVehicles()
	{
		return _connection.Table<Vehicles> ().Where (x => x.Synchronized != TPConstants.VEHICLE_SYNC_YES);
	}

	public Vehicles GetVehicle(int idVehicle)
	{
		return _connection.Table<Vehicles> ().Where (x => x.IDVehicle == idVehicle).FirstOrDefault ();
	}

	public int GetMaxVehicleID()
	{
		return _connection.Table<Vehicles> ().OrderByDescending (x => x.IDVehicle).Select (x => x.IDVehicle).FirstOrDefault ();
	}

	public int GetMaxVehicleGaugeID(int idVehicle)
	{
		return _connection.Table<Tacos>().Where (x => x.IDVehicle == idVehicle).OrderByDescending(x => x.IDTaco).Select(x => x.IDTaco).FirstOrDefault();
	}

	public void CreateVehicleFromServer(int idVehicle, int idVehicleImg, string name, int idColor, long inscriptionDate)
	{
		_connection.Execute("insert into Vehicles(IDVehicle,IDVehicleImage,Name,IDColor,PurchaseDate,Synchronized,Deleted) values (" + idVehicle + "," + idVehicleImg + ", ?," + idColor + "," + inscriptionDate + ", " + 2 + ", 0" + ");", name);
	}

	public void CreateTacoFromServer(int IDVehicle, int IDTaco, int IDTacoImage, string Name, int thresholdTime, int thresholdTimeUnitType, int ThresholdKm, long LastThresholdTime, long lastThresholdKm)
	{
		_connection.Execute("insert into Tacos(IDVehicle,IDTaco,IDTacoImage,Name,ThresholdTime,ThresholdTimeUnitType,ThresholdKm,LastThresholdTime,LastThresholdKm) values (" + IDVehicle + "," + IDTaco + "," + IDTacoImage + ",?," + thresholdTime + "," + thresholdTimeUnitType + "," + ThresholdKm + "," + LastThresholdTime + "," + lastThresholdKm + ");", Name);
	}

	public void CreateTacoServiceHistoryFromServer(int IDVehicle, int IDTaco, int Km, long Timestamp)
	{
		_connection.Execute("insert into TacoServiceHistory(IDVehicle,IDTaco,Km,Timestamp) values (" + IDVehicle + "," + IDTaco + "," + Km + "," + Timestamp + ");");
	}

	public void CreateKmsFromServer(int vehicleId, int newValue, long milliseconds)
	{
		_connection.Execute ("delete from kms where IDVehicle = " + vehicleId + ";");
		_connection.Execute ("insert into Kms(IDVehicle,LastUpdateValue,LastUpdateTimestamp) values (" + vehicleId + "," + newValue + "," + milliseconds + ");");
	}

	public void CreateKmsHistoryFromServer(int vehicleId, int value, long millisecs)
	{
		_connection.Execute ("insert into KmsHistory(IDVehicle,UpdateValue,UpdateTimestamp) values (" + vehicleId + "," + value + "," + millisecs + ");");
	}

	public void CreateVehicle(int idVehicleImg, string name, int idColor, long inscriptionDate)
	{
		_connection.Table<Vehicles> ();
		
		var newVehicle = new Vehicles {
			IDVehicleImage = idVehicleImg,
			Name = name,
			IDColor = idColor,
			PurchaseDate = inscriptionDate,
			Synchronized = TPConstants.VEHICLE_SYNC_NO_CREATE,
			Deleted = TPConstants.VEHICLE_DELETED_NO
		};

		_connection.Insert (newVehicle);

		var vNew = _connection.Table<Vehicles>().OrderByDescending (x => x.IDVehicle).FirstOrDefault ();

		//creo el kms nuevo
		var KmsData = _connection.Table<Kms>().Where (x => x.IDVehicle == vNew.IDVehicle).FirstOrDefault();

		long millisecs = Globals.TPDateTimeToMillisecondsNow ();

		//Creo los tacos por defecto
		var vehiclePresetPertenence = GetTacoPresetsFromVehicleType (idVehicleImg);
		foreach (var pPreset in vehiclePresetPertenence) {
			CreateTaco (pPreset.IDTacoImage, vNew.IDVehicle, pPreset.Name, pPreset.PresetThresholdTime, pPreset.PresetThresholdTimeUnitType, pPreset.PresetThresholdKm, KmsData != null ? KmsData.LastUpdateValue : 0, inscriptionDate, true);
		}

		_connection.Table<Kms> ();
		Globals.Log ("DataService", "IDVeh: " + vNew.IDVehicle);
		SaveKms(vNew.IDVehicle, KmsData != null ? KmsData.LastUpdateValue : 0, true);
	}

	public void SyncVehicle(int idVehicle)
	{
		SetSyncVehicle (idVehicle, TPConstants.VEHICLE_SYNC_YES);
	}

	public void UnSyncVehicle(int idVehicle)
	{
		SetSyncVehicle (idVehicle, TPConstants.VEHICLE_SYNC_NO_UPDATE);
	}

	public void UnSyncAllVehicles()
	{
		_connection.Execute ("update Vehicles set Synchronized = " + 0 + ";");
	}

	public void SetSyncVehicle(int idVehicle, int sync)
	{
		//Ver si ya se había actualizado una vez, sino que parta desde 1
		if (sync == TPConstants.VEHICLE_SYNC_NO_UPDATE) {
			_connection.Execute ("update Vehicles set Synchronized = " + sync + " where IDVehicle = " + idVehicle + " AND Synchronized != " + 0 + ";");
		} else {
			_connection.Execute ("update Vehicles set Synchronized = " + sync + " where IDVehicle = " + idVehicle + ";");
		}
	}

	public void UpdateVehicle(int idVehicle, int idVehicleImg, string name, int idColor, long inscriptionDate)
	{
		Globals.Log("DataService", "UpdateVehicle()");

		_connection.Execute("update Vehicles set IDVehicleImage =" + idVehicleImg + ", Name = ?, IDColor = " + idColor + ", PurchaseDate = " + inscriptionDate + ", Synchronized = " + 1 + " where IDVehicle = " + idVehicle + ";", name);
	}

	public TacoServiceHistory LoadTacoServiceHist(int vehicleId)
	{		
		return _connection.Table<TacoServiceHistory> ().Where (x => x.IDVehicle == vehicleId).OrderByDescending (x => x.Km).FirstOrDefault ();
	}

	public IEnumerable<VehiclesTacos> GetVehiclesTacos()
	{
		return _connection.Query<VehiclesTacos> ("SELECT v.IDVehicle, Kms.LastUpdateValue, Kms.LastUpdateTimestamp, v.IDVehicleImage, v.Name AS VehicleName, v.IDColor, v.PurchaseDate, t.IDTaco, t.IDTacoImage, t.Name as TacoName, t.ThresholdTime, t.ThresholdTimeUnitType, t.ThresholdKm, t.LastThresholdTime, t.LastThresholdKm FROM Vehicles v JOIN Kms ON v.IDVehicle = Kms.IDVehicle LEFT JOIN Tacos t ON v.IDVehicle = t.IDVehicle ORDER BY v.IDVehicle, t.IDTaco");
	}

	public IEnumerable<KmsHistory> GetKmsHistory(int vehicleId)
	{
		return _connection.Table<KmsHistory>().Where (x => x.IDVehicle == vehicleId).OrderByDescending(x => x.UpdateTimestamp);
	}

	public bool AnyMaintenanceMade(int idVehicle)
	{
		return false;
	}

	public void UpdateVehicleGaugesPurchaseDate(int vehicleId, long purchaseDate)
	{
		_connection.Execute("UPDATE Tacos SET LastThresholdTime = " + purchaseDate + " WHERE IDVehicle = " + vehicleId + ";");
	}
}
