/// <summary>
/// SQLite4Unity3d row for a named vehicle preset with an auto-incremented key, an integer image ID
/// and an integer colour ID; TacoPresets carries this key as IDVehiclePreset.
/// </summary>
public class VehiclePresets{

	public VehiclePresets () {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.PrimaryKey]
	[SQLite4Unity3d.AutoIncrement]
	public int IDVehiclePreset { get; set; }

	public string Name { get; set; }

	public int IDVehicleImage { get; set; }

	public int IDColor { get; set; }


	public override string ToString()
	{
		return string.Format("[VehiclePresets: IDVehiclePreset={0}, Name={1}, IDVehicleImage={2}, IDColor={3}]", IDVehiclePreset, Name, IDVehicleImage, IDColor);
	}

}
