/*
 * Each Auto is one vehicle tile in a horizontal selector. SetAuto stores the tile's IDs and
 * inscription date, names the GameObject, loads its sprite and tints its color bar. When the tile
 * is marked selected, it also registers itself with the Dashboard and locks its own button. Start
 * places the tile under the SelecVehiculo object by its index. A click goes to ButtonAuto only
 * when the AgregarAuto component on the same object is disabled. ButtonAuto unlocks the other
 * visible tiles, locks this one, pushes its sprite and color to OpcionesAutos, and asks the
 * Dashboard to lerp to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Auto : MonoBehaviour {
	private const float posY = -65.0f;
	/// <summary>
	/// These are indexes into GetComponentsInChildren&lt;Image&gt;(), which lists this object's own
	/// Image first: 1 is the vehicle picture and 2 is the color bar.
	/// </summary>
	private const int imageAuto = 1;
	private const int imageBarra = 2;
	private const float startPos = -274.0f;
	private const float distElement= 136.0f;

	private string nombre;
	private ColorAuto colorAuto;
	private Color color;
	private Text nombreAuto;
	private int indexAuto;
	private bool isKms=true;
	private int IDVehicle;
	private int IDVehicleImage;
	private long inscriptionDate;

	void Start () {
        transform.SetParent(GameObject.FindGameObjectWithTag("SelecVehiculo").transform);
        // Moving the tile to the first sibling draws it behind sibling tiles added earlier.
        transform.SetAsFirstSibling();
        transform.localScale = new Vector3(1,1,1);
		// Tiles sit 136 units apart starting at -274, so index 0 lands at x=-274 and index 2 at
		// x=-2, all at y=-65.
		transform.localPosition=new Vector2(indexAuto * distElement + startPos, posY);
        GetComponent<Button>().onClick.AddListener(() => {
			if(!GetComponent<AgregarAuto>().enabled){
				ButtonAuto();
			}
        });
	}
		
	public void SetAuto(int IDVehicle, string sVehicleImageFile, ColorAuto newColorAuto, string sVehicleName, int newIndex, bool selected, int IDVehicleImage, long inscriptionDate){
		this.indexAuto = newIndex;
		this.IDVehicle = IDVehicle;
		this.IDVehicleImage = IDVehicleImage;
		this.inscriptionDate = inscriptionDate;
		SetVehicleName(sVehicleName);
		SetVehicleImage(sVehicleImageFile);
		SetVehicleColor(newColorAuto);

		if (selected) {
			GameObject.FindGameObjectWithTag ("Dashboard").GetComponent<Dashboard> ().SetAutoPressed (this);
			GameObject.FindGameObjectWithTag ("Dashboard").GetComponent<Dashboard>().SwapChangeUI(this);
			// Keeps the selected tile's GameObject alive across scene loads.
			DontDestroyOnLoad (this);
			// nombre is filled only here and in ButtonAuto, so GetNombre returns null for a tile
			// that was never selected or clicked.
			this.nombre = this.name;
			// selected is always true inside this branch, so the button ends up non-interactable,
			// the same state a click leaves it in.
			GetComponent<Button> ().interactable = !selected;
			SetColorToBar ();
		}
	}

	public void SetVehicleName(string sVehicleName){
        this.name = sVehicleName;
	}

	public void SetVehicleImage(string sVehicleImage){
		// Sprites are loaded by file name from Resources under png/Vehiculo.
		GetComponentsInChildren<Image> () [imageAuto].sprite = Resources.Load<Sprite> ("png/Vehiculo/"+sVehicleImage);
		// Boats and planes are not counted in kilometres; every other image sets isKms true.
		if (sVehicleImage.Equals ("veh_barco") || sVehicleImage.Equals ("veh_avion")) {
			isKms = false;
		} else {
			isKms = true;
		}
	}

	public bool IsKms(){
		return isKms;
	}

	public void SetVehicleColor(ColorAuto newColor){
		colorAuto = newColor;
		switch (newColor) {
		case ColorAuto.AZUL:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(7, 118, 239, 255);
			break;
		case ColorAuto.CELESTE:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(77, 181, 200, 255);
			break;
		case ColorAuto.NARANJA:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(255, 122, 0, 255);
			break;
		case ColorAuto.ROJO:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(188, 0, 16, 255);
			break;
		case ColorAuto.VERDE:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(36, 147, 52, 255);
			break;
        case ColorAuto.VIOLETA:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(160, 56, 160, 255);
			break;
		case ColorAuto.TRANSPARENTE:
                GetComponentsInChildren<Image>()[imageBarra].color = new Color32(0,0,0,0);
			break;

		}
		// The bar color actually applied is cached. A ColorAuto value with no case leaves the
		// bar's previous color, and that is what gets cached.
		color = GetComponentsInChildren<Image> () [imageBarra].color;
	}

	public bool IsInvisible(){
		return colorAuto == ColorAuto.TRANSPARENTE;
	}
	public void InteractableAutos(){
		// Searches every Auto under the Canvas-tagged object. Transparent tiles keep whatever
		// interactable state they had.
		foreach(Auto auto in GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Auto>()){
			if(!auto.IsInvisible()){
				auto.GetComponent<Button>().interactable = true;
			}
		}
	}

	public void SetColorToBar(){
		GameObject.FindGameObjectWithTag ("BotonAutos").GetComponent<OpcionesAutos> ().CambioAuto (GetComponentsInChildren<Image> () [imageAuto].sprite, GetComponentsInChildren<Image> () [imageBarra].color);
	}

	public ColorAuto GetColorAuto(){
		return this.colorAuto;
	}

	public Color GetColor(){
		return color;
	}

	public string GetNombre(){
		return nombre;
	}

	public int GetVehicleID(){
		return IDVehicle;
	}

	public int GetVehicleIndex(){
		return indexAuto;
	}

	public void SetID(int ID){
		this.IDVehicle=ID;
	}
		
	public int GetVehicleImageID(){
		return IDVehicleImage;
	}

	public void SetInscriptionDate(long inscriptionDate){
		this.inscriptionDate = inscriptionDate;
	}

	public long GetInscriptionDate(){
		return inscriptionDate;
	}

	public void SetVehicleImageID(int ID){
		this.IDVehicleImage=ID;
	}

	//method to do when you click
	public void ButtonAuto(){
		// Order matters: every visible tile is unlocked first, then this one is locked, so only
		// the clicked tile stays non-interactable.
		InteractableAutos ();
		GetComponent<Button> ().interactable = false;
		SetColorToBar ();
        nombre = this.name;

        GameObject.FindGameObjectWithTag("NombreAutoActual").GetComponent<Text>().text = this.name;
        GameObject.FindGameObjectWithTag ("Dashboard").GetComponent<Dashboard> ().SetAutoPressed (this);
		GameObject.FindGameObjectWithTag ("Dashboard").GetComponent<Dashboard> ().SetLerpToVehicle (true);
	}
}
