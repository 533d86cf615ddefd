/*
 * Confirmation button for the Dashboard's pressed tacometer. It cancels the tacometer's local
 * notification and deletes it from welneza.sqlite by taco and vehicle ID. It then asks the
 * Dashboard to resend notifications and reloads the dashboard scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmDeleteTaco : MonoBehaviour {
	private Dashboard dashboard;
	// Use this for initialization
	void Start () {
		dashboard = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>();
		GetComponent<Button>().onClick.AddListener(() => {
			LocalNotification.CancelNotification (dashboard.GetTacometroPressed ().GetIDTaco());
			DataService ds = new DataService("welneza.sqlite");
			ds.DeleteTaco(dashboard.GetTacometroPressed().GetIDTaco(), dashboard.GetTacometroPressed().GetIDVehicle());
            dashboard.ReSendNotifications();
            Application.LoadLevel(Scenes.dashboard);
        });
	}
}
