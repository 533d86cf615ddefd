using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Start of the app: fills the database with the presets, then opens the tutorial on the first
/// run and the dashboard after it.
/// </summary>
public class Splash : MonoBehaviour {

	void Start () {
		DataService ds = new DataService("welneza.sqlite");
		ds.FillDB();

		if (PlayerPrefs.GetInt("firstTime") < 1) {
			SceneManager.LoadScene(Scenes.tutorialIntro);
		} else {
			SceneManager.LoadScene(Scenes.dashboard);
		}
	}
}
