/*
 * Confirmation button that deletes the Dashboard's selected vehicle. It first cancels each of the
 * vehicle's taco notifications, then deletes the vehicle. If the PlayerPrefs key MinVehicleID
 * pointed at that vehicle, the key is rebuilt from the remaining vehicles. Finally it sets Auto to
 * 0, resends notifications and reloads the dashboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ConfirmDeleteVehicle : MonoBehaviour {
	private Dashboard dashboard;
	private int seconds;

	// Use this for initialization
	void Start () {
		dashboard = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>();
		GetComponent<Button>().onClick.AddListener(() => {
			DataService ds = new DataService("welneza.sqlite");
			// Tacos are read before the vehicle is deleted, so their IDs are still available for
			// cancelling.
			var pastTacos = ds.GetTacos(dashboard.GetAutoPressed().GetVehicleID());
			foreach (var taco in pastTacos) {
				LocalNotification.CancelNotification(taco.IDTaco);
			}
			ds.DeleteVehicle(dashboard.GetAutoPressed().GetVehicleID());
			if (PlayerPrefs.GetInt("MinVehicleID") == dashboard.GetAutoPressed().GetVehicleID()) {
				PlayerPrefs.DeleteKey("MinVehicleID");
				long nowMs = Globals.TPDateTimeToMillisecondsNow();
				// int.MaxValue means no candidate has been found yet, so the first qualifying taco
				// always wins.
				int minSeconds = int.MaxValue;
				var vehicles = ds.GetVehicles();
				IEnumerable<Tacos> tacos = null;
				foreach (var vehicle in vehicles) {
					tacos = ds.GetTacos(vehicle.IDVehicle);
					foreach (var taco in tacos) {
						// seconds is the time left before the threshold: the threshold span in ms,
						// divided by the debug factor, minus the ms elapsed since
						// LastThresholdTime, then divided by SECS_TO_MS.
						seconds = (int)((Globals.GetMsFromTimeUnitWithType(taco.ThresholdTime, taco.ThresholdTimeUnitType)
								/ Globals.CHANGE_DAYS_TO_MINUTES_IF_DEBUGGING() - ( nowMs - taco.LastThresholdTime )) / TPConstants.SECS_TO_MS);
						// Only reminders with a time threshold that are due more than a minute
						// from now count; if none qualify, no vehicle is kept.
						if (taco.ThresholdTime > 0 && seconds > 60 && seconds < minSeconds) {
							minSeconds = seconds;
							PlayerPrefs.SetInt("MinVehicleID", taco.IDVehicle);
						}
					}
				}		
			}
			PlayerPrefs.SetInt("Auto", 0);
			dashboard.ReSendNotifications();
			Application.LoadLevel(Scenes.dashboard);
		});
	}
}
