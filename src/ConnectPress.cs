/*
 * Exposes LoadConnect, which loads the connect scene through SceneManager. Start is empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConnectPress : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	public void LoadConnect()
	{
        SceneManager.LoadScene(Scenes.connect);
    }
}
