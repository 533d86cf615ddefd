/*
 * Drives an endlessly wrapping vertical digit wheel. Each frame, any digit image that has drifted
 * past the center marker by more than repositionMargin jumps a full strip length to the opposite
 * end, and the digit nearest the center is found. When no drag is active, the panel slides toward
 * the offset that puts that digit at the panel origin. PrepareValues must run first, because it
 * sizes the arrays and measures the spacing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectSnap_CS : MonoBehaviour {

	public RectTransform panel;
	public Image[] numbers; //Your Buttons
	public RectTransform center; //Center to compare the distance for each button

    public int repositionMargin = 0;

    public float[] distance;
    public float[] distReposition;
	private bool dragging = false;
    private int bttnDistance;
    private int minButtonNum;
    private int bttnLength;
    private float speed = 54f;

    void Start()
    {
		PrepareValues ();
    }

	public void PrepareValues ()
	{
        bttnLength = numbers.Length;
        distance = new float[bttnLength];
        distReposition = new float[bttnLength];
        // Spacing comes from the first two digits only, so at least two are needed and all must be
        // evenly spaced; with 10 digits 80 units apart, a wrap jump is 800 units.
        bttnDistance = (int)Mathf.Abs(numbers[1].GetComponent<RectTransform>().anchoredPosition.y - numbers[0].GetComponent<RectTransform>().anchoredPosition.y);
	}

	void Update () 
	{
		LerpCuentaKm();
	}

	void LerpCuentaKm () 
	{
        // A finger that is down or moving sets dragging, and lifting it clears the flag; with no
        // touches, the flag keeps whatever StartDrag or EndDrag last set.
        foreach (var touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
            {
                dragging = true;
            }

            if (touch.phase == TouchPhase.Ended)
            {
				dragging = false;
            }
        }
		
		for (int i = 0; i < numbers.Length; i++) {
			distReposition [i] = center.GetComponent<RectTransform> ().position.y - numbers [i].GetComponent<RectTransform> ().position.y;
			distance [i] = Mathf.Abs (distReposition [i]);
            // A positive value means the digit lies below the center, so it moves up by the full
            // strip height; the next check handles the mirror case.
            if ( distReposition[i] > repositionMargin)
            {
				numbers [i].GetComponent<RectTransform>().anchoredPosition = new Vector2(numbers [i].GetComponent<RectTransform>().anchoredPosition.x, numbers [i].GetComponent<RectTransform>().anchoredPosition.y + (bttnLength * bttnDistance));
            }
			if ( distReposition[i] < -repositionMargin)
			{
				numbers [i].GetComponent<RectTransform>().anchoredPosition = new Vector2(numbers [i].GetComponent<RectTransform>().anchoredPosition.x, numbers [i].GetComponent<RectTransform>().anchoredPosition.y - (bttnLength * bttnDistance));
			}
		}
		
        float minDistance = Mathf.Min (distance); // get the min distance

        // On a tie the last matching index wins, and the distances were measured before this
        // frame's wraps were applied.
        for (int a = 0; a < numbers.Length; a++)
		{
			if (minDistance == distance [a]) {
				minButtonNum = a;
			}
		}

        if (!dragging)
        {
            LerpToBttn (-numbers[minButtonNum].GetComponent<RectTransform>().anchoredPosition.y);
        }

	}

	void LerpToBttn (float position)
	{
        // MoveTowards moves at a fixed 54 units per second and stops exactly on the target.
        float newY = Mathf.MoveTowards(this.panel.anchoredPosition.y, position, Time.deltaTime * speed);
        Vector2 newPosition = new Vector2(this.panel.anchoredPosition.x, newY);
        
        this.panel.anchoredPosition = newPosition;
	}

    public void StartDrag()
    {
        dragging = true;
    }

    public void EndDrag()
    {
        dragging = false;
    }
}
