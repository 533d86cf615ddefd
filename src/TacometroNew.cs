/*
 * Draws the placeholder gauge used to add a new one: Start shows a quarter-filled dial over the
 * Background tag's colour, and a click loads the tacoAlta scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TacometroNew : MonoBehaviour
{
    private Image tacoFill;
    private Image tacoBack;
    private Image tacoTipoImg;

    private TypeTacometro tipo;
    private float fillValue;


	void Start()
    {
        SetTacometro(0.25f);

		GetComponent<Button> ().onClick.AddListener (() => 
			{			
                Application.LoadLevel(Scenes.tacoAlta);
			});
    }

	public TypeTacometro GetTipo()
	{
		return tipo;
	}

	public void SetTipo (TypeTacometro newTipo)
	{
		tipo = newTipo;
	}

	public float GetFillValue()
	{
		return fillValue;
	}

	public void SetFillValue (float newFill)
	{
		fillValue = newFill;
	}

    public void SetTacometro(float fillValue)
    {
        Globals.Log(name, "SetTacometro(" + fillValue + ")");
        // The fill is applied directly with no animation, and this call does not update the
        // fillValue field.
        tacoFill = GetComponentsInChildren<Image>()[2];
        tacoBack = GetComponentsInChildren<Image>()[3]; 

        tacoBack.color = GameObject.FindGameObjectWithTag("Background").GetComponent<Image>().color;
        tacoFill.fillAmount = fillValue;
    }

}
