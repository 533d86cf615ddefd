/*
 * Drives the main dashboard scene. It loads vehicles and their gauges from the local SQLite
 * database and builds one horizontal page per vehicle, plus placeholder slots up to five. Gauges
 * are laid out in two-column grids on a main container and a maintenance container, and local
 * notifications are scheduled for time-based thresholds. The component survives scene loads:
 * Update rebuilds everything on the first frame the dashboard scene is active again, and once two
 * tagged panel images are disabled it handles swipes and smooth scrolling between pages. On start
 * it checks the launcher URI for a password-reset hash and silently logs in with stored
 * credentials, after which unsynced vehicles are pushed to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using MiniJSON;

public class Dashboard : MonoBehaviour {

	/// <summary>
	/// Horizontal offset of the two gauge columns from a page centre: odd-numbered gauges sit at
	/// -170 and even ones at +170, both shifted by the page offset.
	/// </summary>
	const float fMarginGaugeX = 170;
	/// <summary>
	/// Width of one vehicle page. Vehicle index i is centred at i * 850, so the containers scroll
	/// to -850 * i to show it.
	/// </summary>
	const float fMarginVehicle = 850;
	const float fMarginXMaint = 170;
	const float fMarginMaintenance = -150;
	const float fDistanceElemMaintenance = 350;
	const int IPHONE_TOP_BUTTON_X = 293;

	/// <summary>
	/// Minimum horizontal travel, in screen pixels, between touch start and touch end for the
	/// gesture to count as a swipe.
	/// </summary>
	const float fMinSwipeDistX = 300;
	/// <summary>
	/// Number of vehicle slots shown, real vehicles plus placeholders. It also sizes the
	/// per-vehicle height arrays, so page indices must stay within 0 to 4.
	/// </summary>
	const int MAX_VEHICLES = 5;
	/// <summary>
	/// Multiplied by Time.deltaTime to give the Lerp fraction per frame, for example about 0.25 at
	/// 60 frames per second.
	/// </summary>
	const float fLerpToVehicleSpeed = 15.0f;

	/// <summary>
	/// Vertical step between gauge rows; the Y position drops by this amount after every second
	/// gauge.
	/// </summary>
	const float fGaugeHeight = 330;
	const float fGaugeMarginY = 0;
    /// <summary>
    /// Vertical space left above the first gauge row, so the first row sits at y = -200.
    /// </summary>
    private float fMarginHeaderY = 200;

	/// <summary>
	/// Bottom offset for the gauge container, one entry per vehicle index. InstantiateTacometros
	/// computes it from that vehicle's gauge count, and SetScrollHeight applies it.
	/// </summary>
	float[] heights = new float[MAX_VEHICLES];
    /// <summary>
    /// Same as heights, but for the maintenance container.
    /// </summary>
    float[] heightsMaintenance = new float[MAX_VEHICLES];

	/// <summary>
	/// Screen position where the current touch began, used to measure the swipe on release.
	/// </summary>
	private Vector2 startPos;
    /// <summary>
    /// Row count of the last vehicle laid out, recomputed whenever an add-gauge object ends a
    /// vehicle's group.
    /// </summary>
    private int iRows = 1;

    private int iNumberVehicles = 0;

    /// <summary>
    /// Gauge and vehicle most recently reported as pressed. pressedVehicle drives the swipe
    /// targets, the scroll targets and which vehicle saved km values belong to.
    /// </summary>
    private Tacometro pressedGauge;
    private Auto pressedVehicle;

    public GameObject goTaco;
	public GameObject goAddTaco;
	public GameObject goAuto;
    public GameObject goTacoMantenimiento;
    private Vector2 startingPos;
    private Vector2 startingPosMaintenance;
    private Transform ScrollRectContainer;
    private Transform ScrollRectContainerMaintenance;
    /// <summary>
    /// Holds each vehicle's gauges followed by that vehicle's add-gauge object, in vehicle order.
    /// The add-gauge objects have no Tacometro component, which is how loops tell them apart.
    /// </summary>
    private List<GameObject> listGOGauges;
    /// <summary>
    /// Real vehicle slots come first, in database order, then placeholder slots up to MAX_VEHICLES.
    /// The list index is the page index.
    /// </summary>
    private List<GameObject> listGOVehicles;
    /// <summary>
    /// Set from outside through SetLerpToVehicle. While true, ControlSwap moves the containers a
    /// little each frame until they reach the pressed vehicle's page.
    /// </summary>
    private bool bLerpToVehicle = false;
    private int iCurrentVehicleID = 1;
    /// <summary>
    /// Starts true so the first frame in the dashboard scene builds it, and is set again whenever
    /// another scene is active.
    /// </summary>
    private bool bUpdateDashboardNeeded = true;
    /// <summary>
    /// Set by ReSendNotifications so the next vehicle list selects the saved "Auto" index instead
    /// of the vehicle with the nearest notification. getVehicleList clears it after one use.
    /// </summary>
    private bool bForceLastAuto = false;

    public CuentaKm KMOdometer;
    private int iKmValue = 0;
    /// <summary>
    /// Smallest seconds-until-threshold seen while scheduling notifications; reset to int.MaxValue
    /// before each scheduling pass.
    /// </summary>
    private int iMinVehicleSecs = int.MaxValue;
    /// <summary>
    /// Set after an add-gauge object. If the next object is also an add-gauge, the vehicle in
    /// between had no gauges, so the layout must advance the vehicle index by one.
    /// </summary>
    private bool bDoubleAddGauge = false;
    /// <summary>
    /// Becomes true after the first gauge read, so later rebuilds keep the existing notifications
    /// instead of cancelling and rescheduling them.
    /// </summary>
    private bool bNotificationScheduled = false;

    IEnumerable<VehicleImages> dbVehicleImages;
    IEnumerable<VehiclePresets> dbVehiclePresets;
    IEnumerable<Vehicles> dbVehicles;
    IEnumerable<TacoPresets> dbOdometerPresets;
    /// <summary>
    /// One gauge query per vehicle, in the same order as dbVehicles, so index i belongs to the
    /// vehicle on page i.
    /// </summary>
    IEnumerable<Tacos>[] dbOdometers;
    int iDbVehiclesCount = 0;

    Image imgBlackPanel1;
    Image imgBlackPanel2;
    WelneZaServer TPserver;
    WWW response;

    /// <summary>
    /// Set once a launcher hash has been stored, so the resume callbacks do not load the
    /// password-restore scene again.
    /// </summary>
    private bool bHashVerified = false;
    // Use this for initialization
    void Start () {
        // The server component must sit on the same GameObject, because both login paths and
        // SyncVehicles call it.
        TPserver = GetComponent<WelneZaServer>();
        // Keeps this component alive across scene changes. Update relies on that to notice when
        // the dashboard scene is left and entered again.
        DontDestroyOnLoad(this);
        VerifyHash(Globals.getLauncherURI());
        // The stored sync type picks the silent-login route; any other value skips login.
        if (PlayerPrefs.GetInt("Key_Sync") == (int)SyncType.EMAIL)
        {
            SilentLogin(PlayerPrefs.GetString("Key_Mail"), PlayerPrefs.GetString("Key_Pass"));
        }
        else if (PlayerPrefs.GetInt("Key_Sync") == (int)SyncType.FB)
        {
            StartCoroutine(FacebookSilentLogin());
        }
    }

    IEnumerator FacebookSilentLogin()
    {
        Debug.Log("FacebookSilentLogin");
        // The stored record is split on '#'. Seven fields are read and fields 2 and 3 are parsed
        // as integers, so a shorter or non-numeric record throws here.
        string fbData = PlayerPrefs.GetString("Key_FBData");
        string[] splitData = fbData.Split('#');
        WWW res = TPserver.RegisterURL(splitData[0], string.Empty, string.Empty, "https://api.service.example/FacebookLogin", splitData[1], int.Parse(splitData[2]), int.Parse(splitData[3]), splitData[4], splitData[5], splitData[6]);
        // Polls once per frame until the request exists and has finished.
        yield return new WaitUntil(() => res != null && res.isDone);
        if (res.error != null)
        {
        }
        else
        {
            Dictionary<string, object> oResponse = (Dictionary<string, object>)Json.Deserialize(res.text);
            object oCode;
            oResponse.TryGetValue("Code", out oCode);
            // Both a fresh registration and an existing user count as success. Either way, the
            // returned ApiKey becomes the session token and unsynced vehicles are pushed.
            if (int.Parse(oCode.ToString()) == (int)APIResult.OK || int.Parse(oCode.ToString()) == (int)APIResult.USER_EXISTS)
            {
                PlayerPrefs.SetInt("Key_Sync", (int)SyncType.FB);
                object oData;
                oResponse.TryGetValue("Data", out oData);
                Dictionary<string, object> lData = (Dictionary<string, object>)oData;
                object oSessionToken;
                lData.TryGetValue("ApiKey", out oSessionToken);
                TPserver.SetToken(oSessionToken.ToString());
                SyncVehicles();
            }
        }
    }

    void SilentLogin(string mail, string password)
    {
        // A true flag is handled as failure: the token is cleared and the second button of the
        // tagged menu is relabelled with the connect text.
        System.Action<bool, string> callbackSilentLogin = (bResultWithError, sData) => 
        {
            if (bResultWithError)
            {
                Debug.Log("Error conectando: " + sData);
                TPserver.SetToken(string.Empty);
                GameObject.FindGameObjectWithTag("MenuHamburguesa").GetComponentsInChildren<Button>()[1].GetComponent<Text>().text = "Conectar";
            }
            else
            {
                object oCode;
                Dictionary<string, object> oResponse = (Dictionary<string, object>)Json.Deserialize(sData);
                oResponse.TryGetValue("Code", out oCode);
                // Only the OK code counts here. Unlike the stored-record path, an existing-user
                // code is treated as a failure and clears the token.
                if (int.Parse(oCode.ToString()) == (int)APIResult.OK)
                {
                    PlayerPrefs.SetInt("Key_Sync", (int)SyncType.EMAIL);
                    object oData;
                    oResponse.TryGetValue("Data", out oData);
                    Dictionary<string, object> lData = (Dictionary<string, object>)oData;
                    object oSessionToken;
                    lData.TryGetValue("ApiKey", out oSessionToken);
                    Debug.Log("Conectado");
                    TPserver.SetToken(oSessionToken.ToString());
                    SyncVehicles();
                }
                else
                {
                    Debug.Log("Error conectando: " + sData);
                    TPserver.SetToken(string.Empty);
                }
            }
        };
        // The login body comes from the server component and is posted in a coroutine. Nothing
        // after this waits for the reply; the callback does the rest.
        string dataGET = TPserver.getLoginJSON(mail, password);
        StartCoroutine(TPserver.POST2("https://api.service.example/Login", dataGET, callbackSilentLogin));
    }

    /// <summary>
    /// The counting loop must finish before GetFirstVehicleID runs, because the count sizes the
    /// per-vehicle gauge array built there.
    /// </summary>
    void GetDBData()
    {
		Globals.Log("Dashboard", "GetDBData()");
        DataService ds = new DataService("welneza.sqlite");
		Globals.Log("Dashboard", "GetVehicleImages()");

        dbVehicleImages = ds.GetVehicleImages();
		Globals.Log("Dashboard", "GetVehiclePresets()");
		dbVehiclePresets = ds.GetVehiclePresets();
		Globals.Log("Dashboard", "GetVehicles()");
		dbVehicles = ds.GetVehicles();

        iDbVehiclesCount = 0;
		Globals.Log("Dashboard", "dbVehiclesCount()");
		// The query result is an IEnumerable, so it is counted by enumerating it.
		foreach (Vehicles mVeh in dbVehicles) {
            iDbVehiclesCount++;
        }

		Globals.Log("Dashboard", "GetTacoPresets()");
		dbOdometerPresets = ds.GetTacoPresets();
		Globals.Log("Dashboard", "GetFirstVehicleID()");
		GetFirstVehicleID();
		Globals.Log("Dashboard", "FillKM()");
		// Shows the km value of the first vehicle, which GetFirstVehicleID has just loaded.
		KMOdometer.FillKM(iKmValue);
    }

    void Update()
    {
        // Everything below runs only in the dashboard scene. In any other scene, Update just arms
        // a rebuild for the next return.
        if (SceneManager.GetActiveScene().buildIndex == (int)SceneNames.DASHBOARD)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Application.Quit();
            }

            // The flag is cleared before building so the rebuild happens once per entry into the
            // scene.
            if (bUpdateDashboardNeeded) {
                bUpdateDashboardNeeded = false;
                initializeDashboard();
            }

			// Panel references are looked up again after a rebuild or scene change. Swipes and
			// scrolling wait until both panel images are disabled.
			if (imgBlackPanel1 == null || imgBlackPanel2 == null) {
				BlackPanelReference ();
			} else if (!imgBlackPanel1.enabled && !imgBlackPanel2.enabled){
				ControlSwap();
            }
        }
        else
        {
            bUpdateDashboardNeeded = true;
        }
    }

    private void ControlSwap()
    {
        // UnityEngine.Object overrides Equals so that a destroyed container compares equal to
        // null. In that case the references and contents are rebuilt.
        if (ScrollRectContainer.Equals(null))
        {
            initializeDashboard();
        }

        if (bLerpToVehicle)
        {
            // Example: a pressed vehicle at index 2 gives a target x of 0 - 2 * 850 = -1700. Each
            // frame covers part of the remaining distance, and the lerp ends once within 0.01
            // units. Both containers follow the same page offset.
            if (Mathf.Abs((startingPos.x - pressedVehicle.GetVehicleIndex() * fMarginVehicle) - ScrollRectContainer.localPosition.x) > 0.01f)
            {
                ScrollRectContainer.localPosition = Vector2.Lerp(ScrollRectContainer.localPosition, new Vector2(startingPos.x - (pressedVehicle.GetVehicleIndex() * fMarginVehicle), ScrollRectContainer.localPosition.y), Time.deltaTime * fLerpToVehicleSpeed);
                ScrollRectContainerMaintenance.localPosition = Vector2.Lerp(ScrollRectContainerMaintenance.localPosition, new Vector2(startingPosMaintenance.x - (pressedVehicle.GetVehicleIndex() * fMarginVehicle), ScrollRectContainerMaintenance.localPosition.y), Time.deltaTime * fLerpToVehicleSpeed);
            }
            else
            {
				Globals.Log("Dashboard", "ControlSwap = false");
                bLerpToVehicle = false;
            }
        }

        // Only the first touch is tracked.
        if (Input.touchCount > 0)
        {
            checkTouch(Input.touches[0]);
        }
    }

    private void checkTouch(Touch touch)
    {
        switch (touch.phase)
        {
            case TouchPhase.Began:
                startPos = touch.position;
                break;
            case TouchPhase.Ended:
                float distX, dirX;
                // Only horizontal distance counts. A 400-pixel sideways drag passes, whatever the
                // vertical movement.
                distX = (new Vector3(touch.position.x, 0) - new Vector3(startPos.x, 0)).magnitude;
                if (distX > fMinSwipeDistX)
                {
                    dirX = Mathf.Sign(touch.position.x - startPos.x);
                    // A rightward swipe goes to the previous vehicle and a leftward one to the
                    // next. The bounds keep the target among the real vehicles, never the
                    // placeholders past iNumberVehicles - 1. The neighbour's own button handler
                    // performs the switch.
                    if (dirX > 0)
                    {
                        if (pressedVehicle.GetVehicleIndex() > 0)
                        {
                            listGOVehicles[pressedVehicle.GetVehicleIndex() - 1].GetComponent<Auto>().ButtonAuto();
                        }
                    }
                    else if (dirX < 0)
                    {
                        if (pressedVehicle.GetVehicleIndex() < iNumberVehicles - 1)
                        {
                            listGOVehicles[pressedVehicle.GetVehicleIndex() + 1].GetComponent<Auto>().ButtonAuto();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Marks auto as the current vehicle in the UI. After InteractableAutos runs on it, its own
    /// button is made non-interactable, and its GameObject name goes into the tagged title text.
    /// </summary>
    public void SwapChangeUI(Auto auto)
    {
        auto.InteractableAutos();
        auto.GetComponent<Button>().interactable = false;
        auto.SetColorToBar();
        GameObject.FindGameObjectWithTag("NombreAutoActual").GetComponent<Text>().text = auto.name;
    }

    /// <summary>
    /// Fills dbOdometers in dbVehicles order and takes the first vehicle's id as current. With no
    /// vehicles, iCurrentVehicleID keeps its previous value for the km lookup.
    /// </summary>
    void GetFirstVehicleID()
    {
        DataService ds = new DataService("welneza.sqlite");

        int iCount = 0;
        dbOdometers = new IEnumerable<Tacos>[iDbVehiclesCount];
        foreach (Vehicles mVeh in dbVehicles)
        {
            dbOdometers[iCount] = ds.GetTacos(mVeh.IDVehicle);
            iCount++;
            if (iCount == 1)
            {
                iCurrentVehicleID = mVeh.IDVehicle;
            }
        }
        iKmValue = ds.GetKms(iCurrentVehicleID);
    }

	/// <summary>
	/// Posts each unsynced vehicle separately: vehicles flagged as deleted go to the remove
	/// endpoint with an empty JSON body, and others are sent as full JSON. A reply code of "0"
	/// marks the vehicle synced locally, and a deleted one is then removed from the database. Any
	/// other outcome only logs, so the vehicle stays unsynced for the next call.
	/// </summary>
	public void SyncVehicles()
	{
        DataService ds = new DataService("welneza.sqlite");
        // Shared by every callback created below; each reply overwrites it before reading it.
        object code = string.Empty;
        IEnumerable<Vehicles> vehs =  ds.GetUnSyncedVehicles();
	    foreach (Vehicles v in vehs)
	    {
            System.Action<bool, string> callback = (bResultWithError, sData) => 
            {
                if (bResultWithError)
                {
                    Debug.Log("SyncVehicles(): ERROR: " + sData.ToString());
                }
                else if (sData.Length > 0)
                {
                    Dictionary<string, object> respObj =(Dictionary<string, object>)Json.Deserialize(sData);
                    respObj.TryGetValue("Code", out code);
                    if (code.ToString().Equals("0"))
                    {
                        ds.SyncVehicle(v.IDVehicle);
                        if (v.Deleted == TPConstants.VEHICLE_DELETED_YES)
                        {
                            ds.DeleteVehicleFromBD(v.IDVehicle);
                        }
                    }
                    else
                    {
                        Debug.Log("SyncVehicles(): ERROR | Code != 0 | sData: " + sData.ToString() );
                    }
                }
                else
                {
                    Debug.Log("SyncVehicles(): ERROR: respuesta del server sin datos");
                }
            };
            if (v.Deleted == TPConstants.VEHICLE_DELETED_YES)
            {
                StartCoroutine(TPserver.POST2("https://api.service.example/Vehicle/" + v.IDVehicle + "/Remove", "{}", callback));
            }
            else
            {
                string vehJSON = TPserver.getVehicleJSON(v.IDVehicle);
                Debug.Log("UPDATE/CREATE: chunk: " + vehJSON);
                StartCoroutine(TPserver.POST2("https://api.service.example/Vehicle", vehJSON, callback));
            }
	    }
	}

    private void BlackPanelReference()
    {
        imgBlackPanel1 = GameObject.FindGameObjectWithTag("PanelInv2").GetComponent<Image>();
        imgBlackPanel2 = GameObject.FindGameObjectWithTag("PanelInv3").GetComponent<Image>();
    }

    /// <summary>
    /// Looks up the scene objects by tag, since they are new after each scene load, then rebuilds
    /// the contents. The gauge container is the first child of the ScrollRect-tagged object.
    /// </summary>
    void initializeDashboard()
    {
        Globals.Log(this.name, "initalizeDashboard()");
        ScrollRectContainer = GameObject.FindGameObjectWithTag("ScrollRect").transform.GetChild(0).transform;
        ScrollRectContainerMaintenance = GameObject.FindGameObjectWithTag("ContainerHice").transform;

        KMOdometer = GameObject.FindGameObjectWithTag("CuentaKm").GetComponent<CuentaKm>();

        BlackPanelReference();

        // Both containers treat x = 0 as the position of page 0.
        startingPos    = new Vector2(0, 0);
        startingPosMaintenance = new Vector2(0, 0);
        UpdateDashboardNeeded();
    }

    public void ShowTutorial(bool show)
    {
        GameObject.FindGameObjectWithTag("PanelTutorial").GetComponentsInChildren<Image>()[0].enabled = show;
        GameObject.FindGameObjectWithTag("PanelTutorial").GetComponentsInChildren<Image>()[1].enabled = show;
        foreach (Text text in GameObject.FindGameObjectWithTag("PanelTutorial").GetComponentsInChildren<Text>())
        {
            text.enabled = show;
        }
    }

    /// <summary>
    /// On the first run, a tutorial vehicle is created from the first-vehicle preferences before
    /// the database is read, so it appears in this same build.
    /// </summary>
    void UpdateDashboardNeeded () {
		Globals.Log(this.name, "UpdateDashboardNeeded()");

        if (PlayerPrefs.GetInt("firstTime") < 1)
        {
            ShowTutorial(true);
            CreateTutorialVehicle();
            PlayerPrefs.SetInt("firstTime", 1);
        }

        // Layout state must start clean before InstantiateTacometros reads it.
        bDoubleAddGauge = false;
        GetDBData();
		listGOVehicles = getVehicleList();
        FillAddAuto();
        FillMaxKmHistoryPerVehicle();
        // After a rebuild, the containers jump straight to the pressed vehicle's page without the
        // lerp.
        if (pressedVehicle != null)
        {
			ScrollRectContainer.localPosition = new Vector2(startingPos.x - (pressedVehicle.GetVehicleIndex() * fMarginVehicle), ScrollRectContainer.localPosition.y);
			ScrollRectContainerMaintenance.localPosition = new Vector2(startingPosMaintenance.x - (pressedVehicle.GetVehicleIndex() * fMarginVehicle), ScrollRectContainerMaintenance.localPosition.y);
        }
        // Gauge creation needs listGOVehicles already filled, because each gauge takes its vehicle
        // id from the slot at the same index.
        listGOGauges = ReadTacometrosBD();
		InstantiateTacometros(listGOGauges);
		// Any stored login type other than none triggers a push of unsynced vehicles on every
		// rebuild.
		if (PlayerPrefs.GetInt ("Key_Sync") != TPConstants.LOG_NO) {
			SyncVehicles ();	
		}
    }

    /// <summary>
    /// Linear search over the loaded images; an unknown id falls back to the add-vehicle image
    /// name.
    /// </summary>
    string getVehicleImageFromIdx(int idx)
    {
        foreach (VehicleImages vi in dbVehicleImages)
        {
            Globals.Log("Dashboard", "getVehicleImageFromIdx: idx: " + idx + " | vi.IDVehicleImage: " + vi.IDVehicleImage);
            if (vi.IDVehicleImage == idx)
            {
                return vi.ImageFile;
            }
        }
        return "veh_mas";
    }

	/// <summary>
	/// Creates one slot per database row, with its page index. On the first build, unless
	/// ReSendNotifications forced otherwise, the starting slot is the vehicle whose id is stored as
	/// MinVehicleID. That id was written by an earlier ReadTacometrosBD pass, since that method
	/// runs after this one. Otherwise the starting slot is the one whose index equals the saved
	/// "Auto" preference.
	/// </summary>
	List<GameObject> getVehicleList() {

		Globals.Log(this.name, "getVehicleList()");

        int iCount = 0;
        List<GameObject> _listGOVehicles = new List<GameObject>();
        foreach (Vehicles mVeh in dbVehicles) {

            GameObject auto =  Instantiate(goAuto);
            auto.GetComponent<Auto>().SetAuto(mVeh.IDVehicle, getVehicleImageFromIdx(mVeh.IDVehicleImage), (ColorAuto)mVeh.IDColor, mVeh.Name, iCount, ( 
			            (!bNotificationScheduled && !bForceLastAuto) ? mVeh.IDVehicle == PlayerPrefs.GetInt("MinVehicleID") : iCount == PlayerPrefs.GetInt("Auto")), mVeh.IDVehicleImage, mVeh.PurchaseDate);

			// A vehicle with exactly this name turns on debug mode and replaces the kms/hours
			// label text.
			if (mVeh.Name.Equals("DORDEVIO"))
			{
				Globals.SetDebugging(true);
				foreach (GameObject textElem in GameObject.FindGameObjectsWithTag("TextKmsHs"))
				{
					if(textElem.GetComponent<Text>() != null) {
						textElem.GetComponent<Text>().text = "Debug Mode ON";
					}
				}
			}

            _listGOVehicles.Add(auto);
            iCount++;
        }

        iNumberVehicles = iCount;

        // The delete button is enabled only when more than one vehicle exists; nothing here
        // disables it.
        if (iNumberVehicles > 1)
        {
            GameObject.FindGameObjectWithTag("Eliminar").GetComponent<Button>().interactable = true;
        }

        // The forced selection applies to one rebuild only.
        bForceLastAuto = false;

		return _listGOVehicles;
	}
    
    /// <summary>
    /// Pads the list to MAX_VEHICLES with placeholders whose id is -1. Example: two vehicles give
    /// placeholders at indices 2, 3 and 4. Index 2 is the active add slot with a half-size image,
    /// while 3 and 4 get a transparent image and a disabled button. With five vehicles, none are
    /// added.
    /// </summary>
    void FillAddAuto()
    {
		Globals.Log(this.name, "FillAddAuto()");

        int iCount = listGOVehicles.Count;

		bool bFirst = false;

        for (int i = iCount; i < MAX_VEHICLES; i++)
        {
            GameObject auto = Instantiate(goAuto);
            auto.GetComponent<Auto>().SetAuto(-1, "veh_mas", ColorAuto.TRANSPARENTE, string.Empty, i, false, -1, 0);
			
			if(!bFirst)
			{
                auto.GetComponentsInChildren<Image>()[1].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                auto.GetComponent<AgregarAuto>().enabled = true;
                bFirst = true;
            }
            else
            {
				auto.GetComponentsInChildren<Image>()[1].color = new Color32(0, 0, 0, 0);

                // A new ColorBlock leaves every other colour at default(Color), which is
                // transparent black; only the multiplier and the disabled colour are set.
                ColorBlock cb = new ColorBlock();
				cb.colorMultiplier = 1.0f;
                cb.disabledColor = new Color32(200, 200, 200, 128);
                auto.GetComponent<Button>().colors = cb;
                auto.GetComponent<Button>().interactable = false;
            }

            listGOVehicles.Add(auto);
        }
    }

    /// <summary>
    /// Builds the gauge objects for every vehicle. On the first pass only, it also cancels all
    /// local notifications and reschedules them.
    /// </summary>
    List<GameObject> ReadTacometrosBD()
    {
		Globals.Log(this.name, "ReadTacometrosBD()");

		List<GameObject> _listGOGauges = new List<GameObject> ();

        DataService ds = new DataService("welneza.sqlite");
        long currTime = Globals.TPDateTimeToMillisecondsNow();
        int iSecondsLeft = 0;

        if (!bNotificationScheduled)
        {
            LocalNotification.CancelAllNotifications();
            iMinVehicleSecs = int.MaxValue;
        }
    
        for (int iVeh = 0; iVeh < iDbVehiclesCount; iVeh++)
        {
            List<GameObject> listTacometros = new List<GameObject>();

            foreach (Tacos mTaco in dbOdometers[iVeh])
            {
                GameObject taco = Instantiate(goTaco);
                taco.name = iVeh.ToString();

                taco.GetComponent<Tacometro>().
                    SetTacometro(mTaco.IDTaco, mTaco.Name, iVeh, ds.GetTacoPresetImage(mTaco.IDTacoImage),
                                             mTaco.ThresholdKm, mTaco.ThresholdTime, mTaco.ThresholdTimeUnitType,
                                             listGOVehicles[iVeh].GetComponent<Auto>().GetVehicleID(),
                                             mTaco.LastThresholdKm, mTaco.LastThresholdTime);
                listTacometros.Add(taco);
                
                if (!bNotificationScheduled)
                {
                    // Seconds left = (threshold in ms, divided by the debug factor, minus the ms
                    // elapsed since the last threshold), converted to seconds. Example: a
                    // threshold worth 10 days, last reached 4 days ago, leaves about 6 days. A
                    // threshold already passed gives a negative value.
                    iSecondsLeft = (int)(((Globals.GetMsFromTimeUnitWithType(mTaco.ThresholdTime, mTaco.ThresholdTimeUnitType) / Globals.CHANGE_DAYS_TO_MINUTES_IF_DEBUGGING()) - (currTime - mTaco.LastThresholdTime)) / TPConstants.SECS_TO_MS);

                    // Only gauges with a time threshold and more than a minute left are scheduled.
                    // The one with the fewest seconds sets MinVehicleID, which later picks the
                    // starting vehicle.
                    if (mTaco.ThresholdTime > 0 && iSecondsLeft > 60)
                    {
                        if (iSecondsLeft < iMinVehicleSecs)
                        {
                            iMinVehicleSecs = iSecondsLeft;
                            PlayerPrefs.SetInt("MinVehicleID", mTaco.IDVehicle);
                        }
                        if (Globals.isDebugging())
                        {
                            // The gauge id serves as the notification id.
                            LocalNotification.SendNotification(mTaco.IDTaco, iSecondsLeft, "Dashboard | VehID: " + mTaco.IDVehicle, "Alerta de " + mTaco.Name);
                        }
                        else
                        {
                            LocalNotification.SendNotification(mTaco.IDTaco, iSecondsLeft, "welneza", "Hora de hacer un service!");
                        }
                    }
                }
            }

            // Within one vehicle, gauges are ordered by fill value, largest first, then by time
            // threshold, longest first. The vehicle-id key is the same for the whole group.
            _listGOGauges.AddRange(listTacometros.OrderBy(objTaco => objTaco.GetComponent<Tacometro>().GetIDVehicle())
                .ThenByDescending(objTaco => objTaco.GetComponent<Tacometro>().GetFillValue())
                .ThenByDescending(objTaco => Globals.GetMsFromTimeUnitWithType(objTaco.GetComponent<Tacometro>().GetThresholdTiempo(), objTaco.GetComponent<Tacometro>().GetThresholdTipo())).ToList());

            // Each vehicle's group ends with an add-gauge object, which InstantiateTacometros uses
            // as the end-of-vehicle marker.
            GameObject tacoAdd = Instantiate(goAddTaco);
            tacoAdd.name = iVeh.ToString();

            _listGOGauges.Add(tacoAdd);
        }
        // Set even when nothing was scheduled, so later rebuilds skip the cancel and reschedule.
        bNotificationScheduled = true;
		
		return _listGOGauges;
    }

	/// <summary>
	/// Places the list vehicle by vehicle in two columns per page, mirrors each gauge in the
	/// maintenance container, and records per-vehicle scroll heights.
	/// </summary>
	void InstantiateTacometros(List<GameObject> tacometros)
	{

        Globals.Log(this.name, "InstantiateTacometros()");

        if (Globals.isDebugging())
        {
            Debug.Log("Dashboard.InstantiateTacometros()");
        }
		
		int CanvasCounter = 0;
		int iIndVehicle = 0;

		bool bRowToFull = false;

		int iRow = 0;

		List<GameObject> taco = new List<GameObject>();

		float fMarginMaintenanceY = fMarginMaintenance;
		float fMarginGaugeY = -fMarginHeaderY;
		
		foreach (GameObject objTaco in tacometros)
		{
			// CanvasCounter counts objects within the current vehicle. Odd counts go in the left
			// column and even ones in the right, and Y drops a row after each even count. Example:
			// gauges 1 and 2 sit at y -200, gauges 3 and 4 at -530.
			CanvasCounter++;

            objTaco.transform.SetParent(ScrollRectContainer);
            objTaco.transform.localScale = new Vector3(1, 1, 1);

			if(objTaco.GetComponent<Tacometro>() != null) {

                // Gauges carry their own page index; add-gauge objects reuse the last one seen.
                iIndVehicle = objTaco.GetComponent<Tacometro>().GetPosVehicle();
				objTaco.GetComponentInChildren<Text>().text =  objTaco.GetComponent<Tacometro>().GetName();
                objTaco.transform.localPosition = new Vector2((CanvasCounter % 2 == 0) ? fMarginGaugeX + (iIndVehicle * fMarginVehicle) : -fMarginGaugeX + (iIndVehicle * fMarginVehicle), fMarginGaugeY);


                GameObject objMantTaco = Instantiate(goTacoMantenimiento);
                objMantTaco.name = objTaco.GetComponent<Tacometro>().GetIDTaco().ToString();
                // The maintenance copy is initialised from the gauge itself and named by the gauge
                // id.
                objMantTaco.GetComponentInChildren<Tacometro>().SetTacometro(objTaco.GetComponent<Tacometro>());
                objMantTaco.transform.SetParent(GameObject.FindGameObjectWithTag("ContainerHice").transform);
                objMantTaco.transform.localScale = new Vector3(1, 1, 1);
                objMantTaco.transform.localPosition = new Vector2((CanvasCounter % 2 == 0) ? fMarginXMaint + (iIndVehicle * fMarginVehicle) : -fMarginXMaint + (iIndVehicle * fMarginVehicle), fMarginMaintenanceY);
                objMantTaco.GetComponentInChildren<Text>().text = objTaco.GetComponent<Tacometro>().GetName();

				iRow++;
				bDoubleAddGauge = false;
			}
			else
			{
                // Two add-gauge objects in a row mean the vehicle between them had no gauges, so
                // the page index advances to that vehicle.
                if (bDoubleAddGauge)
                {
                    iIndVehicle++;
                }
				objTaco.transform.localPosition = new Vector2((CanvasCounter % 2 == 0) ? fMarginGaugeX + (iIndVehicle * fMarginVehicle) : -fMarginGaugeX + (iIndVehicle * fMarginVehicle), fMarginGaugeY);
				// iRow is this vehicle's gauge count. Up to three gauges keep the fixed 640
				// offset, which leaves scrolling off. Four gauges give iRows = 2 and -(200 - 330 +
				// 330) = -200; six give iRows = 3 and -530. An odd count adds one row back, so
				// five gauges give -200.
				iRows = (iRow+1)/2;
                if (iRow+1 > 4)
                {
                    if (iRow % 2 == 0)
                    {
                        heights[iIndVehicle] = -(fMarginHeaderY + fGaugeHeight * (iRows-3) + fGaugeHeight);
                    }
                    else
                    {
                        heights[iIndVehicle] = -(fMarginHeaderY + fGaugeHeight * (iRows - 3) + fGaugeHeight) + fGaugeHeight;
                    }
                }
                else
                {
                    heights[iIndVehicle] = 640;
                }
                // Maintenance uses a stricter count, more than four gauges. Five gauges give iRows
                // = 3 and -(-150 + 0 + 525) = -375; fewer keep 500.
                heightsMaintenance[iIndVehicle] = (iRow > 4) ? -(fMarginMaintenance + fDistanceElemMaintenance * (iRows-3) + 525) : 500 ;

                // Counters reset so the next vehicle starts at the top-left of its page.
                fMarginGaugeY = -fMarginHeaderY;
                fMarginMaintenanceY = fMarginMaintenance;
                CanvasCounter = 0;
                iRow = 0;
				bRowToFull = true;
                bDoubleAddGauge = true;
			}
            if (objTaco.GetComponent<Tacometro>() != null)
            {
                objTaco.GetComponent<Tacometro>().Animate(true);
            }
			// The row step is skipped on the iteration that ended a group, so the reset values
			// hold for the next vehicle's first gauge.
			if (!bRowToFull) {
				fMarginMaintenanceY -= ((CanvasCounter % 2 != 0) ? 0 : fDistanceElemMaintenance);
				fMarginGaugeY -= ((CanvasCounter % 2 != 0) ? 0 : fGaugeHeight);
			} else {
				bRowToFull = false;
			}
		}
		// Scroll limits follow the saved "Auto" index, which can differ from pressedVehicle.
		SetScrollHeight(PlayerPrefs.GetInt("Auto"));
	}
	
	/// <summary>
	/// Applies the stored offset as each container's bottom edge and zeroes the top. Vertical
	/// scrolling is allowed only when the content extends further, meaning heights below 630 or
	/// maintenance below 450; the defaults of 640 and 500 leave it off.
	/// </summary>
	public void SetScrollHeight(int indexVehicle)
	{
        ScrollRectContainer.GetComponent<RectTransform>().offsetMin = new Vector2(ScrollRectContainer.GetComponent<RectTransform>().offsetMin.x, heights[indexVehicle]);
        ScrollRectContainer.GetComponent<RectTransform>().offsetMax = new Vector2(ScrollRectContainer.GetComponent<RectTransform>().offsetMax.x, 0);

		ScrollRectContainerMaintenance.GetComponent<RectTransform>().offsetMin = new Vector2(ScrollRectContainerMaintenance.GetComponent<RectTransform>().offsetMin.x, heightsMaintenance[indexVehicle]);
		ScrollRectContainerMaintenance.GetComponent<RectTransform>().offsetMax = new Vector2(ScrollRectContainerMaintenance.GetComponent<RectTransform>().offsetMax.x, 0);

		ScrollRectContainer.GetComponentInParent<ScrollRect>().vertical = (heights[indexVehicle] < 630);
		ScrollRectContainerMaintenance.GetComponentInParent<ScrollRect>().vertical = (heightsMaintenance[indexVehicle] < 450);
	}

    public void SetTacometroPressed(Tacometro taco)
    {
        if (Globals.isDebugging())
        {
            Debug.Log("Dashboard.SetTacometroPressed()");
        }
        pressedGauge = taco;
    }

    public Tacometro GetTacometroPressed()
    {
        return pressedGauge;
    }

    /// <summary>
    /// A non-null vehicle loads its stored kms and updates the odometer, the scroll limits and the
    /// kms/hours labels, then saves its index as "Auto". A null argument only clears the pressed
    /// vehicle.
    /// </summary>
    public void SetAutoPressed(Auto newAuto)
    {
		Globals.Log ("Dashboard", "SetAutoPressed(): " + (newAuto != null ? (newAuto.GetNombre() + " | ID: " + newAuto.GetVehicleID()) : "null"));
        if (newAuto != null)
        {
			DataService ds = new DataService("welneza.sqlite");
            iKmValue = ds.GetKms(newAuto.GetVehicleID());
            KMOdometer.FillKM(iKmValue);

            SetScrollHeight(newAuto.GetVehicleIndex());
            // Tagged elements that have a Text get the label text; the others are treated as
            // images and get the km or hours sprite.
            foreach (GameObject textElem in GameObject.FindGameObjectsWithTag("TextKmsHs"))
            {
                if (textElem.GetComponent<Text>() != null)
                {
                    if (!Globals.isDebugging())
                    {
                        if (newAuto.IsKms())
                        {
                            textElem.GetComponent<Text>().text = "Kilómetros recorridos";
                        }
                        else
                        {
                            textElem.GetComponent<Text>().text = "Horas de uso";
                        }
                    }
                    else
                    {
                        textElem.GetComponent<Text>().text = "Debug Mode ON";
                    }
                }
                else
                {
                    if (newAuto.IsKms())
                    {
                        textElem.GetComponent<Image>().sprite = Resources.Load<Sprite>("png/DashboardActualizado/CuentaKm/Km");
                    }
                    else
                    {
                        textElem.GetComponent<Image>().sprite = Resources.Load<Sprite>("png/DashboardActualizado/CuentaKm/Hs");
                    }
                }
            }
            PlayerPrefs.SetInt("Auto", newAuto.GetVehicleIndex());
        }
        pressedVehicle = newAuto;
    }

    public Auto GetAutoPressed()
    {
		Globals.Log ("Dashboard", "GetAutoPressed(): autopressed isnull? " + (pressedVehicle == null));
        return pressedVehicle;
    }

    /// <summary>
    /// Also caches the value in iKmValue, so it replaces what SetCurrentKms stored.
    /// </summary>
    public int GetCurrentKms(int IDVeh)
    {
        DataService ds = new DataService("welneza.sqlite");
        iKmValue = ds.GetKms(IDVeh);
        return iKmValue;
    }

    /// <summary>
    /// Refreshes the fill of every gauge in the main list, skipping add-gauge objects, and of every
    /// gauge under the maintenance container.
    /// </summary>
    public void ActualizaTacos()
    {
        foreach (GameObject taco in listGOGauges)
        {
            if (taco.GetComponent<Tacometro>() != null)
            {
                taco.GetComponent<Tacometro>().ActualizaFillRate();
            }
        }

        foreach (Tacometro taco in GameObject.FindGameObjectWithTag("ContainerHice").GetComponentsInChildren<Tacometro>())
        {
            taco.ActualizaFillRate();
        }
    }

    /// <summary>
    /// Returns the first main-list gauge with that id, or null if none matches.
    /// </summary>
    public Tacometro FindTaco(int idTaco)
    {
        foreach (GameObject taco in listGOGauges)
        {
            if (taco.GetComponent<Tacometro>() != null && taco.GetComponent<Tacometro>().GetIDTaco() == idTaco)
            {
                return taco.GetComponent<Tacometro>();
            }
        }
        return null;
    }

    /// <summary>
    /// Saves the value for the pressed vehicle, so a vehicle must have been pressed first. The
    /// value is then pushed to the server if a login type is stored.
    /// </summary>
    public void SetCurrentKms(int newValorKm)
    {
        if (Globals.isDebugging())
        {
            Debug.Log("Dashboard.setValorKm()");
        }
        iKmValue = newValorKm;
        DataService ds = new DataService("welneza.sqlite");
        ds.SaveKms(pressedVehicle.GetVehicleID(), newValorKm, false);
		if (PlayerPrefs.GetInt ("Key_Sync") != TPConstants.LOG_NO) {
			SyncVehicles ();	
		}
    }

    public CuentaKm GetCuentaKm()
    {
        return KMOdometer;
    }

    public void SetCurrentVehicleID(int ID)
    {
        iCurrentVehicleID = ID;
    }

    public int GetNumberVehicles()
    {
        return iNumberVehicles;
    }

	/// <summary>
	/// index is a page index into listGOVehicles and can point at a placeholder slot.
	/// </summary>
	public int GetVehicleIdFromIndex(int index)
	{
		return listGOVehicles[index].GetComponent<Auto>().GetVehicleID();
	}

	/// <summary>
	/// Returns 0, the first page, when no slot has the id, so a missing id looks the same as the
	/// first vehicle.
	/// </summary>
	public int GetVehicleIndexFromId(int id)
	{
		int iInd = 0;
		foreach (GameObject veh in listGOVehicles)
		{
			if (veh.GetComponent<Auto>().GetVehicleID() == id)
			{
				return iInd;
			}
			iInd++;
		}
		return 0;
	}

    /// <summary>
    /// Loads each real vehicle's service-history km into the odometer by page index. Slots with a
    /// non-positive id, such as the -1 placeholders, are skipped. A NullReferenceException on one
    /// slot is swallowed so the remaining slots still load.
    /// </summary>
    public void FillMaxKmHistoryPerVehicle()
    {
        DataService ds = new DataService("welneza.sqlite");
        int iInd = 0;
        int iTmpVehicleId = 0;
        foreach (GameObject veh in listGOVehicles)
        {
            try
            {
                iTmpVehicleId = GetVehicleIdFromIndex(iInd);
                if (iTmpVehicleId > 0)
                {
                    Globals.Log("Dashboard", "VehicleID [" + iInd + "]" + iTmpVehicleId );
                    KMOdometer.FillMaxKmServicePerVehicle(iInd, ds.LoadTacoServiceHist(iTmpVehicleId).Km);
                    Globals.Log("Dashboard", "MaxKM [" + iInd + "] " + ds.LoadTacoServiceHist(iTmpVehicleId).Km);
                }
            }
            catch (NullReferenceException)
            {

            }
            iInd++;
        }
    }

    public void SetLerpToVehicle(bool lerp)
    {
        bLerpToVehicle = lerp;
    }

    /// <summary>
    /// Reads the first-vehicle choices from preferences; the inscription date is stored as a string
    /// and parsed as a long.
    /// </summary>
    void CreateTutorialVehicle()
    {
        Globals.Log(this.name, "CreateTutorialVehicle()");
        DataService ds = new DataService("welneza.sqlite");

        ds.CreateTutorialVehicle(
            PlayerPrefs.GetInt("FirstVehicleImage"),
            PlayerPrefs.GetString("FirstVehicleName"),
            PlayerPrefs.GetInt("FirstVehicleColor"),
            long.Parse(PlayerPrefs.GetString("FirstVehicleInscriptionDate"))
        );
    }

    /// <summary>
    /// Makes the next rebuild cancel and reschedule notifications and select the saved vehicle
    /// index instead of the nearest-notification one. It does not start a rebuild itself.
    /// </summary>
    public void ReSendNotifications()
    {
        bNotificationScheduled = false;
        bForceLastAuto = true;
    }

    /// <summary>
    /// Only Android checks the passed string; on other platforms this call does nothing.
    /// </summary>
    public void Resumed(string datas)
    {
        if (Application.platform == RuntimePlatform.Android && !bHashVerified)
        {
            VerifyHash(datas);
        }
    }

    /// <summary>
    /// Checks the launcher URI rather than datas, and only until a hash has been stored.
    /// </summary>
    public void ResumeIOS(string datas)
    {
        Debug.Log("APP GOT RESUMED WITH PARAMETER: " + Globals.getLauncherURI());
        if (!bHashVerified)
        {
            Debug.Log("APP GOT RESUMED WITH PARAMETER: " + Globals.getLauncherURI());
            VerifyHash(Globals.getLauncherURI());
        }
    }

    /// <summary>
    /// Takes everything after the last hash= marker, so a URI ending in hash=abc gives abc. A
    /// non-empty hash is stored and opens the password-restore scene, but only when a password is
    /// already saved.
    /// </summary>
    private void VerifyHash(string sData)
    {
        string sHash = sData.Contains("hash=") ? sData.Substring(sData.LastIndexOf("hash=") + "hash=".Length) : string.Empty;

        if (sHash.Length > 0 && PlayerPrefs.HasKey("Key_Pass"))
        {
            PlayerPrefs.SetString("Key_Hash", sHash);
            bHashVerified = true;
            SceneManager.LoadScene((int)SceneNames.RESTORING_PASSWORD);
        }
    }
}
