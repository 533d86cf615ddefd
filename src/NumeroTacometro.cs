/*
 * Animates one vertical number wheel and reads its value: the child Images are the slots, and the
 * container's y moves so the chosen slot sits at the centre. SetValorP picks a target y from a
 * value, and Update steps toward it. CalcularValor finds which child lies within margin of the
 * centre. Wheels of exactly 10 images count slots in reverse, with values 0 then 9 down to 1;
 * other sizes use the child index. numeros is filled in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumeroTacometro : MonoBehaviour {

    public Image[] numeros { get; set; }

    private RectTransform contPos;
    private float fLerpValue;
	private bool bLerping;

	void Start ()
    {
        Globals.Log(gameObject.name, "Start()");
        numeros = GetComponentsInChildren<Image>();
        contPos = GetComponent<RectTransform>();
    }

	public int CalcularValor()
    {
        return this.CalcularValor(10);
    }

    public int CalcularValor(int iCantElems)
    {
        Globals.Log(gameObject.name, "CalcularValor()");
        int iCtr = 0;

        contPos = GetComponent<RectTransform>();
        foreach (Image go in numeros)
        {
            // A child counts when its y plus the container's y lies strictly between −49 and 49;
            // with 100 units between elements, at most one can qualify.
            if (((go.GetComponentInParent<RectTransform>().localPosition.y + contPos.localPosition.y) < margin)

                && (go.GetComponentInParent<RectTransform>().localPosition.y + contPos.localPosition.y) > -margin)
            {
                if (iCantElems == 10)
                {
                    // On a 10-slot wheel, index 0 gives 0, index 1 gives 9 and index 3 gives 7.
                    return (iCtr != 0) ?  iCantElems - iCtr : 0;
                    
                }
                else return iCtr;
            }

            iCtr++;
        }

        // Zero also comes back when no child is near the centre, as can happen mid-animation.
        return 0;
    }

    private void Update()
    {
        if (bLerping)
        {
            var currentPosition = contPos.localPosition;
            // Steps are 60 × fMultiplierSpeed units per frame regardless of frame time, so 0.15
            // gives 9 units per frame.
            if (!Globals.LerpAtTarget(currentPosition.y, fLerpValue, 15f / fMultiplierSpeed))
			{
                contPos.localPosition = new Vector2 (contPos.localPosition.x, Mathf.MoveTowards (contPos.localPosition.y, fLerpValue, 60f * fMultiplierSpeed));
			} 
            else bLerping = false;
        }

    }

    private float margin = 49;
    private float distElem = 100;
    private float fMultiplierSpeed = 1;

    public void SetValorP(int newValor, bool instant = false)
    {
        int iNumObjs = numeros.Length;

        Globals.Log(gameObject.name, string.Format("SetValorP({0}, {1})", newValor, iNumObjs));

        int iCtr = 0;

        contPos = GetComponent<RectTransform>();

        float currentValue = contPos.localPosition.y;

        foreach (Image go in numeros)
        {
            if (iNumObjs == 10)
            {
                int iResult = (iCtr != 0) ? iNumObjs - iCtr : 0;

                if (iResult == newValor)
                {
                    // The negative of the slot's y is the container y that centres that slot.
                    fLerpValue = -go.transform.localPosition.y;
                    // A target above the current y is shifted down by one full wheel length,
                    // distElem × count (e.g. 3100 for 31 slots), so the wheel moves downward to
                    // reach it.
                    if (fLerpValue > contPos.localPosition.y)
                    {
                        fLerpValue = fLerpValue - (distElem * iNumObjs);
                    }
                    // An instant set moves the wheel straight to the target.
                    if (instant)
                    {
                        contPos.localPosition = new Vector2(contPos.localPosition.x, fLerpValue);
                    }
                    // bLerping is false after an instant set, so Update leaves the wheel where it
                    // is.
                    bLerping = !instant;
                }
            }
            else
            {
                // Wheels of other sizes match newValor directly against the child index; with no
                // match, the target and flag stay unchanged.
                if (iCtr == newValor)
                {
                    fLerpValue = -go.transform.localPosition.y;

                    if (fLerpValue > contPos.localPosition.y)
                    {
                        fLerpValue = fLerpValue - (distElem * iNumObjs);
                    }
                    if (instant)
                    {
                        contPos.localPosition = new Vector2(contPos.localPosition.x, fLerpValue);
                    }
                    
                    bLerping = !instant;
                }
            }

            iCtr++;
        }
    }

    public void SetMultiplierSpeed(float fNewMultiplier)
    {
        fMultiplierSpeed = fNewMultiplier;
    }

}
