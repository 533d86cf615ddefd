/*
 * Closes the dashboard tutorial when this button is clicked, by calling ShowTutorial(false) on the
 * Dashboard-tagged object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelTutorial : MonoBehaviour
{
    void Start () {
        GetComponent<Button>().onClick.AddListener(ShowSetVehicle);

    }

    static UnityEngine.Events.UnityAction en;

    private void ShowSetVehicle()
    {
        GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().ShowTutorial(false);
    }
}
