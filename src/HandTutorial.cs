/*
 * Plays a tutorial hand animation and shows its image while the odometer reports loading, but only
 * when the saved "firstTime" preference is 1; it then stores 2 and hides the image once playback
 * ends or loading stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandTutorial : MonoBehaviour {
    //objetos de otros scripts
    private CuentaKm Odometer;
    //variables
    public AnimationClip[] animationClips;
    private Animation anim;
    private bool firstTime = true;
	// Use this for initialization
	void Start () {
        Odometer = GameObject.FindGameObjectWithTag("CuentaKm").GetComponent<CuentaKm>();
        anim = GetComponent<Animation>();
        // The Animation component only plays legacy clips, so the flag is set before the clip is
        // added.
        animationClips[0].legacy = true;
        anim.AddClip(animationClips[0], "CuentaKmTutorial");
    }
	
	// Update is called once per frame
	void Update () {
        if(Odometer.GetCargando())
        {
            if (firstTime == true && PlayerPrefs.GetInt("firstTime") == 1)
            {
                GetComponent<Animation>().enabled = true;
                anim.Play("CuentaKmTutorial");
                // One Play plus two queued copies runs the clip three times.
                for (int i = 1; i <= 2; i++)
                {
                    anim.PlayQueued("CuentaKmTutorial");
                }
                GetComponent<Image>().enabled = true;
                firstTime = false;
                // Storing 2 stops later sessions from passing the check above, which needs 1.
                PlayerPrefs.SetInt("firstTime", 2);
            }
            
        }
        else
        {
            GetComponent<Animation>().enabled = false;
            GetComponent<Image>().enabled = false;
        }
        // This catches the end of the third run.
        if(firstTime == false && anim.isPlaying == false)
        {
            GetComponent<Image>().enabled = false;
        }
    }
}
