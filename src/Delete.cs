/*
 * Shows the confirmation panel by enabling every Image and Text under the PanelAreYouSure-tagged
 * object whenever this button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class Delete : MonoBehaviour {
	
	// Use this for initialization
	void Start () {		
		GetComponent <Button>().onClick.AddListener (() => {
			foreach(Image image in GameObject.FindGameObjectWithTag("PanelAreYouSure").GetComponentsInChildren<Image>()){
				image.enabled = true;
			}
			foreach (Text text in GameObject.FindGameObjectWithTag("PanelAreYouSure").GetComponentsInChildren<Text>()) {
				text.enabled = true;	
			}

		});
	}
}
