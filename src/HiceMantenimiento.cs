/*
 * Slides a maintenance panel up and down from a button and, when the footer confirms, records a
 * service for every tagged tachometer whose button is non-interactable, then rebuilds local
 * notifications. Start wires the clicks: this button toggles the panel, the overlay tagged
 * PanelInv3 and footer button 2 close it, and footer button 1 runs MakeServiceTaco and then
 * closes. StartAnimation and FinishAnimation move the shared target top by menuHeight and set
 * lerpingMenu. Update then eases the panel's offsetMax.y toward top each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiceMantenimiento : MonoBehaviour {
    
    private GameObject menuMaintenance;

    private const float speed = 15f;
    private const float menuHeight = 860f;
    /// <summary>
    /// Target y for the panel's offsetMax; it starts at the closed position, and each open adds
    /// menuHeight while each close subtracts it.
    /// </summary>
    private float top;
    /// <summary>
    /// True while the panel is open; the toggle click reads it to choose between opening and
    /// closing.
    /// </summary>
    private bool animating = false;
    Image[] footerImages;
    Button[] footerButtons;
    private Dashboard dashboard;
    /// <summary>
    /// Values of the last tachometer serviced in MakeServiceTaco's loop; if several are selected,
    /// only the last one's km and vehicle reach CuentaKm.
    /// </summary>
    private int lastServiceKm;
    private int lastIdVehicle;

    /// <summary>
    /// Both open and close set this flag; MenuAppear clears it once the panel is within 0.01 of
    /// top.
    /// </summary>
    private bool lerpingMenu = false;

    private WelneZaServer TPServer;

    // Use this for initialization
    void Start(){

        menuMaintenance = GameObject.FindGameObjectWithTag("HiceMantenimiento");

        // The panel's starting offsetMax.y becomes the closed position that every open and close
        // is measured from.
        top = menuMaintenance.GetComponent<RectTransform>().offsetMax.y;

		footerImages = GameObject.FindGameObjectWithTag ("Footer").GetComponentsInChildren<Image>();
        footerButtons = GameObject.FindGameObjectWithTag("Footer").GetComponentsInChildren<Button>();
        dashboard = GameObject.FindGameObjectWithTag ("Dashboard").GetComponent<Dashboard> ();
        TPServer = GameObject.FindGameObjectWithTag ("Dashboard").GetComponent<WelneZaServer> ();

        GameObject.FindGameObjectWithTag("PanelInv3").GetComponent<Button>().onClick.AddListener(() => {
            FinishAnimation();
        });

        Globals.Log ("HiceMantenimiento", "Start()");

        // The else-if branch is the plain else case, so a tap on an open panel closes it.
        GetComponent<Button>().onClick.AddListener(() => {
            if (!animating) {
				StartAnimation();
			} else if(animating){
				FinishAnimation();
			}
		});

        // The service runs first, reading each tachometer's button state before FinishAnimation
        // calls PressMaintenance(false) on all of them.
        footerButtons[1].onClick.AddListener(() => {
            MakeServiceTaco();
            FinishAnimation();
        });

        footerButtons[2].onClick.AddListener(() => {
            FinishAnimation();
        });
        
    }

    // Update is called once per frame
    void Update () {

        if (lerpingMenu)
        {
            MenuAppear();
        }

    }

    private void MenuAppear()
    {
        // Lerp with t = speed × deltaTime closes a fixed fraction of the gap each frame; e.g. at
        // 60 fps t is 0.25, so a gap of 860 becomes 645, then about 484, until it is under 0.01.
        // Below about 15 fps, t reaches 1 and the panel snaps to top.
        if (Mathf.Abs(top - menuMaintenance.GetComponent<RectTransform>().offsetMax.y) > 0.01f)
        {
            menuMaintenance.GetComponent<RectTransform>().offsetMax = Vector2.Lerp(
                menuMaintenance.GetComponent<RectTransform>().offsetMax,
                new Vector2(menuMaintenance.GetComponent<RectTransform>().offsetMax.x,
                top),
                speed * Time.deltaTime);
        }
        else lerpingMenu = false;
    }

    private void StartAnimation()
    {
        lerpingMenu = true;
        // While the panel is open, the toggle button is hidden and non-interactable, so only the
        // overlay or the footer buttons can close it.
        GetComponent<Button>().interactable = false;
        GetComponent<Image>().enabled = false;

		// Footer images 2 and 3 show only while the panel is open.
		footerImages [2].enabled = true;
		footerImages [3].enabled = true;

        // Open adds menuHeight and close subtracts it, so opens and closes must alternate for the
        // panel to return to its start.
        top += menuHeight;

        animating = true;

		GameObject.FindGameObjectWithTag("PanelInv3").GetComponent<Image>().enabled = true;
		GameObject.FindGameObjectWithTag("PanelInv3").GetComponent<Button>().interactable = true;
	}

    private void FinishAnimation()
    {
        lerpingMenu = true;

        GetComponent<Button>().interactable = true;
        GetComponent<Image>().enabled = true;

        top -= menuHeight;

        animating = false;

        footerImages [2].enabled = false;
		footerImages [3].enabled = false;
        
        GameObject.FindGameObjectWithTag("PanelInv3").GetComponent<Image>().enabled = false;
		GameObject.FindGameObjectWithTag("PanelInv3").GetComponent<Button>().interactable = false;

        // Every close resets each tagged tachometer, whether or not a service was made.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("TacoMaintenance");
        foreach (GameObject go in gos)
        {
            go.GetComponent<TacoMantenimiento>().PressMaintenance(false);
        }
        
    }

    public void MakeServiceTaco()
    {
        var dataService = new DataService("welneza.sqlite");
        bool sync = false;
        // Starting at int.MaxValue means the first qualifying tachometer always replaces this
        // value.
        int iMinSecondsLeft = int.MaxValue;
        // One timestamp taken before the loop is shared by every service record and every
        // countdown below.
        long serviceTime = Globals.TPDateTimeToMillisecondsNow();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("TacoMaintenance"))
        {
            //si el componente boton en el hijo está desactivado, se llama al servicio
            if (!go.GetComponent<Button>().interactable)
            {
                sync = true;
                lastIdVehicle = go.GetComponentInChildren<Tacometro>().GetIDVehicle();
                
                lastServiceKm = dashboard.GetCurrentKms(lastIdVehicle);

                dataService.MakeServiceTaco(
                    lastIdVehicle,
                    go.GetComponentInChildren<Tacometro>().GetIDTaco(),
                    lastServiceKm,
                    serviceTime);

                // The stored row is rewritten with the tachometer's current settings plus the new
                // km and time; the preset ID is looked up from the image it displays.
                dataService.UpdateTaco(
                    go.GetComponentInChildren<Tacometro>().GetIDTaco(),
                    dataService.GetTacoPresetID(go.GetComponentInChildren<Tacometro>().GetImage()),
                    go.GetComponentInChildren<Tacometro>().GetIDVehicle(),
                    go.GetComponentInChildren<Tacometro>().GetName(),
                    go.GetComponentInChildren<Tacometro>().GetThresholdTiempo(),
                    go.GetComponentInChildren<Tacometro>().GetThresholdTipo(),
                    go.GetComponentInChildren<Tacometro>().GetThreshold(),
                    dashboard.GetCurrentKms(go.GetComponentInChildren<Tacometro>().GetIDVehicle()),
                    serviceTime);

                go.GetComponentInChildren<Tacometro>().SetLastThresholdKm(lastServiceKm);
                go.GetComponentInChildren<Tacometro>().SetLastThresholdTiempo(serviceTime);

                go.GetComponentInChildren<Tacometro>().ActualizaFillRate();

                // The dashboard keeps its own tachometer object, found by ID, so it is updated
                // separately from the displayed one.
                dashboard.FindTaco(go.GetComponentInChildren<Tacometro>().GetIDTaco()).SetLastThresholdTiempo(serviceTime);

                dashboard.FindTaco(go.GetComponentInChildren<Tacometro>().GetIDTaco()).SetLastThresholdKm(dashboard.GetCurrentKms(go.GetComponentInChildren<Tacometro>().GetIDVehicle()));
                
                dashboard.ActualizaTacos();

            }
        }

        // This also runs when nothing was selected, passing the values kept from an earlier call,
        // or zero.
        GameObject.FindGameObjectWithTag("CuentaKm").GetComponent<CuentaKm>().SetLastServiceKm(lastServiceKm, lastIdVehicle);

        // Syncing needs at least one service and a Key_Sync setting other than LOG_NO, which the
        // hamburger menu stores on disconnect.
        if (sync == true && PlayerPrefs.GetInt("Key_Sync") != TPConstants.LOG_NO)
        {
			dashboard.SyncVehicles ();
        }
        
        // Pending notifications are all cancelled so that the loop below schedules a fresh set.
        LocalNotification.CancelAllNotifications();
		
        int secondsLeft = 0;
		var vehicles = dataService.GetVehicles ();
		foreach (Vehicles vehicle in vehicles) {
			var tacos = dataService.GetTacos (vehicle.IDVehicle);
            foreach (Tacos taco in tacos)
            {
                // Seconds left = (threshold in ms ÷ the debug factor − ms elapsed since
                // LastThresholdTime) ÷ SECS_TO_MS, measured from the same serviceTime. For
                // example, a threshold worth T ms with E ms elapsed gives (T − E) ÷ SECS_TO_MS
                // when the factor is 1.
                secondsLeft = (int)((Globals.GetMsFromTimeUnitWithType(taco.ThresholdTime, taco.ThresholdTimeUnitType) / Globals.CHANGE_DAYS_TO_MINUTES_IF_DEBUGGING() - (serviceTime - taco.LastThresholdTime)) / TPConstants.SECS_TO_MS);

                // Only tachometers with a time threshold and more than a minute left get a
                // notification; overdue ones give a negative count and are skipped.
                if (taco.ThresholdTime > 0 && secondsLeft > 60)
                {
                    // A strict comparison keeps the first-found vehicle on ties as MinVehicleID.
                    if (secondsLeft < iMinSecondsLeft)
                    {
                        iMinSecondsLeft = secondsLeft;
                        PlayerPrefs.SetInt("MinVehicleID", taco.IDVehicle);
                    }

                    // Both branches key the notification by tachometer ID; debugging only changes
                    // the title and text.
                    if (Globals.isDebugging())
                    {
                        LocalNotification.SendNotification(taco.IDTaco, secondsLeft, "HiceMant | VehID: " + taco.IDVehicle, "Alerta de " + taco.Name);
                    }
                    else
                    {
                        LocalNotification.SendNotification(taco.IDTaco, secondsLeft, "welneza", "Hora de hacer un service!");
                    }
                }
            }

        }
    }
    
}
