/*
 * Drives a six-wheel odometer panel built from NumeroTacometro children. AnimateCuentaKm opens or
 * closes the panel with the CuentaKmAppear clip, and CargaDatos mirrors that state on the gray
 * overlay, the two action buttons and the scroll components. Confirming reads the wheels into an
 * int. If that value is below the last service km stored for the pressed vehicle's index, a
 * warning text is shown; otherwise the value goes to the Dashboard and the panel closes.
 * Cancelling refills the wheels from the Dashboard's stored km. On a first run, a coroutine
 * repeats a hand animation that nudges the last wheel until EndAnimation is called.
 */
using UnityEngine;
using System.Collections;


public class CuentaKm : MonoBehaviour {

	/// <summary>
	/// LENGTH is the number of wheels and also the size of lastServicesKm, which is indexed by
	/// vehicle index, so only indexes 0 to 5 fit.
	/// </summary>
	private const int length=6;
	private const int MAX_NUMBER = 10;
	/// <summary>
	/// Child index of the last, lowest-value wheel.
	/// </summary>
	private const int LAST_NUMBER = 5;
    private float fTime = 1.0f;

	private bool cargandoDatos;

	private bool firstTime = true;

    private Animation anim;
    public AnimationClip[] animationClips;

    private NumeroTacometro[] numbersOdometer;
    private UnityEngine.UI.Button[] buttons;
	private int[] lastServicesKm=new int[length];
    private int valorKM;

    private UnityEngine.UI.ScrollRect[] scrolls;
	private int[] LastNumbers=new int[length];
    private UnityEngine.UI.Text[] texts;

	private int iNumberSpins = 0;
	private bool bLastClip = false;

	private UnityEngine.UI.Image imgHandTutorial;
	public UnityEngine.AnimationClip[] animationHandClips;
	private Animation animHand;

   

    // Use this for initialization
    void Start () {
        Globals.Log(name, "Start()");
        texts = GetComponentsInChildren<UnityEngine.UI.Text> ();
		anim =   GetComponent<Animation>();
		// legacy is set before AddClip because the legacy Animation component plays only legacy
		// clips.
		animationClips [0].legacy = true;

		anim.AddClip(animationClips[0], "CuentaKmAppear");

        scrolls = GetComponentsInChildren<UnityEngine.UI.ScrollRect> ();

        buttons = GetComponentsInChildren<UnityEngine.UI.Button> ();
        numbersOdometer = GetComponentsInChildren<NumeroTacometro>();

		imgHandTutorial =  GameObject.FindGameObjectWithTag("TutorialHand").GetComponent<UnityEngine.UI.Image>();
		animHand = imgHandTutorial.GetComponent<Animation>();
		animationHandClips [0].legacy = true;
		animHand.AddClip (animationHandClips [0], "OdometerTutorial");

        ScrollEnabled (true);

        // This button only opens the panel; it does nothing while the panel is already open.
        buttons [0].onClick.AddListener (()=> {
            if(!cargandoDatos) 
			    AnimateCuentaKm();           
        });
		buttons [1].onClick.AddListener (()=> {
            for (int i = 0; i < lastServicesKm.Length; i++){
                Globals.Log("CuentaKm", "lastServiceKm: [" + i + "]" + lastServicesKm[i]);
            }
            // Rejects a reading lower than the stored last-service km for the pressed vehicle's
            // selector index, and shows the warning text instead of saving.
            if(ConvertCuentaKmToInt()<lastServicesKm[GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetAutoPressed().GetVehicleIndex()]){
                    GetComponentsInChildren<UnityEngine.UI.Text>()[1].enabled=true;
            }else{
                valorKM=ConvertCuentaKmToInt();
                AnimateCuentaKm();
                texts[1].enabled=false;
                GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().SetCurrentKms(valorKM);
                GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().ActualizaTacos();
            }
        });
		// Cancel refills the wheels from the Dashboard's km for the pressed vehicle, closes the
		// panel and hides the warning.
		buttons [2].onClick.AddListener (()=> {
			 valorKM=GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetCurrentKms(GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetAutoPressed().GetVehicleID());
			 FillKM(valorKM);
			 AnimateCuentaKm();
			 texts[1].enabled=false;
        });
    }

    void Update ()
    {
		// Runs once per component: the panel must be open, firstTime must still be true and the
		// PlayerPrefs firstTime must be 1. Writing 2 keeps later sessions from starting the
		// tutorial.
		if (GetCargando () && firstTime && PlayerPrefs.GetInt ("firstTime") == 1) {
			StartCoroutine(SpinOdometer(1.0f));
			firstTime = false;
			PlayerPrefs.SetInt ("firstTime", 2);
		}
    }

	public int FillKM(int km){
		Globals.Log (name, "FillKM(" + km + ")");
		string sKM=km.ToString();
		// Left-pads with zeros. For km=4321, iStart=2, so wheels 0 and 1 get 0 and wheels 2 to 5
		// get 4, 3, 2, 1.
		int iStart=length-sKM.Length;
		for (int i = 0; i < iStart; i++) {
			numbersOdometer [i].SetValorP(0, false);
		}
		for (int i=0; i < sKM.Length; i++) {
			int iNumber=int.Parse(sKM.Substring(i, 1));
			numbersOdometer[i+iStart].SetValorP(iNumber,false);
		}
        return km;
	}

    public int ConvertCuentaKmToInt(){
        Globals.Log(name, "SaveKM()");
		int iKM=0;
        // Weights the wheels from 100000 down to 1 in child order, so wheels 0,0,4,3,2,1 give
        // 4321.
        int multiplierValue=100000;
		foreach(NumeroTacometro numTacometro in numbersOdometer){
			iKM=numTacometro.CalcularValor()*multiplierValue+iKM;
            multiplierValue /= MAX_NUMBER;
        }
		Globals.Log (name, "SaveKM("+iKM+")");
		return iKM;

    }


	private void FillValueFromNumber(NumeroTacometro numberOdometer, int value, float fMultiplierSpeed = 1.0f) {
		numberOdometer.SetMultiplierSpeed (fMultiplierSpeed);
		numberOdometer.SetValorP (value, false);
	}

	private void FillNumberKms(int value, int number, float fMultiplierSpeed = 1.0f) {
		FillValueFromNumber (numbersOdometer [number], value, fMultiplierSpeed);
	}

	private int GetValueFromNumber(NumeroTacometro numberOdometer){
		return numberOdometer.CalcularValor (numberOdometer.numeros.Length);
	}

	private IEnumerator SpinOdometer(float time) {
		// Every third spin waits six times fTime before the next one and hides the hand
		// afterwards. The first call waits the time passed in, 1 s from Update; later calls wait
		// fTime, or 6 s after spins 3, 6 and so on.
		iNumberSpins++;
		bool bMultiplier = (iNumberSpins % 3) == 0;
		float fWaitTime = fTime * (!bMultiplier ? 1 : 6);

		yield return new WaitForSeconds (time);
		if (!bLastClip) {
			imgHandTutorial.enabled = true;
			SetNKmsMore (4);
			animHand.Play ("OdometerTutorial");
		}
		yield return new WaitWhile (()=>animHand.isPlaying);
		imgHandTutorial.enabled = 	!bLastClip && !bMultiplier;
		// The coroutine chains itself, so EndAnimation setting bLastClip stops it at the next
		// check.
		if (!bLastClip) {
			StartCoroutine (SpinOdometer (fWaitTime));
		}
	}

	public void SetNKmsMore(int NKm) {
		int iHighestKm = GetNumber (LAST_NUMBER) + NKm;
		// Adds NKm to the last wheel modulo ten with no carry to other wheels: a wheel at 8 plus 4
		// gives 12, which wraps to 2.
		iHighestKm = iHighestKm < MAX_NUMBER ? iHighestKm :iHighestKm - MAX_NUMBER;
		FillNumberKms (iHighestKm, LAST_NUMBER, 0.15f);
	}

	public void EndAnimation(){
		bLastClip = true;
		imgHandTutorial.enabled = false;
	}
	public int GetNumber(int num){
		return GetValueFromNumber(numbersOdometer [num]);
	}

    public void AnimateCuentaKm() 
    {
        Globals.Log(name, "AnimateCuentaKm()");
        // cargandoDatos picks the direction and CargaDatos flips it, so consecutive calls
        // alternate between opening and closing.
        if (!cargandoDatos)
        {
            playAnimation("CuentaKmAppear", false, 1f);
            CargaDatos(true);
        }
        else
        {
            playAnimation("CuentaKmAppear", true, 1f);
            CargaDatos(false);
        }
    }

    private void CargaDatos(bool animationIn){
        Globals.Log(name, "CargaDatos(" + animationIn + ")");
        // Uses the first Image on PanelGris itself and the second Image in its hierarchy.
        // raycastTarget lets the overlay catch pointer raycasts only while the panel is open.
        GameObject.FindGameObjectWithTag("PanelGris").GetComponents<UnityEngine.UI.Image>()[0].enabled = animationIn;
        GameObject.FindGameObjectWithTag("PanelGris").GetComponentsInChildren<UnityEngine.UI.Image>()[1].enabled = animationIn;
        GameObject.FindGameObjectWithTag("PanelGris").GetComponentsInChildren<UnityEngine.UI.Image>()[1].raycastTarget = animationIn;
        cargandoDatos =  animationIn;
        MostrarBotones(animationIn);
        // While open, the child ScrollRects are enabled and the ScrollRectSnap_CS components are
        // off; closing reverses both.
        SetScrollsEnabled(animationIn);
        ScrollEnabled(!animationIn);
    }

	private void playAnimation(string animationName, bool reverse, float speed){
		Globals.Log (name, "playAnimation(" + animationName + ", " + reverse + ", " + speed + ")");
		if (!reverse) {
			anim [animationName].speed = speed;
		} else {
            anim[animationName].speed = -speed;
            anim [animationName].time = anim [animationName].length;
		}
		anim.Play (animationName);
	}

	private void ScrollEnabled(bool enabled){
		// Touches only ScrollRectSnap_CS components on this same GameObject, unlike scrolls, which
		// came from the children.
		foreach (ScrollRectSnap_CS scroll in GetComponents<ScrollRectSnap_CS>()) {
			scroll.enabled = enabled;
		}

	}

	private void MostrarBotones(bool muestra){
		Globals.Log (name, "MostrarBotones(" + muestra + ")");
        buttons [1].interactable = muestra;
        buttons [2].interactable = muestra;
    }
    private void SetScrollsEnabled(bool bActive)
    {
        Globals.Log(name, "BloqueaScrolls(" + bActive + ")");
        foreach (UnityEngine.UI.ScrollRect ScrollR in scrolls)
        {
            ScrollR.enabled = bActive;
        }

    }

    public bool GetCargando(){
        Globals.Log(name, "GetCargando()");
        return cargandoDatos;
    }

    public void SetLastServiceKm(int newKm, int id){
        Globals.Log(name, "SetLastServiceKm(" + newKm + ")");
		// Maps the vehicle ID to its selector index through the Dashboard, the same index the
		// confirm check reads.
		lastServicesKm[GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetVehicleIndexFromId(id)]=newKm;
	}
		
	public void FillMaxKmServicePerVehicle(int index, int maxKm){
		// Takes the selector index directly, with no ID lookup.
		lastServicesKm[index]=maxKm;
	}
}
