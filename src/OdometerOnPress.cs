/*
 * Ends the odometer animation on this GameObject as soon as a pointer presses it, without waiting
 * for release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OdometerOnPress : MonoBehaviour, IPointerDownHandler {

    private CuentaKm odometerKm;

    void Start()
    {
        odometerKm = GetComponent<CuentaKm>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        odometerKm.EndAnimation();
    }
}
