/*
 * Controls a gauge's mark-as-maintained and undo buttons. Marking disables the main button,
 * enables the undo button and turns on the Footer's second button. Undoing reverses the pair, then
 * rescans every "TacoMaintenance" object so the Footer button stays on only while at least one
 * gauge is marked. A gauge counts as marked when its Button is not interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TacoMantenimiento : MonoBehaviour
{
    private ColorBlock colorPressed;
    private Button buttonMaintenance;
    private Button buttonUndoMaintenance;

    void Start ()
    {
        // Child Button order matters: index 0 is the main button and index 2 is the undo button.
        buttonMaintenance = GetComponentsInChildren<Button>()[0];
        buttonUndoMaintenance = GetComponentsInChildren<Button>()[2];

        colorPressed = CreateColorBlock(new Color32(0xff, 0xff, 0xff, 0xff), 1);

        buttonMaintenance.onClick.AddListener(() => 
        {
			PressMaintenance(true);
            //activar boton undo
            GameObject.FindGameObjectWithTag("Footer").GetComponentsInChildren<Button>()[1].interactable = true;
        });

        buttonUndoMaintenance.onClick.AddListener(() =>
        {
			PressMaintenance(false);
            CheckAnyMaintenance();
        });
    }

	public void PressMaintenance(bool pressed)
	{
        buttonMaintenance.interactable = !pressed;
        buttonUndoMaintenance.interactable = pressed;

        // The undo image only receives clicks while a mark is active.
        buttonUndoMaintenance.GetComponent<Image>().raycastTarget = pressed;     
        
        if (pressed)
        {
            colorPressed = CreateColorBlock(new Color32(0xff, 0xff, 0xff, 0xff), 5);
        }
        else
        {
            colorPressed = CreateColorBlock(new Color32(0x66, 0x70, 0x79, 0xff), 1);
        }

        buttonMaintenance.colors = colorPressed;
	}

	ColorBlock CreateColorBlock(Color32 newColor, float multiplier)
	{
		// Every state gets the same colour, so a disabled button still shows it; a multiplier of 5
		// brightens the pressed white, while 1 leaves the grey unchanged.
		return new ColorBlock
		{
            colorMultiplier = multiplier,
            fadeDuration = 0.1f,
			normalColor = newColor,
			pressedColor = newColor,
            highlightedColor = newColor,
            disabledColor = newColor
		};
	}

	public void CheckAnyMaintenance()
	{
		GameObject[] tacosClickee = GameObject.FindGameObjectsWithTag("TacoMaintenance");
		int count = 0;
        foreach (GameObject taco in tacosClickee)
        {
            if(!taco.GetComponent<Button>().interactable)
            {
                count++;
            }
        }

        if(count > 0)
        {
            GameObject.FindGameObjectWithTag("Footer").GetComponentsInChildren<Button>()[1].interactable = true;
        } 
        else
        {
            GameObject.FindGameObjectWithTag("Footer").GetComponentsInChildren<Button>()[1].interactable = false;
        }
	}
}
