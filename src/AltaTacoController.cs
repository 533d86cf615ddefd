/*
 * Drives the screen that adds a gauge to the dashboard's pressed vehicle. It loads gauge preset
 * images from the SQLite file, builds a carousel of them with matching dots, and saves the chosen
 * preset, name and thresholds through DataService. Start caches scene objects and presets in
 * PrepareScripts, then builds the images and dots in FillTacoPresetImages, which ChangeMedidor and
 * MoveContainer depend on. Arrow presses change medidorIndex and cicle, and Update eases the
 * container toward the resulting position; on its first frame Update also loads default
 * thresholds. The footer button reads the threshold widgets, asks the dashboard to resend
 * notifications and writes the new gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AltaTacoController : MonoBehaviour
{

    /// <summary>
    /// Width across which the dots are spread, centred on zero, from -132 to +132.
    /// </summary>
    private const float bulletWidthContainer = 264;

    private const int IZQ = 0;
    private const int DER = 1;

    private const float distElemen = 202;

    private Image[] bullets;

    private Transform container;

    /// <summary>
    /// Threshold values read from the UmbralKm and UmbralTiempo widgets when the footer button is
    /// pressed, just before CreateTaco uses them.
    /// </summary>
    private int umbralKm;
    private int umbralTiempo;
    private int medidaTiempo;

    private Button[] flechas;

    private Image[] medidores;

    /// <summary>
    /// Zero-based index of the selected preset; it is saved as medidorIndex + 1.
    /// </summary>
    private int medidorIndex;

    private Vector2 startingPos;

    private float speed = 7.5f;
    /// <summary>
    /// Starts false, so the container stays at its start position until the first arrow press.
    /// </summary>
    private bool lerping = false;
    private int cicle = 0;
    private bool firstTime = true;
    private int indexIzq;
    private int indexDer;

    private InputField nombreMedidor;
    /// <summary>
    /// Set once FillPreset has run, so defaults are loaded a single time.
    /// </summary>
    private bool filled;

    private Dashboard dashboard;

    private List<TacoImages> tacoPresets;

    /// <summary>
    /// Prefab instantiated once per preset as a dot.
    /// </summary>
    public GameObject goBullet;
    /// <summary>
    /// Prefab instantiated once per preset as a carousel image.
    /// </summary>
    public GameObject goTacoPresetImage;

    Transform bulletContainer;

    WelneZaServer TPServer;

    void Start()
    {
        // PrepareScripts has to load tacoPresets before FillTacoPresetImages sizes medidores and
        // bullets from it.
        PrepareScripts();
        FillTacoPresetImages();

        if(dashboard.GetAutoPressed() != null)
        {
            // Labels the threshold by the vehicle's unit: kilometres when IsKms is true, hours
            // otherwise.
            if(dashboard.GetAutoPressed().IsKms())
                GameObject.FindGameObjectWithTag("TextKmsHs").GetComponent<Text>().text = "Kilometros";
            else
                GameObject.FindGameObjectWithTag("TextKmsHs").GetComponent<Text>().text = "Horas";
        }

        if(dashboard.GetAutoPressed() != null)
        {
            if (dashboard.GetAutoPressed().IsKms())
                GameObject.FindGameObjectWithTag("TextKmsHs").GetComponent<Text>().text = "Kilometros";
            else
                GameObject.FindGameObjectWithTag("TextKmsHs").GetComponent<Text>().text = "Horas";
        }

        GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().onClick.AddListener(() => {
            umbralKm = GameObject.FindGameObjectWithTag("UmbralKm").GetComponentInChildren<UmbralKm>().SaveKM();
            // SaveTiempo packs two values: the quotient by 10 is the amount and the last digit is
            // the unit. Example: 153 gives umbralTiempo 15 and medidaTiempo 3.
            umbralTiempo = GameObject.FindGameObjectWithTag("UmbralTiempo").GetComponentInChildren<UmbralTiempo>().SaveTiempo() / 10;
            medidaTiempo = GameObject.FindGameObjectWithTag("UmbralTiempo").GetComponentInChildren<UmbralTiempo>().SaveTiempo() % 10;
            dashboard.ReSendNotifications();
            // Uses the pressed vehicle's ID, so a vehicle must be selected on the dashboard.
            CreateTaco(dashboard.GetAutoPressed().GetVehicleID());
        });

        flechas[0].onClick.AddListener(() => {
            ChangeMedidor(false);
        });

        flechas[1].onClick.AddListener(() => {
            ChangeMedidor(true);
        });
    }

    private void PrepareScripts()
    {
        tacoPresets = GetTacoPresetImages();
        container = GameObject.FindGameObjectWithTag("Container").transform;
        bulletContainer = GameObject.FindGameObjectWithTag("Bullets").transform;
        startingPos = container.localPosition;
        flechas = GameObject.FindGameObjectWithTag("Flechas").GetComponentsInChildren<Button>();

        nombreMedidor = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>();
        // Hides the extra text box that mobile keyboards show above the field.
        nombreMedidor.shouldHideMobileInput = true;
        dashboard = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>();
        TPServer = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>();
    }

    void Update()
    {
        GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text.ToUpper();
        // Moves the caret to position 50 on every frame.
        nombreMedidor.caretPosition = 50;

        if (lerping)
            MoveContainer();

        if (!filled)
        {
            // Runs on the first Update rather than in Start, and only once, because filled is then
            // set.
            FillPreset();
            filled = true;

        }

        if (nombreMedidor.text.Equals(string.Empty))
        {
            GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().interactable = false;
        }
        else
        {
            GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().interactable = true;
        }
    }

    private void CreateTaco(int IDVehicle)
    {
        DataService ds = new DataService("welneza.sqlite");

        // Creation timestamp in milliseconds, from Globals.
        var currenttime = Globals.TPDateTimeToMillisecondsNow();
        string nombre = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text.ToUpper();
        // Stored preset IDs are one-based, so index 0 is saved as 1.
        int medidorTacID = medidorIndex + 1;

        ds.CreateTaco(medidorTacID,
                        IDVehicle,
                        nombre,
                        umbralTiempo,
                        medidaTiempo,
                        umbralKm,
                        dashboard.GetCurrentKms(IDVehicle),
                        currenttime, 
                        false);
    }

    private void MoveContainer()
    {
        // Eases a fraction Time.deltaTime * speed of the remaining distance each frame. Example:
        // with 5 presets, cicle -1 and medidorIndex 4, the target is startingPos.x - (4 - 5) * 202
        // = startingPos.x + 202.
        container.localPosition = Vector2.Lerp(container.localPosition, new Vector2(startingPos.x - (medidorIndex + (medidores.Length) * cicle) * distElemen, container.localPosition.y), Time.deltaTime * speed);
    }

    /// <summary>
    /// Steps the selection and recycles the end image so the strip looks endless. Right presses
    /// move the leftmost image one strip width to the right, except on the first press; left
    /// presses always move the rightmost image to the left.
    /// </summary>
    private void ChangeMedidor(bool right)
    {
        lerping = true;
        bullets[medidorIndex].color = new Color32(53, 65, 81, 255);
        if (right) //Derecha
        {
            indexDer = MedidorMasDerIzq(false);
            if (!firstTime)
            {
                medidores[indexDer].transform.localPosition = new Vector2(medidores.Length * distElemen + medidores[indexDer].transform.localPosition.x, medidores[medidorIndex].transform.localPosition.y);
            }
            else
            {
                firstTime = false;

            }
            // Wrapping past the last preset returns to 0 and increments cicle, so the target keeps
            // moving the same way.
            if (medidorIndex < medidores.Length - 1)
            {
                medidorIndex++;
            }
            else
            {
                medidorIndex = 0;
                cicle++;

            }
        }
        else//Izquierda
        {
            indexIzq = MedidorMasDerIzq(true);
            medidores[indexIzq].transform.localPosition = new Vector2(-(medidores.Length * distElemen) + medidores[indexIzq].transform.localPosition.x, medidores[medidorIndex].transform.localPosition.y);

            if (medidorIndex > 0)
            {
                medidorIndex--;
            }
            else
            {
                medidorIndex = medidores.Length - 1;
                cicle--;
            }
        }
        bullets[medidorIndex].color = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// Returns the index of the image with the largest local x when der is true, or the smallest
    /// when false; ties keep the earliest, and an empty array gives -1.
    /// </summary>
    private int MedidorMasDerIzq(bool der)
    {
        float num;
        if (der)
            num = Mathf.NegativeInfinity;
        else
            num = Mathf.Infinity;
        int iterator = 0;
        int iteratorUltimo = 0;
        foreach (Image x in medidores)
        {
            iterator++;
            if (der && x.transform.localPosition.x > num)
            {
                num = x.transform.localPosition.x;
                iteratorUltimo = iterator;
            }
            else
            {
                if (!der && x.transform.localPosition.x < num)
                {
                    num = x.transform.localPosition.x;
                    iteratorUltimo = iterator;
                }
            }
        }
        return iteratorUltimo - 1;
    }

    private void CleanBullets()
    {
    }

    /// <summary>
    /// Copies the query results into a list so they can be counted and walked again later.
    /// </summary>
    private List<TacoImages> GetTacoPresetImages()
    {
        List<TacoImages> returnTacoImages = new List<TacoImages>();
        DataService ds = new DataService("welneza.sqlite");
        IEnumerable<TacoImages> queryTacoPresets = ds.GetTacoPresetImages();

        foreach (TacoImages x in queryTacoPresets)
        {
            returnTacoImages.Add(x);
        }
        return returnTacoImages;
    }

    public void FillPreset()
    {
        // Default thresholds loaded into the widgets: 100 for kilometres and 150 for time.
        GameObject.FindGameObjectWithTag("UmbralKm").GetComponentInChildren<UmbralKm>().FillKM(100);
        GameObject.FindGameObjectWithTag("UmbralTiempo").GetComponentInChildren<UmbralTiempo>().FillTiempo(150);
    }

    private void FillTacoPresetImages()
    {
        int iterator = 0;
        // One image per preset, in the order returned by the query, so the array index matches
        // medidorIndex.
        medidores = new Image[tacoPresets.Count];
        foreach (TacoImages x in tacoPresets)
        {
            GameObject go = Instantiate(goTacoPresetImage);
            go.transform.SetParent(container);
            // The sprite comes from Resources under png/Tacometro/ using the preset's ImageFile
            // name.
            go.GetComponent<Image>().sprite = Resources.Load<Sprite>("png/Tacometro/" + x.ImageFile);
            // Resets the scale after reparenting so each image keeps its prefab size under the
            // container.
            go.transform.localScale = new Vector3(1, 1, 1);
            // Lays images out 202 units apart, offset by -startingPos.x, at y -80. Example: the
            // third preset (iterator 2) goes to x = -startingPos.x + 404.
            go.transform.localPosition = new Vector2(-startingPos.x + distElemen * iterator, -80);

            medidores[iterator] = go.GetComponent<Image>();
            iterator++; 
        }

        // Spreads the dots evenly over 264 units. Example: 5 presets give a spacing of 66, placing
        // the dots at x -132, -66, 0, 66 and 132.
        float nextBulletDistance = bulletWidthContainer / (iterator - 1);
        bullets = new Image[iterator];
        bool first = true;
        for (int i = 0; i < iterator; i++)
        {
            GameObject go = Instantiate(goBullet);
            go.transform.SetParent(bulletContainer);
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = new Vector2(-132 + nextBulletDistance * i, 0);
            bullets[i] = go.GetComponent<Image>();
            // Only the first dot starts white, matching medidorIndex 0.
            if (first)
            {
                bullets[i].color = new Color32(255, 255, 255, 255);
                first = false;
            }
        }
    }
}
