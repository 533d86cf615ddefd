/*
 * Button handler that passes null to the Dashboard's SetAutoPressed and then loads the autoAlta
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AgregarAuto : MonoBehaviour {

	private void Start() {
        GetComponent<Button>().onClick.AddListener(() => {
            GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().SetAutoPressed(null);
            Application.LoadLevel(Scenes.autoAlta);
            
        });
    }
}
