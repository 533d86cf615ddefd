/*
 * Click handler that logs and forwards to the CuentaKm component found by tag in Start. That
 * component's AnimateCuentaKm then opens or closes the odometer panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BotonActualizaKm : MonoBehaviour {
    private Button boton;
    private CuentaKm oCuentaKm;
    // Use this for initialization
    void Start()
    {
        Globals.Log(name, "Start()");
		boton = GetComponent<Button> ();
		boton.onClick.AddListener (() => {
			CallCuentaKm();
			});      
        oCuentaKm = GameObject.FindGameObjectWithTag("CuentaKm").GetComponent<CuentaKm>();
    }

    private void CallCuentaKm() {
        Globals.Log(name, "CallCuentaKm()");
        oCuentaKm.AnimateCuentaKm();
    }
}
