using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// First vehicle of the tutorial: type, colour, name and purchase date, stored for the Dashboard,
/// which creates it. A hand hint spins the day wheel until the wheel is pressed.
/// </summary>
public class TutorialController : MonoBehaviour {

	private const int DAYS_PER_SPIN = 4;
	private float fTime = 1.0f;

	private int iVehicleImage = 0;
	private int color = 0;
	private bool bLastClip = false;

	private InputField vehicleName;
	private Button continueButton;
	private InscriptionDateOdometer inscriptionDate;

	private Image imgHandTutorial;
	public AnimationClip[] animationHandClips;
	private Animation animHand;

	void Start () {
		vehicleName = GameObject.FindGameObjectWithTag(TPConstants.TAG_CANVAS).GetComponentInChildren<InputField>();
		continueButton = GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>();
		inscriptionDate = GameObject.FindGameObjectWithTag(TPConstants.TAG_FIRST_VEHICLE_INSCRIPTIONDATE).GetComponent<InscriptionDateOdometer>();
		inscriptionDate.FillCurrentDate();

		imgHandTutorial = GameObject.FindGameObjectWithTag(TPConstants.TAG_HAND_TUTORIAL).GetComponent<Image>();
		animHand = imgHandTutorial.GetComponent<Animation>();
		animationHandClips [0].legacy = true;
		animHand.AddClip (animationHandClips [0], "PurchaseDateTutorial");

		// The footer button stores the vehicle; the Dashboard creates it on its first start.
		continueButton.onClick.AddListener(() => {
			PlayerPrefs.SetInt("FirstVehicleImage", iVehicleImage);
			PlayerPrefs.SetString("FirstVehicleName", vehicleName.text);
			PlayerPrefs.SetInt("FirstVehicleColor", color);
			PlayerPrefs.SetString("FirstVehicleInscriptionDate", inscriptionDate.SaveDate().ToString());
			SceneManager.LoadScene(Scenes.dashboard);
		});

		StartCoroutine(SpinDays(fTime));
	}

	void Update () {
		// As in AltaAutoController: the name is upper case, the caret stays at the end, and
		// continuing needs a vehicle and a name.
		vehicleName.text = vehicleName.text.ToUpper();
		vehicleName.caretPosition = 50;
		continueButton.interactable = iVehicleImage > 0 && !vehicleName.text.Equals(string.Empty);
	}

	/// <summary>
	/// Moves the day wheel a few days on while the hand plays, then waits and does it again, until
	/// EndAnimation.
	/// </summary>
	private IEnumerator SpinDays(float time) {
		yield return new WaitForSeconds (time);
		if (!bLastClip) {
			imgHandTutorial.enabled = true;
			inscriptionDate.SetDayScrollRect(false);
			inscriptionDate.SetNDays(DAYS_PER_SPIN);
			animHand.Play ("PurchaseDateTutorial");
		}
		yield return new WaitWhile (()=>animHand.isPlaying);
		if (!bLastClip) {
			inscriptionDate.SetDayScrollRect(true);
			imgHandTutorial.enabled = false;
			StartCoroutine (SpinDays (fTime));
		}
	}

	public void EndAnimation(){
		bLastClip = true;
		imgHandTutorial.enabled = false;
		inscriptionDate.SetDayScrollRect(true);
	}

	public void SetVehicleImage(int IDVehicleImage){
		iVehicleImage = IDVehicleImage;
	}

	public void SetColor(int iColor){
		color = iColor;
	}
}
