/*
 * Ends the tutorial controller's animation on pointer press; Start finds the controller once
 * through the Controller tag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PurchaseDateOdometerOnPress : MonoBehaviour, IPointerDownHandler {

    TutorialController tutorialController;

    void Start()
    {
        tutorialController = GameObject.FindGameObjectWithTag("Controller").GetComponent<TutorialController>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        tutorialController.EndAnimation();
    }
}
