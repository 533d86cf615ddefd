/*
 * Color swatch button. It copies its own Image color onto the BarraColor bar and passes its
 * GameObject name, parsed as an int, to AltaAutoController.SetColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CambiaAutoColor : MonoBehaviour {
	
	void Start () {
		GetComponent<Button>().onClick.AddListener(() => {
			GameObject.FindGameObjectWithTag ("BarraColor").GetComponent<Image>().color = GetComponent<Image>().color;
            GameObject.FindGameObjectWithTag("Controller").GetComponent<AltaAutoController>().SetColor(int.Parse(name));
        });   
	}
}
