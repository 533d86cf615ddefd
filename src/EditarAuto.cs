/*
 * Button handler that calls the Dashboard's GetAutoPressed, discards the result, and loads the
 * autoAlta scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditarAuto : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GetComponent<Button>().onClick.AddListener(() => {
            GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().GetAutoPressed();
            Application.LoadLevel(Scenes.autoAlta);
        });
    }
}
