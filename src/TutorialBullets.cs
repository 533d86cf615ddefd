/*
 * Each frame, lights one of three tutorial page dots based on the "ScrollRect" container's x
 * position: below -300 marks the third, above 700 the first, and anything between marks the
 * second. Only the interactable flags change, and at least three child Selectables are needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBullets : MonoBehaviour
{
    private Selectable[] bullets;

	void Start() 
	{
	    bullets = GetComponentsInChildren<Selectable>();
	}

	void Update () 
	{
	    Vector3 panelPos = GameObject.FindGameObjectWithTag("ScrollRect").transform.localPosition;
	    if(panelPos.x < -300)
	    {
            bullets[0].interactable = false;
            bullets[1].interactable = false;
            bullets[2].interactable = true;
	    }
	    else if(GameObject.FindGameObjectWithTag("ScrollRect").transform.localPosition.x > 700)
	    {
            bullets[0].interactable = true;
            bullets[1].interactable = false;
            bullets[2].interactable = false;
	    }
	    else
	    {
            bullets[0].interactable = false;
            bullets[1].interactable = true;
            bullets[2].interactable = false;
	    }       
	}
}
