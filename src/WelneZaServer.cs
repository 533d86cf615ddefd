/*
 * Turns locally stored vehicle, odometer and gauge data into JSON with MiniJSON and sends it to a
 * REST API, and can also pull the server's copy back into the local SQLite store. Outgoing
 * requests go through one of two paths: POST wraps the older WWW class and returns the live
 * request, while REQUEST and its GET, POST2, DELETE and PUT wrappers use UnityWebRequest and
 * report through a callback. The session token is shared state: SetToken must be called first,
 * because payloads and headers read it when they are built. GetAllData runs as a coroutine and
 * reports only through bFinishedSync and sGetAllDataMessage, which callers poll with FinishedSync
 * and GetAllDataResult. Local reads and writes go through a new DataService on the same SQLite
 * file each time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class WelneZaServer : MonoBehaviour
{
	/// <summary>
	/// Cleared when GetAllData starts and set when it ends, on every path through that method,
	/// including server errors.
	/// </summary>
	private bool bFinishedSync = false;
	/// <summary>
	/// Empty after a successful GetAllData; any text means failure, and the same test decides
	/// whether the import is rolled back.
	/// </summary>
	private string sGetAllDataMessage = string.Empty;
	/// <summary>
	/// Empty until SetToken is called. It goes out both as an ApiKey field inside JSON bodies and
	/// as an ApiKey header.
	/// </summary>
	private string sSessionToken = string.Empty;

	/// <summary>
	/// Also false before GetAllData has ever run, so a caller must start the coroutine before
	/// polling this.
	/// </summary>
	public bool FinishedSync()
	{
		return (bFinishedSync == true);
	}

	/// <summary>
	/// Only meaningful once FinishedSync returns true; before that it may be empty only because the
	/// sync is still running.
	/// </summary>
	public string GetAllDataResult()
	{
		return sGetAllDataMessage;
	}

	public void SendMaintenance(int idGauge, int currentKm, long milliseconds)
	{
		SendMaintenanceURL(idGauge, currentKm, milliseconds, "https://api.welneza.example/Maintenance");
	}

    /// <summary>
    /// The resulting body is {"ApiKey":token,"Data":{"Date":ms,"OdoCounter":km,"gauge":{"Id":id}}}.
    /// Date goes out as a raw millisecond number, unlike getVehicleJSON, which sends ISO 8601
    /// strings. Only Data is logged, so the token stays out of this log line. The returned WWW is
    /// dropped, so the outcome appears only in WaitForRequest's log.
    /// </summary>
    private void SendMaintenanceURL(int idGauge, int currentKm, long milliseconds, string URL)
    {

        Dictionary<string, int> Gauge = new Dictionary<string, int>();
        Gauge.Add("Id", idGauge);

        Dictionary<string, System.Object> Data = new Dictionary<string, System.Object>();
        Data.Add("Date", milliseconds);
        Data.Add("OdoCounter", currentKm);
        Data.Add("gauge", Gauge);

        Dictionary<string, System.Object> dictionary = new Dictionary<string, System.Object>();
        dictionary.Add("ApiKey", sSessionToken);
        dictionary.Add("Data", Data);

        string str = MiniJSON.Json.Serialize(dictionary);
        Globals.Log("WelneZaServer", "str: " + MiniJSON.Json.Serialize(Data));
        POST(URL, str);
    }

    public WWW Register(string email, string password, string confirmPassword)
    {
        return RegisterURL(email, password, confirmPassword, "https://api.welneza.example/Signup");
    }

    /// <summary>
    /// Password and ConfirmPassword are added only when password is non-empty, so a signup with
    /// just a FacebookId leaves them out. password must not be null because its Length is read.
    /// DeviceType is always 1, and the profile defaults fill any names, sex or age range the caller
    /// omits. Location is always sent empty.
    /// </summary>
    public WWW RegisterURL(string email, string password, string confirmPassword, string URL, string sFacebookId = "", int iAgeGroupMin = 1, int iAgeGroupMax = 100,
    					string sFirstName = "Nombre", string sLastName = "Apellido", string sSex = "M")
	{
		Dictionary<string, System.Object> dictionary = new Dictionary<string, System.Object>();
		dictionary.Add("DeviceId", Globals.sDeviceId);
		dictionary.Add("DeviceType", 1);
		dictionary.Add("Email", email);
		dictionary.Add("FacebookId", sFacebookId);
		if(password.Length > 0)
		{
			dictionary.Add("Password", password);
			dictionary.Add("ConfirmPassword", confirmPassword);
		}

		Dictionary<string, System.Object> Profile = new Dictionary<string, System.Object>();
		Dictionary<string, System.Object> AgeGroup = new Dictionary<string, System.Object>();
		AgeGroup.Add("Min", iAgeGroupMin);
		AgeGroup.Add("Max", iAgeGroupMax);

		Profile.Add("AgeGroup", AgeGroup);
		Profile.Add("FirstName", sFirstName);
		Profile.Add("LastName", sLastName);
		Profile.Add("Location", string.Empty);
		Profile.Add("Sex", sSex);

		dictionary.Add("Profile", Profile);

		string str = MiniJSON.Json.Serialize(dictionary);
		// Only the Profile part is logged, so the password fields in the full body never reach
		// these log lines.
		string sLog = MiniJSON.Json.Serialize(Profile);
		Debug.Log(sLog);
			Globals.Log("WelneZaServer", "str: " + sLog);
		return POST(URL, str);
	}

    /// <summary>
    /// Builds the login body without sending it; the caller posts it. Unlike RegisterURL, Password
    /// is included even when it is empty.
    /// </summary>
    public string getLoginJSON(string email, string password)
    {
        Dictionary<string, System.Object> dictionary = new Dictionary<string, System.Object>();
        dictionary.Add("DeviceId", Globals.sDeviceId);
        dictionary.Add("DeviceType", 1);
        dictionary.Add("Email", email);
        dictionary.Add("Password", password);


        return MiniJSON.Json.Serialize(dictionary);
    }

    /// <summary>
    /// The endpoint comes from the caller, and the body holds only the activation hash and the new
    /// password.
    /// </summary>
    public WWW ActivateAccount(string sHash, string password, string URL)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("Hash", sHash);
        dictionary.Add("Password", password);

        string str = MiniJSON.Json.Serialize(dictionary);
        return POST(URL, str);
    }

    /// <summary>
    /// The email is sent twice: appended to the request path and again as the Email field of the
    /// body.
    /// </summary>
    public WWW ForgotPassword(string email)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("Email", email);

        string str = MiniJSON.Json.Serialize(dictionary);
        return POST("https://api.welneza.example/ResetPassword/" + email, str);
    }

    /// <summary>
    /// Creation posts to the vehicle's gauge collection; SendGaugeUpdate posts the same body to the
    /// gauge's own path.
    /// </summary>
    public void SendGaugeCreate(int idVehicle, int idGauge, string name, int Km, long time, int idGaugeType)
    {
        SendGaugeURL(idGauge, name, Km, time, idGaugeType, "https://api.welneza.example/Vehicle/" + idVehicle + "/Gauge");
    }

    public void SendGaugeUpdate(int idVehicle, int idGauge, string name, int Km, long time, int idGaugeType)
    {
        SendGaugeURL(idGauge, name, Km, time, idGaugeType, "https://api.welneza.example/Vehicle/" + idVehicle + "/Gauge/" + idGauge);
    }

    /// <summary>
    /// Km is widened to long because both thresholds share one Dictionary&lt;string, long&gt;. The
    /// display name is nested under Type beside the type id, not at the top of Data.
    /// </summary>
    private void SendGaugeURL(int idGauge, string name, int Km, long time, int idGaugeType, string URL)
    {
        Dictionary<string, long> Thresholds = new Dictionary<string, long>();
        Thresholds.Add("Kilometers", Km);
        Thresholds.Add("Time", time); //In milliseconds

        Dictionary<string, System.Object> Type = new Dictionary<string, System.Object>();
        Type.Add("Id", idGaugeType);
        Type.Add("Name", name);

        Dictionary<string, System.Object> Data = new Dictionary<string, System.Object>();
        Data.Add("Id", idGauge);
        Data.Add("Thresholds", Thresholds);
        Data.Add("Type", Type);

        Dictionary<string, System.Object> dictionary = new Dictionary<string, System.Object>();
        dictionary.Add("ApiKey", sSessionToken);
        dictionary.Add("Data", Data);

        string str = MiniJSON.Json.Serialize(dictionary);
        Globals.Log("WelneZaServer", "str: " + MiniJSON.Json.Serialize(Data));
        POST(URL, str);
    }

    /// <summary>
    /// Sends one create request per stored gauge of the vehicle. The threshold time is converted
    /// from its stored unit and unit type to milliseconds, and IDTacoImage is sent as the gauge
    /// type id. The requests are not awaited, so they run side by side and may finish in any order.
    /// </summary>
    public void SendAllVehicleGauges(int idVehicle)
    {
        DataService ds = new DataService("welneza.sqlite");
        IEnumerable<Tacos> tacos = ds.GetTacosById(idVehicle);
        foreach (Tacos taco in tacos)
        {
            long time = Globals.GetMsFromTimeUnitWithType(taco.ThresholdTime, taco.ThresholdTimeUnitType);
            SendGaugeCreate(taco.IDVehicle, taco.IDTaco, taco.Name, taco.ThresholdKm, time, taco.IDTacoImage);
        }

    }

    /// <summary>
    /// A WWW built with a body and headers starts its request at once. The coroutine only logs the
    /// outcome when it completes. The returned object is still in flight, and callers yield on it
    /// or poll isDone.
    /// </summary>
    public WWW POST(string url, string jsonString)
    {
        UTF8Encoding enc = new UTF8Encoding();

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        headers.Add("ApiKey", sSessionToken);

        WWW www = new WWW(url, enc.GetBytes(jsonString), headers);
        StartCoroutine(WaitForRequest(www));
        if (www.error != null)
        {
            Globals.Log("WelneZaServer", "request error: " + www.error);
        }
        else
        {
            Globals.Log("WelneZaServer", "request success");
        }

        // GetAllData waits on isDone of this returned object before reading text or error.
        return www;
    }

    /// <summary>
    /// The request is disposed by the using block after the callback runs. The callback's bool is
    /// isError, so true means failure; the string is the error text on failure and the response
    /// body otherwise. Unlike POST, the Apikey header is sent only when a token is set.
    /// </summary>
    public IEnumerator REQUEST(UnityWebRequest httpMethod, System.Action<bool, string> callback, UploadHandlerRaw uhr = null)
    {
        using (UnityWebRequest www = httpMethod)
        {
            if (uhr != null)
            {
                // Replaces the upload handler created by the UnityWebRequest factory; POST2 relies
                // on this to send raw JSON.
                www.uploadHandler = uhr;
            }

            www.SetRequestHeader("Content-Type", "application/json");
            if (sSessionToken.Length > 0)
            {
                www.SetRequestHeader("Apikey", sSessionToken);
            }

            // Suspends the coroutine until the request completes, so the lines below see its final
            // state.
            yield return www.Send();

            if (www.isError)
            {
                Debug.Log("REQUEST error: " + www.error + " | url: " + www.url);

                callback(www.isError, www.error);
            }
            else
            {
                // Gives an empty string instead of throwing when the request has no download
                // handler.
                string sRes = (www.downloadHandler == null ? string.Empty : www.downloadHandler.text);
                Debug.Log("REQUEST ok: " + sRes + " | url: " + www.url);

                callback(www.isError, sRes);
            }
        }
    }

    /// <summary>
    /// GET and the other wrappers only build the request. Nothing is sent until the returned
    /// enumerator is run, for example by StartCoroutine.
    /// </summary>
    public IEnumerator GET(string URL, System.Action<bool, string> callback)
    {
        UnityWebRequest r = UnityWebRequest.Get(URL);
        return REQUEST(r, callback);
    }

    /// <summary>
    /// The body passed to UnityWebRequest.Post is not what goes out: REQUEST swaps in uhr, so the
    /// raw UTF-8 JSON bytes are sent with a JSON content type.
    /// </summary>
    public IEnumerator POST2(string URL, string jsonString, System.Action<bool, string> callback)
    {
        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(jsonString);
        UploadHandlerRaw uhr = new UploadHandlerRaw(jsonToSend);
        uhr.contentType = "application/json";
        UnityWebRequest r = UnityWebRequest.Post(URL, jsonString);
        return REQUEST(r, callback, uhr);
    }

    public IEnumerator DELETE(string URL, System.Action<bool, string> callback)
    {
        UnityWebRequest r = UnityWebRequest.Delete(URL);
        return REQUEST(r, callback);
    }

    /// <summary>
    /// The byte-array and string overloads differ only in the Put factory used; both add headers
    /// through REQUEST.
    /// </summary>
    public IEnumerator PUT(string URI, byte[] data, System.Action<bool, string> callback)
    {
        UnityWebRequest r = UnityWebRequest.Put(URI, data);
        return REQUEST(r, callback);
    }

    public IEnumerator PUT(string URI, string data, System.Action<bool, string> callback)
    {
        UnityWebRequest r = UnityWebRequest.Put(URI, data);
        return REQUEST(r, callback);
    }

    /// <summary>
    /// Used only for logging. Yielding a WWW resumes once the download completes, and then error is
    /// null exactly when the request succeeded.
    /// </summary>
    public IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!: " + www.text + " | url: " + www.url);
        }
        else
        {
            Debug.Log("WWW Error: " + www.error + " | url: " + www.url);
        }
    }

    /// <summary>
    /// Builds the full JSON document for one stored vehicle, with odometer, gauges and each gauge's
    /// service history, and returns it without sending it. Every date is converted from stored
    /// milliseconds to an ISO 8601 string.
    /// </summary>
    public string getVehicleJSON(int IDVehicle)
    {
        DataService ds = new DataService("welneza.sqlite");

        Dictionary<string, System.Object> veh = new Dictionary<string, System.Object>();
        List<System.Object> gauges = new List<System.Object>();
        Dictionary<string, System.Object> oTaco;

        Vehicles currentVehicle = ds.GetVehicle(IDVehicle);

        Dictionary<string, System.Object> odometer = new Dictionary<string, System.Object>();
        IEnumerable<KmsHistory> kmsHistory = ds.GetKmsHistory(currentVehicle.IDVehicle);
        List<System.Object> odometerHistory = new List<System.Object>();
        // CurrentValue and Date come from the first history row in the order GetKmsHistory
        // returns. With no history rows, the odometer holds only an empty History list and no
        // CurrentValue.
        bool bFirstTime = true;
        foreach (KmsHistory kms in kmsHistory)
        {
            if(bFirstTime)
            {
                odometer.Add("CurrentValue", kms.UpdateValue);
                odometer.Add("Date", Globals.MillisecondstoISO8601String(kms.UpdateTimestamp));
                bFirstTime = false;
            }
            Dictionary<string, System.Object> kmsHistoryElem = new Dictionary<string, System.Object>();
            kmsHistoryElem.Add("Date", Globals.MillisecondstoISO8601String(kms.UpdateTimestamp));
            kmsHistoryElem.Add("Value", kms.UpdateValue);
            odometerHistory.Add(kmsHistoryElem);
        }

        odometer.Add("History", odometerHistory);

        veh.Add("Color", currentVehicle.IDColor);
        veh.Add("Id", currentVehicle.IDVehicle);
        veh.Add("LicensingDate", Globals.MillisecondstoISO8601String(currentVehicle.PurchaseDate));
        veh.Add("Name", currentVehicle.Name);
        veh.Add("Type", currentVehicle.IDVehicleImage);
		veh.Add("Odometer", odometer);

        {
            // Each gauge carries its thresholds, with time converted to milliseconds, and its
            // complete service history as Date and OdoCounter pairs.
            IEnumerable<Tacos> tacos = ds.GetTacosById(currentVehicle.IDVehicle);
            foreach (Tacos taco in tacos)
            {
                oTaco = new Dictionary<string, System.Object>();

                oTaco.Add("Id", taco.IDTaco);
                oTaco.Add("Type", taco.IDTacoImage);
                oTaco.Add("Name", taco.Name);

                Dictionary<string, long> thresholds = new Dictionary<string, long>();
                long time = Globals.GetMsFromTimeUnitWithType(taco.ThresholdTime, taco.ThresholdTimeUnitType);
                thresholds.Add("Kilometers", taco.ThresholdKm);
                thresholds.Add("Time", time); //In Milliseconds

                oTaco.Add("Thresholds", thresholds);
				IEnumerable<TacoServiceHistory> tacoServiceHistory = ds.GetTacoServiceHistory(taco.IDTaco);
				List<System.Object> lTacoMaintenanceHistory = new List<System.Object>();
		        foreach (TacoServiceHistory tacoService in tacoServiceHistory)
		        {
		        	Dictionary<string, System.Object> tacoMaintenanceHistoryItem = new Dictionary<string, System.Object>();
					tacoMaintenanceHistoryItem.Add("Date", Globals.MillisecondstoISO8601String(tacoService.Timestamp));
					tacoMaintenanceHistoryItem.Add("OdoCounter", tacoService.Km);
					lTacoMaintenanceHistory.Add(tacoMaintenanceHistoryItem);
				}
                oTaco.Add("MaintenanceHistory", lTacoMaintenanceHistory);

                gauges.Add(oTaco);
            }
        }

        veh.Add("Gauges", gauges);
        return MiniJSON.Json.Serialize(veh);
    }

	/// <summary>
	/// Walks the joined vehicle-gauge rows and groups consecutive rows by IDVehicle into one
	/// document per vehicle, then posts each document to that vehicle's path. The grouping assumes
	/// the rows come grouped by vehicle; a vehicle whose rows are split up would produce two
	/// documents. When a post finishes without error, the vehicle is marked synced locally. The
	/// list holds one WWW per document.
	/// </summary>
	public List<WWW> BackupAllData()
    {
        // These start values differ from any real ID the first row carries, so the first row
        // always opens both a vehicle and a gauge.
        int IDVehicleLast = -999;
        int IDTacoLast = -999;
        DataService ds = new DataService("welneza.sqlite");

        IEnumerable<VehiclesTacos> vtacs = ds.GetVehiclesTacos();

        List<System.Object> ApiKey_Data = new List<System.Object>();
        Dictionary<string, System.Object> oVehicles = new Dictionary<string, System.Object>();
        List<System.Object> oTacos = new List<System.Object>();
        Dictionary<string, System.Object> oTaco = new Dictionary<string, System.Object>();
        foreach (VehiclesTacos vtac in vtacs)
        {
            if (vtac.IDVehicle != IDVehicleLast)
            {
                // A vehicle is flushed only once it has been filled, that is, once it has an Id.
                // This keeps the first row from pushing an empty document.
                if (oVehicles.ContainsKey("Id"))
                {
                    oVehicles.Add("Gauges", oTacos);
                    ApiKey_Data.Add(oVehicles);
                    oTacos = new List<System.Object>();
                    oVehicles = new Dictionary<string, System.Object>();
                }
                IDVehicleLast = vtac.IDVehicle;

                Dictionary<string, System.Object> kmsCurrent = new Dictionary<string, System.Object>();
                IEnumerable<KmsHistory> kmsHistory = ds.GetKmsHistory(vtac.IDVehicle);
                List<System.Object> odometerHistory = new List<System.Object>();
                foreach (KmsHistory kms in kmsHistory)
                {
                    Dictionary<string, System.Object> kmsHistoryElem = new Dictionary<string, System.Object>();
                    kmsHistoryElem.Add("Date", Globals.MillisecondstoISO8601String(kms.UpdateTimestamp));
                    kmsHistoryElem.Add("Value", kms.UpdateValue);
                    odometerHistory.Add(kmsHistoryElem);
                }
                kmsCurrent.Add("History", odometerHistory);
                // Unlike getVehicleJSON, CurrentValue comes from the joined row's LastUpdateValue
                // rather than the history, and no odometer Date is sent.
                kmsCurrent.Add("CurrentValue", vtac.LastUpdateValue);

                oVehicles.Add("Color", vtac.IDColor);
                oVehicles.Add("Id", vtac.IDVehicle);
                oVehicles.Add("Name", vtac.VehicleName);
                oVehicles.Add("Odometer", kmsCurrent);
                oVehicles.Add("Type", vtac.IDVehicleImage);
                // Each vehicle document carries the token inside the body, in addition to the
                // header that POST adds.
                oVehicles.Add("ApiKey", sSessionToken);
            }
            // Consecutive rows for the same gauge add it only once. Because IDTacoLast is not
            // reset per vehicle, a gauge ID must differ from the previous row's ID to be added.
            if (vtac.IDTaco != IDTacoLast)
            {
                if (oTaco.ContainsKey("Id"))
                {
                    // A fresh dictionary keeps the previous gauge, already stored in oTacos, from
                    // being changed by the Adds below.
                    oTaco = new Dictionary<string, System.Object>();
                }

                oTaco.Add("Id", vtac.IDTaco);
                oTaco.Add("Type", vtac.IDTacoImage);
                oTaco.Add("Name", vtac.TacoName);

                Dictionary<string, long> thresholds = new Dictionary<string, long>();
                long time = Globals.GetMsFromTimeUnitWithType(vtac.ThresholdTime, vtac.ThresholdTimeUnitType);
                thresholds.Add("Kilometers", vtac.ThresholdKm);
                thresholds.Add("Time", time); //In Milliseconds

                oTaco.Add("Thresholds", thresholds);
                IEnumerable<TacoServiceHistory> tacoServiceHistory = ds.GetTacoServiceHistory(vtac.IDTaco);
                List<System.Object> mhList = new List<System.Object>();
                foreach (TacoServiceHistory tacoService in tacoServiceHistory)
                {
                    Dictionary<string, System.Object> tacoMaintenanceHistoryItem = new Dictionary<string, System.Object>();
                    tacoMaintenanceHistoryItem.Add("Date", Globals.MillisecondstoISO8601String(tacoService.Timestamp));
                    tacoMaintenanceHistoryItem.Add("OdoCounter", tacoService.Km);
                    mhList.Add(tacoMaintenanceHistoryItem);
                }
                oTaco.Add("MaintenanceHistory", mhList);

                oTacos.Add(oTaco);
                IDTacoLast = vtac.IDTaco;
            }

        }
        // Flushes the last vehicle. With no rows at all, this adds a document holding only an
        // empty Gauges list; it has no Id, so its entry in responses is null.
        oVehicles.Add("Gauges", oTacos);
        ApiKey_Data.Add(oVehicles);

        List<WWW> responses = new List<WWW>();
        foreach (Dictionary<string, System.Object> veh in ApiKey_Data)
        {
            System.Object iVID;
            WWW www = null;
            if (veh.TryGetValue("Id", out iVID))
            {
                www = POST("https://api.welneza.example/Vehicle/" + iVID, MiniJSON.Json.Serialize(veh));
                StartCoroutine(WaitForRequest(www));

                Debug.Log("WelneZaServer oVehicles Id: " + iVID.ToString());
                // Unboxing to int works because the Id stored above is a boxed int taken from the
                // row.
                StartCoroutine(SyncVehicleWhenPosted(www, (int)iVID));
            }
            responses.Add(www);
        }
        return responses;
    }

    IEnumerator SyncVehicleWhenPosted(WWW www, int IDVehicle)
    {
        yield return www;
        if (www.error == null)
        {
            new DataService("welneza.sqlite").SyncVehicle(IDVehicle);
        }
    }

    /// <summary>
    /// Must run as a coroutine. It posts the LastSync value from PlayerPrefs, or 0 when none is
    /// stored, and waits for the reply. On success it rebuilds the local database from the returned
    /// vehicles. A transport error, a non-OK Code or a parse failure is stored in
    /// sGetAllDataMessage. bFinishedSync is set when the method ends, whatever the outcome.
    /// </summary>
    public IEnumerator GetAllData()
    {
        bFinishedSync = false;
        sGetAllDataMessage = string.Empty;
        int lastSync = 0;
        if(PlayerPrefs.HasKey("LastSync"))
        {
            lastSync = PlayerPrefs.GetInt("LastSync");
        }

        Dictionary<string, System.Object> oPostData = new Dictionary<string, System.Object>();
        oPostData.Add("ApiKey", sSessionToken);
        oPostData.Add("LastSync", lastSync);

        WWW response = POST("https://api.welneza.example/Sync", MiniJSON.Json.Serialize(oPostData));
        // WaitUntil re-checks the condition every frame until the WWW reports completion.
        yield return new WaitUntil(() => response != null && response.isDone);

        if (response.error != null)
        {
            sGetAllDataMessage = response.error;
        }
        else
        {
            IDictionary<string, System.Object> oServerData = (IDictionary<string, System.Object>)MiniJSON.Json.Deserialize(response.text);

            System.Object oCode;
            oServerData.TryGetValue("Code", out oCode);
            // Code is converted through ToString and int.Parse because MiniJSON returns integers
            // boxed as long, and unboxing a long straight to int would throw.
            if (int.Parse(oCode.ToString()) != (int)APIResult.OK)
            {
                System.Object oMessage;
                if (oServerData.TryGetValue("Message", out oMessage) == false)
                {
                    // Used when the server sends a non-OK Code but no Message; the Code is still
                    // reported.
                    sGetAllDataMessage = "ERROR | Code: " + oCode.ToString() + " | Message: ???";
                }
                else
                {
                    sGetAllDataMessage = oMessage.ToString();
                }
            }
            else
            {
                DataService ds = new DataService("welneza.sqlite");

                // The local data is only replaced once every vehicle has been read; else it stays as it was.
                ds.BeginTransaction();
                try
                {
                // PurgeDB and FillDB run inside the open transaction, so a rollback restores the
                // data as it stood before the purge.
                ds.PurgeDB();
                ds.FillDB();

                System.Object oData;
                oServerData.TryGetValue("Data", out oData);
                List<System.Object> oVehiclesArray = (List<System.Object>)oData;

                // The "?" values let the error text below print fields that were never found. They
                // also carry over between vehicles, so a field missing from a later vehicle shows
                // the previous vehicle's value.
                System.Object oVehColor = "?", oVehID = "?", oVehName = "?", oInscriptionDate = "?", oVehOdometer = "?", oVehType = "?", oVehGauges = "?";
                foreach (var veh in oVehiclesArray)
                {
                    System.Object o;

                    Dictionary<string, System.Object> oVehicleItem = (Dictionary<string, System.Object>)veh;
                    // If any of the seven keys is missing, the vehicle is treated as unparsable,
                    // and the loop ends below.
                    bool bParseVehicleSuccess = true;
                    if (oVehicleItem.TryGetValue("Color", out o)) { oVehColor = o; } else { bParseVehicleSuccess = false; }
                    if (oVehicleItem.TryGetValue("Id", out o)) { oVehID = o; } else { bParseVehicleSuccess = false; }
                    if (oVehicleItem.TryGetValue("Type", out o)) { oVehType = o; } else { bParseVehicleSuccess = false; }
                    if (oVehicleItem.TryGetValue("LicensingDate", out o)) { oInscriptionDate = o; } else { bParseVehicleSuccess = false; }
                    if (oVehicleItem.TryGetValue("Name", out o)) { oVehName = o; } else { bParseVehicleSuccess = false; }
                    if (oVehicleItem.TryGetValue("Odometer", out o)) { oVehOdometer = o; } else { bParseVehicleSuccess = false; }
                    if (oVehicleItem.TryGetValue("Gauges", out o)) { oVehGauges = o; } else { bParseVehicleSuccess = false; }

                    if (bParseVehicleSuccess)
                    {
                        ds.CreateVehicleFromServer(int.Parse(oVehID.ToString()), int.Parse(oVehType.ToString()), oVehName.ToString(), int.Parse(oVehColor.ToString()), Globals.ISO8601StringToMilliseconds(oInscriptionDate.ToString()));
						// Overwritten for each vehicle in turn, so it ends as the last vehicle's
						// ID. PlayerPrefs is outside the database transaction, so the value stays
						// even if the import is rolled back.
						PlayerPrefs.SetInt("MinVehicleID", int.Parse(oVehID.ToString()));

						Dictionary<string, System.Object> lOdometer = (Dictionary<string, System.Object>)oVehOdometer;
						System.Object oOdometerCV;
				        lOdometer.TryGetValue("CurrentValue", out oOdometerCV);
				        System.Object oOdometerDate;
				        lOdometer.TryGetValue("Date", out oOdometerDate);
						int iOdometerCurrentValue = int.Parse(oOdometerCV.ToString());
						// The current odometer reading is stored apart from the history rows that
						// follow.
						ds.CreateKmsFromServer(int.Parse(oVehID.ToString()), iOdometerCurrentValue, Globals.ISO8601StringToMilliseconds(oOdometerDate.ToString()));

				        System.Object oOdometerHA;
				        lOdometer.TryGetValue("History", out oOdometerHA);
						List<System.Object> oOdometerHistoryArray = (List<System.Object>)oOdometerHA;


						foreach (var kmsHistoryElem in oOdometerHistoryArray)
				        {
				            System.Object oDate;
				            Dictionary<string, System.Object> lVehOdometerHistoryElem = (Dictionary<string, System.Object>)kmsHistoryElem;
				            lVehOdometerHistoryElem.TryGetValue("Date", out oDate);
				            System.Object oValue;
				            lVehOdometerHistoryElem.TryGetValue("Value", out oValue);
							long lElemOdometerHistoryDate = Globals.ISO8601StringToMilliseconds(oDate.ToString());
							int iElemOdometerHistoryValue = int.Parse(oValue.ToString());
							ds.CreateKmsHistoryFromServer(int.Parse(oVehID.ToString()), iElemOdometerHistoryValue, lElemOdometerHistoryDate);
				        }

				        List<System.Object> lGauges = (List<System.Object>)oVehGauges;
                        foreach (var gauge in lGauges)
                        {
					        Dictionary<string, System.Object> lGaugeItem = (Dictionary<string, System.Object>)gauge;
					        System.Object oGaugeId;
					        lGaugeItem.TryGetValue("Id", out oGaugeId);
					        System.Object oGaugeType;
					        lGaugeItem.TryGetValue("Type", out oGaugeType);
					        System.Object oGaugeName;
					        lGaugeItem.TryGetValue("Name", out oGaugeName);
					        System.Object oGaugeThresholds;
					        lGaugeItem.TryGetValue("Thresholds", out oGaugeThresholds);
					        System.Object oGaugeMaintenanceHistory;
					        lGaugeItem.TryGetValue("MaintenanceHistory", out oGaugeMaintenanceHistory);

					        System.Object oGTKm;
		                    ((Dictionary<string, System.Object>)oGaugeThresholds).TryGetValue("Kilometers", out oGTKm);
					        System.Object oGTTime;
					        ((Dictionary<string, System.Object>)oGaugeThresholds).TryGetValue("Time", out oGTTime);
							// The time threshold is repacked as unit times 10 plus a type digit.
							// For example, 10 whole DAY_TO_MS units give 100, so unit 10 and type
							// 0, while 200 units give 200/30 = 6, then 62, so unit 6 and type 2.
							int iGTTime = GetMillisecondsInDaysOrMonths(long.Parse(oGTTime.ToString()));
							int iGTTimeUnit = iGTTime / 10;
							int iGTTimeUnitType = iGTTime % 10;

					        List<System.Object> lGaugeMaintenanceHistory = (List<System.Object>)oGaugeMaintenanceHistory;
					        bool bFirstElem = true;
					        // With history, the gauge row is created once, taking its
					        // last-maintenance date and km from the first item in the server's
					        // order. Every item, including that first one, is also stored as a
					        // service-history row.
					        if(lGaugeMaintenanceHistory.Count > 0)
					        {
					            foreach (var gmhItem in lGaugeMaintenanceHistory)
					            {
					                Dictionary<string, System.Object> lGaugeMHItem = (Dictionary<string, System.Object>)gmhItem;
					                System.Object oLastMaintenanceTime;
					                lGaugeMHItem.TryGetValue("Date", out oLastMaintenanceTime);
					                System.Object oLastMaintenanceKm;
					                lGaugeMHItem.TryGetValue("OdoCounter", out oLastMaintenanceKm);
					                if (bFirstElem)
					                {
							            ds.CreateTacoFromServer(int.Parse(oVehID.ToString()), int.Parse(oGaugeId.ToString()), int.Parse(oGaugeType.ToString()), oGaugeName.ToString(), iGTTimeUnit, iGTTimeUnitType, int.Parse(oGTKm.ToString()), Globals.ISO8601StringToMilliseconds(oLastMaintenanceTime.ToString()), int.Parse(oLastMaintenanceKm.ToString()));
					                    bFirstElem = false;
					                }
					                ds.CreateTacoServiceHistoryFromServer(int.Parse(oVehID.ToString()), int.Parse(oGaugeId.ToString()), int.Parse(oLastMaintenanceKm.ToString()), Globals.ISO8601StringToMilliseconds(oLastMaintenanceTime.ToString()));

					                Debug.Log("=========================================" );
									Debug.Log("VehID: " + oVehID.ToString() + " | TacoID: " + oGaugeId.ToString());
									Debug.Log("LastMaintenance: " + oLastMaintenanceTime.ToString());
									Debug.Log("f(LastMaintenance): " + Globals.ISO8601StringToMilliseconds(oLastMaintenanceTime.ToString()));
								}
					        }
					        else
					        {
					            // With no history, the vehicle's licensing date stands in as the
					            // last maintenance date, with 0 km.
					            ds.CreateTacoFromServer(int.Parse(oVehID.ToString()), int.Parse(oGaugeId.ToString()), int.Parse(oGaugeType.ToString()), oGaugeName.ToString(), iGTTimeUnit, iGTTimeUnitType, int.Parse(oGTKm.ToString()), Globals.ISO8601StringToMilliseconds(oInscriptionDate.ToString()), 0);
								Debug.Log("=========================================");
								Debug.Log("VehID: " + oVehID.ToString() + " | TacoID: " + oGaugeId.ToString());
								Debug.Log("oInscriptionDate: " + oInscriptionDate.ToString());
								Debug.Log("f(oInscriptionDate): " + Globals.ISO8601StringToMilliseconds(oInscriptionDate.ToString()));
							}
                        }
                    }
                    else
                    {
                        // Setting the message makes the check below roll back everything,
                        // including vehicles already imported in this pass.
                        sGetAllDataMessage = "Error parsing vehicle! | Color: " + oVehColor.ToString() + " | ID: " + oVehID.ToString() + " | Name: " + oVehName.ToString();
                        // Stops at the first bad vehicle; later vehicles are not read.
                        break;
                    }
                }
                }
                catch (Exception e)
                {
                    // Catches failed casts, parse errors and null values reached through ToString;
                    // the exception text becomes the result, which forces a rollback.
                    sGetAllDataMessage = "Error parsing vehicle! | " + e.Message;
                }

                // This single test decides commit or rollback, so any path that leaves a message
                // discards the whole import.
                if (sGetAllDataMessage.Length > 0) { ds.Rollback(); } else { ds.Commit(); }
            }
        }

        // Set on every path, so a poller always sees completion, even after a transport or server
        // error.
        bFinishedSync = true;
    }

    public string GetToken()
    {
        return sSessionToken;
    }
    /// <summary>
    /// Takes effect for requests built after this call; bodies already serialized keep the old
    /// token.
    /// </summary>
    public void SetToken(string token)
    {
        sSessionToken = token;
    }

	/// <summary>
	/// Packs a millisecond span into one int. It divides by TPConstants.DAY_TO_MS and keeps the
	/// whole units. Up to 99 units, it returns units times 10 with last digit 0. Above 99, it
	/// divides by 30 and returns that times 10 plus 2. For example, 99 units give 990, while 100
	/// units give 100/30 = 3, then 32.
	/// </summary>
	public int GetMillisecondsInDaysOrMonths(long milliseconds)
	{
		long days = milliseconds / TPConstants.DAY_TO_MS;
		if(days > 99) { days = days / 30; days = (days * 10) + 2; }
		else { days = days * 10; }
		return (int)days;
	}
}
