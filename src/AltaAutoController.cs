/*
 * Drives the vehicle add/edit screen. It shows a horizontal carousel of vehicle images moved by
 * two arrow buttons, a name field, a colour and an inscription date, all saved through DataService
 * to the local SQLite file. Start caches scene objects by tag, then picks edit mode when the
 * dashboard's pressed vehicle has an ID of 0 or more, and create mode when that lookup throws a
 * NullReferenceException. ChangeMedidor updates imageIndex and cicle, and Update eases the
 * container each frame toward the position those two values give. The footer button then writes
 * either an update or a new row, storing imageIndex plus one as the image ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class AltaAutoController : MonoBehaviour {

    private const int LEFT = 0;
    private const int RIGHT = 1;

    /// <summary>
    /// Horizontal spacing in local units between neighbouring images; both the carousel target and
    /// the wrap-around jumps are multiples of it.
    /// </summary>
    private const float distElemen = 202;

    /// <summary>
    /// Page indicator dots, one per image; the one at imageIndex is drawn white and the others
    /// dark.
    /// </summary>
    private Image[] bullets;

    private Transform container;

    private int color;//Este color es el color de la barrita de arriba, se llama asi porque el color del auto es el color del Taco del auto

    private Button[] flechas;

    private Image[] medidores;

    /// <summary>
    /// Zero-based index of the selected image in medidores; it is saved as imageIndex + 1 and
    /// restored by subtracting 1.
    /// </summary>
    private int imageIndex;

    private Vector2 startingPos;

    private float speed = 7.5f;
    /// <summary>
    /// Starts true, so the container eases toward imageIndex from the first frame; in edit mode
    /// modVehiculo has already set imageIndex by then.
    /// </summary>
    private bool lerping = true;
    /// <summary>
    /// Net number of laps around the carousel, increased on wrapping right and decreased on
    /// wrapping left, so the container target keeps moving the same way after imageIndex wraps.
    /// </summary>
    private int cicle;
    /// <summary>
    /// Lets the first right press skip recycling an image.
    /// </summary>
    private bool firstTime = true;
    private int indexLeft;
    private int indexRight;

    private InputField vehicleName;
    private Dashboard dashboard;
    private WelneZaServer TPServer;
    private InscriptionDateOdometer inscriptionDate;

    void Start() {
        // Must run first: dashboard, inscriptionDate, flechas and the other cached references used
        // below are assigned there.
        PrepareScripts();

        try
        {
            // A null pressed vehicle throws here and falls to the catch, which fills today's date
            // as for a new vehicle.
            if (GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetAutoPressed().GetVehicleID() >= 0)
            {
                modVehiculo(dashboard.GetAutoPressed());
                // With arrows and dots hidden, the image loaded from the vehicle cannot be changed
                // while editing.
                GameObject.FindGameObjectWithTag("Flechas").SetActive(false);
                GameObject.FindGameObjectWithTag("Bullets").SetActive(false);
                inscriptionDate.FillDateFromMillisecond(dashboard.GetAutoPressed().GetInscriptionDate());

                DataService ds = new DataService("welneza.sqlite");
                // If the vehicle has service history, the date is greyed out and its scroll wheels
                // are disabled so it can no longer be moved.
                if (ds.LoadTacoServiceHist(dashboard.GetAutoPressed().GetVehicleID()) != null)
                {
                    inscriptionDate.GetComponent<Image>().color = Color.grey;
                    foreach(ScrollRect sr in inscriptionDate.GetComponentsInChildren<ScrollRect>())
                    {
                        sr.enabled = false;
                    }
                }
            }
            else
            {
                inscriptionDate.FillCurrentDate();
            }
        }
        catch (System.NullReferenceException)
        {
            inscriptionDate.FillCurrentDate();
        }
        
        // Saves on click: it updates when the pressed vehicle's ID is 0 or more, and creates a
        // vehicle when the lookup throws because no vehicle is pressed.
        GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().onClick.AddListener(() => {
            try
            {
                if (GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetAutoPressed().GetVehicleID() >= 0)
                {
                    UpdateVehicle(GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetAutoPressed().GetVehicleID());
                }
            }
            catch (System.NullReferenceException)
            {
                CreateVehicle();
            }
        });

        // The first arrow found under Flechas moves left and the second moves right, so their
        // order in the hierarchy decides the direction.
        flechas[0].onClick.AddListener(() => {
            ChangeMedidor(false);
        });

        flechas[1].onClick.AddListener(() => {
            ChangeMedidor(true);
        });
    }

    private void PrepareScripts()
    {
        dashboard = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>();
        bullets = GameObject.FindGameObjectWithTag("Bullets").GetComponentsInChildren<Image>();
        container = GameObject.FindGameObjectWithTag("ScrollRect").transform.GetChild(0);
        startingPos = container.localPosition;
        flechas = GameObject.FindGameObjectWithTag("Flechas").GetComponentsInChildren<Button>();
        medidores = container.GetComponentsInChildren<Image>();
        vehicleName = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>();
        TPServer = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>();
        inscriptionDate = GameObject.FindGameObjectWithTag("InscriptionDate").GetComponent<InscriptionDateOdometer>();
    }

    void Update() {
        // Forces the name to upper case on every frame and moves the caret to position 50.
        GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text.ToUpper();
        GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().caretPosition = 50;
        if (lerping)
            MoveContainer();
        // The save button stays disabled while the name is empty.
        if (GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text.Equals(string.Empty))
        {
            GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().interactable = false;
        }
        else
        {
            GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().interactable = true;
        }
    }

    private void CreateVehicle() {
        DataService ds = new DataService("welneza.sqlite");

        // Stored image IDs are one-based, so index 0 is saved as 1.
        int imgID = imageIndex + 1;
        string nombre = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text;
        long inscriptionDate = this.inscriptionDate.SaveDate();

        ds.CreateVehicle(imgID, nombre, color, inscriptionDate);

        // Right after the insert, records the dashboard's vehicle count under the Auto key.
        PlayerPrefs.SetInt("Auto", GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetNumberVehicles());
    }

    private void UpdateVehicle(int idVehicle){
        DataService ds = new DataService("welneza.sqlite");

        int imgID = imageIndex + 1;
        string nombre = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<InputField>().text;
        long inscriptionDate = this.inscriptionDate.SaveDate();

        ds.UpdateVehicle(idVehicle, imgID, nombre, color, inscriptionDate);

        // The inscription date is also written as the purchase date of the vehicle's gauges.
        ds.UpdateVehicleGaugesPurchaseDate(idVehicle, inscriptionDate);
    }

    private void MoveContainer()
    {
        // Eases a fraction Time.deltaTime * speed of the remaining distance each frame. Example:
        // with 4 images, cicle 1 and imageIndex 2, the target is startingPos.x - (2 + 4) * 202 =
        // startingPos.x - 1212.
        container.localPosition = Vector2.Lerp(container.localPosition, new Vector2(startingPos.x - (imageIndex + (medidores.Length) * cicle) * distElemen,container.localPosition.y), Time.deltaTime * speed);
    }

    /// <summary>
    /// Moves the selection one step and recycles the image at the far end so the strip looks
    /// endless. Example: with 4 images at x 0, 202, 404 and 606, the first right press moves
    /// nothing. A second right press shifts the leftmost image (x 0) by 4 * 202 to x 808, past the
    /// rightmost.
    /// </summary>
    private void ChangeMedidor(bool right) {
        lerping = true;
        // Dims the dot of the image being left before the index changes.
        bullets[imageIndex].color = new Color32(53, 65, 81, 255);
        if (right) { //Derecha
            indexRight = MedidorMasDerIzq(false);
            if (!firstTime) { 
                medidores[indexRight].transform.localPosition = new Vector2(medidores.Length * distElemen + medidores[indexRight].transform.localPosition.x, medidores[imageIndex].transform.localPosition.y);
            }
            else {
                firstTime = false;
            }
            // Passing the last image wraps to 0 and increments cicle, so the target keeps moving
            // left instead of jumping back.
            if (imageIndex < medidores.Length - 1) {
                imageIndex++;
            }
            else {
                imageIndex = 0;
                cicle++;
            }
        }
        else {//Izquierda
            indexLeft = MedidorMasDerIzq(true);
            // Going left always moves the rightmost image a full strip width to the left; this
            // branch has no first-time skip.
            medidores[indexLeft].transform.localPosition = new Vector2(-(medidores.Length * distElemen) + medidores[indexLeft].transform.localPosition.x, medidores[imageIndex].transform.localPosition.y);

            if (imageIndex > 0) {
                imageIndex--;
            }
            else {
                imageIndex = medidores.Length - 1;
                cicle--;
            }
        }
        bullets[imageIndex].color = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// Returns the index of the image with the largest local x when der is true, or the smallest
    /// when false. Strict comparisons keep the first of equal values, and an empty array gives -1.
    /// </summary>
    private int MedidorMasDerIzq(bool der) {
        float num;
        if (der)
            num = Mathf.NegativeInfinity;
        else
            num = Mathf.Infinity;
        int iterator = 0;
        int iteratorUltimo = 0;
        foreach (Image x in medidores) {
            iterator++;
            if (der && x.transform.localPosition.x > num) {
                num = x.transform.localPosition.x;
                iteratorUltimo = iterator;
            }
            else {
                if (!der && x.transform.localPosition.x < num) {
                    num = x.transform.localPosition.x;
                    iteratorUltimo = iterator;
                }
            }
        }
        return iteratorUltimo - 1;
    }

    private void modVehiculo(Auto vehMod) {
        // Turns the stored one-based image ID back into an index.
        imageIndex = vehMod.GetVehicleImageID()-1;
        changeColor(vehMod.GetColor());
        SetColor((int)vehMod.GetColorAuto());
        vehicleName.text = vehMod.GetNombre();
    }

    private void changeColor(Color newColor) {
        GameObject.FindGameObjectWithTag("BarraColor").GetComponent<Image>().color = newColor;
    }

    public int GetColor()
    {
        return color;
    }

    public void SetColor(int iColor)
    {
        color = iColor;
    }
}
