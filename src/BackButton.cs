/*
 * Returns to the dashboard scene when this object's Button is clicked or when Escape is released,
 * which is checked every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackButton : MonoBehaviour {

	void Start () {
		Globals.Log (name, "Start()");
		GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (()=> {
			Application.LoadLevel(Scenes.dashboard);
		});
	}

	private void Update(){
		if (Input.GetKeyUp (KeyCode.Escape)) {
			Application.LoadLevel(Scenes.dashboard);
		}
	}
}
