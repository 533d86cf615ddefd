/*
 * Represents one maintenance gauge. SetTacometro loads the gauge's identifiers, thresholds and
 * icon, then sets a target fill. That target is the larger of kilometre progress and time progress
 * since the last maintenance, using kilometres taken from the Dashboard. Update eases the fill
 * image toward the target, shifting its colour from green through yellow to red, and stops once it
 * is within 0.01. A click registers the gauge with the Dashboard before the options scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tacometro : MonoBehaviour
{
    /// <summary>
    /// This field hides the inherited Object.name, so name in this class means this field; it stays
    /// null until SetTacometro or SetName assigns it.
    /// </summary>
    private string name;
	private Image tacoFill;
    private Image tacoBack;
    private Image tacoTipoImg;
    private int thresholdKm;
    private int thresholdTiempo;
    private int lastThresholdKm;
    private long lastThresholdTiempo;
    private int tipoThresholdTiempo;
    private float fillValue;
    private int PosVehicle;
    private int IDVehicle;
    private int IDTaco;

    private string tacoImage;

    private Vector2 lerpTaco = new Vector2(0, 0);
	private float speed = 2.0f;
    private bool animating = true;

    void Start()
    {
        Globals.Log(name, "Start()");
        // Child Image order matters: index 2 is the fill, 3 is the back, and SetTacometro uses 4
        // for the icon.
        tacoFill = GetComponentsInChildren<Image>()[2];
        tacoBack = GetComponentsInChildren<Image>()[3]; 

        tacoFill.fillAmount = 0f;
        tacoBack.color = GameObject.FindGameObjectWithTag("Background").GetComponent<Image>().color;
        tacoFill.color = new Color (0f, 1f, 0f, 1f);

		if (GetComponent<Button>() != null)
		{
			GetComponent<Button>().onClick.AddListener(() =>
				{
                    GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().SetTacometroPressed(this);
                    Application.LoadLevel(Scenes.tacoOptions);
				});
		}      
    }

	void Update()
	{
        if(animating)
        {
		    AnimateTaco(fillValue);
        }
	}

	void AnimateTaco(float finalFill)
	{
        Globals.Log(name, "AnimateTaco(" + finalFill + ")");
		// Each frame closes a dt × 2 fraction of the remaining gap, so the fill approaches the
		// target without reaching it, and the 0.01 tolerance ends the animation up to that far
		// short.
		if (Mathf.Abs(finalFill - lerpTaco.x) > 0.01f)
        {
            lerpTaco.x = Mathf.Lerp (lerpTaco.x , finalFill,Time.deltaTime * speed);

            tacoFill.fillAmount = lerpTaco.x;

            // Colour ramp: at 0.25 red is 0.5, at 0.5 the colour is yellow, at 0.75 green drops to
            // 0.5, and at 1 it is pure red.
            if(lerpTaco.x <= 0.5f)
            {
                tacoFill.color = new Color (lerpTaco.x * 2, 1f, tacoFill.color.b, tacoFill.color.a);
            }
            else
            {
                tacoFill.color = new Color (1f, 1f - (lerpTaco.x * 2 - 1), tacoFill.color.b, tacoFill.color.a);
            }
        }
        else
        {
            Globals.Log("Tacometro", "Animate = false");
            animating = false;
        }
	}

    public void Animate(bool animate)
    {
        animating = animate;
    }

    public string GetImage()
    {
        return tacoImage;
    }

    public void SetImage(string imageName)
    {
        tacoImage = imageName;
    }

	public float GetFillValue()
	{
		return fillValue;
	}

    public void SetFillValue (float newFill)
	{
		fillValue = newFill;
	}

    public int GetThreshold()
    {
        return thresholdKm;
    }

    public int GetThresholdTiempo()
    {
        return thresholdTiempo;
    }

    public int GetThresholdTipo()
    {
        return tipoThresholdTiempo;
    }

    public void ActualizaFillRate()
    {
        animating = true;
        fillValue = GetMaxProgressKmOrTime();
    }

	public void SetTacometro(int IDTaco, string name, int posVehicle, string tacoImage, int threshold, int thresholdTiempo, int tipoThresholdTiempo, int IDveh, int lastThresholdKm, long lastThresholdTiempo)
    {
        this.IDTaco = IDTaco;
        this.name = name;
        this.IDVehicle = IDveh;
        this.PosVehicle = posVehicle;        
		this.thresholdKm = threshold;
        this.thresholdTiempo = thresholdTiempo;
        this.lastThresholdKm = lastThresholdKm;
        this.lastThresholdTiempo = lastThresholdTiempo;
        this.tipoThresholdTiempo = tipoThresholdTiempo;
        
        this.tacoImage = tacoImage;
        // The icon is loaded by name from Resources/png/Tacometro; this step does not depend on
        // Start having run.
        GetComponentsInChildren<Image>()[4].sprite = Resources.Load<Sprite>("png/Tacometro/"+tacoImage);

        ActualizaFillRate();
    }

    public void SetTacometro(Tacometro taco)
    {
        SetTacometro(taco.GetIDTaco(), taco.GetName(), 0, taco.GetImage(), taco.GetThreshold(), taco.GetThresholdTiempo(), taco.GetThresholdTipo(), taco.GetIDVehicle(), taco.GetLastThresholdKm(), taco.GetLastThresholdTiempo());
    }

    public float GetMaxProgressKmOrTime()
    {
        int vehKms = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetCurrentKms(IDVehicle);

        // Kilometre progress is the distance since the last maintenance divided by the threshold,
        // capped at 1 but not floored at 0. For example, a threshold of 10000, a last value of
        // 20000 and an odometer of 25000 give 0.5. A threshold of 0 turns this measure off.
        float progressKM = thresholdKm == 0 ? 0 : Mathf.Min(1, (vehKms - lastThresholdKm) / (float) thresholdKm);
        
        long tiempoNow = Globals.TPDateTimeToMillisecondsNow();

        // Time progress is the milliseconds elapsed since lastThresholdTiempo divided by the
        // threshold length in milliseconds; it is also capped at 1 and turned off by a zero
        // threshold.
        float progressTime = thresholdTiempo == 0 ? 0 : Mathf.Min(1, (tiempoNow - lastThresholdTiempo) / (float) GetMsFromTimeUnitWithType(thresholdTiempo, tipoThresholdTiempo));

        return Mathf.Max(progressKM, progressTime);
    }

    public long GetMsFromTimeUnitWithType(int time, int timeType)
    {
        // The long constant widens time to long, so large counts do not overflow int. Type 1
        // multiplies days by 7, type 2 by 30, and any other type keeps days. For 3 with type 2: 3
        // × 86,400,000 × 30 + 1 = 7,776,000,001.
        long resTime = time * TPConstants.DAY_TO_MS;

        if(timeType == 1)
        {
            resTime = resTime * 7;
        }
        else if (timeType == 2)
        {
            resTime = resTime * 30;
        }

        resTime = resTime + 1;

        return resTime;
    }

	public int GetPosVehicle()
	{
		return PosVehicle;
	}

	public int GetIDVehicle()
	{
		return IDVehicle;
	}

    public void SetIDVehicle(int ID)
    {
        IDVehicle = ID;
    }

	public int GetIDTaco()
    {
        return IDTaco;
    }

    public void SetName(string name)
    {
        this.name = name;
    }

    public string GetName()
    {
        return name;
    }

    public void SetIDTaco(int ID)
    {
        IDTaco = ID;
    }

    public int GetLastThresholdKm()
    {
        return lastThresholdKm;
    }

    public void SetLastThresholdKm(int thresholdKm)
    {
        lastThresholdKm = thresholdKm;
    }

    public long GetLastThresholdTiempo()
    {
        return lastThresholdTiempo;
    }

    public void SetLastThresholdTiempo(long thresholdTiempo)
    {
        lastThresholdTiempo = thresholdTiempo;
    }

}
