/*
 * Hides a confirmation panel when either of its first two buttons is clicked, by disabling every
 * child Image and Text; the GameObject itself stays active.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelAreYouSure : MonoBehaviour {

    private Button[] buttons;
  
	// Use this for initialization
	void Start () {
        buttons = GetComponentsInChildren<Button>();
        buttons[0].onClick.AddListener(() =>
        {
            HidePanel();
        });
        buttons[1].onClick.AddListener(() =>
        {
            HidePanel();
        });
    }
	
	void HidePanel () {
        foreach (Image im in GetComponentsInChildren<Image>())
        {
            im.enabled = false;
        }

        foreach (Text txt in GetComponentsInChildren<Text>())
        {
            txt.enabled = false;
        }
    }
}
