/*
 * Runs a three-page tutorial pager with a terms checkbox. Start wires up the Canvas's first Toggle
 * and first two Buttons. Update eases the "ScrollRect" container toward the current page's x
 * offset and turns finished touches into page changes. Page i targets startingPos.x minus i × 700,
 * so page 2 sits 1400 units left of the start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwipeControl : MonoBehaviour
{
    private const float distElemen = 700.0f;
	private float minSwipeDistX = 15f;
	private float speed = 5f;
    private float fSwipeValue = 15;

	private Vector2 startPos;
	private Transform contenedor;
	private Vector2 startingPos;
	private int index = 0;
    private Toggle terms;
    private Button finishTutorial;
    private Button termsAndConditions;
	
	void Start () 
	{
        // Button order in the Canvas hierarchy decides each button's role: index 0 opens the terms
        // page and index 1 finishes the tutorial, and the toggle enables or disables the finish
        // button.
        terms = GameObject.FindGameObjectWithTag("Canvas").GetComponentInChildren<Toggle>();
        termsAndConditions = GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Button>()[0];
		finishTutorial = GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Button>()[1];

		finishTutorial.onClick.AddListener(() => 
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.tutorialAltaVehiculo);
		});

        termsAndConditions.onClick.AddListener(() =>
        {
            Application.OpenURL("http://www.vehicle-care.example/terms.html");
        });

        terms.onValueChanged.AddListener((bool bActive) =>
		{
			finishTutorial.interactable = bActive;

            Debug.Log("bactive: " + bActive);
		});

		contenedor = GameObject.FindGameObjectWithTag("ScrollRect").transform;
		startingPos = contenedor.localPosition;
	}

	void Update () 
	{
		contenedor.localPosition = Vector2.Lerp(contenedor.localPosition, new Vector2(startingPos.x - index * distElemen , contenedor.localPosition.y) , Time.deltaTime * speed);
		if (Input.touchCount > 0) {
			Touch touch = Input.touches[0];

			switch (touch.phase) {
			case TouchPhase.Began:
				startPos = touch.position;
				break;
				
			case TouchPhase.Ended:
				float swipeDistHorizontal = (new Vector3(touch.position.x, 0, 0) - new Vector3(startPos.x, 0, 0)).magnitude;
				// Any horizontal move over 15 pixels also exceeds fSwipeValue, so one branch
				// always fires: a rightward swipe goes back and a leftward one goes forward, while
				// a shorter move counts as a tap and advances.
				if (swipeDistHorizontal > minSwipeDistX)
                {
                    float swipeValue = touch.position.x - startPos.x;
					
					if (swipeValue > fSwipeValue)
                    {
						PreviousIndex ();
					}
					else if (swipeValue < -fSwipeValue)
                    {
						NextIndex ();
					}
				}
                else
                {
					NextIndex ();
				}
				break;
				
			}
		}
	}

	void PreviousIndex() 
	{
		if(index > 0) index--;
	}

	void NextIndex() 
	{
		// The index is clamped to 0..2, matching the three pages.
		if(index < 2) index++;
	}

}
