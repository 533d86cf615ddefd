/*
 * Tutorial color swatch. It copies its Image color onto the BarraColor bar and passes its
 * GameObject name, parsed as an int, to TutorialController.SetColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CambiaAutoColorTutorial : MonoBehaviour {
	
	void Start () {
        GetComponent<Button>().onClick.AddListener(() => {
            GameObject.FindGameObjectWithTag("BarraColor").GetComponent<Image>().color = GetComponent<Image>().color;
            GameObject.FindGameObjectWithTag("Controller").GetComponent<TutorialController>().SetColor(int.Parse(name));
        });
	}
}
