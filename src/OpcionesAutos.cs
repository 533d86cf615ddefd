/*
 * Slides the vehicle selector tagged SelecVehiculo open by lowering its bottom edge 237 units,
 * closes it again, and repaints the vehicle icon and colour bars. The toggle button is disabled
 * while the selector is open, so the overlay tagged PanelInv closes it. Update eases offsetMin.y
 * toward bottom until it is within 0.01.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpcionesAutos : MonoBehaviour {

    /// <summary>
    /// These are indexes into GetComponentsInChildren&lt;Image&gt;() order, which follows the
    /// hierarchy.
    /// </summary>
    private const int imageAuto = 1;
    private const int imageBarra = 2;

    private GameObject menuAutos;
    
    private float bottom;
    float menuHeight = 237f;
    private bool animating = false;
    bool lerpingMenu = false;
    float speed = 15f;
    
    void Start () {

        menuAutos = GameObject.FindGameObjectWithTag("SelecVehiculo");
        bottom = menuAutos.GetComponent<RectTransform>().offsetMin.y;

        GameObject.FindGameObjectWithTag("PanelInv").GetComponent<Button>().onClick.AddListener(() => {
            FinishAnimation();
        });


        GetComponent<Button>().onClick.AddListener(() => {
            if (!animating) {
                StartAnimation();
            }
            else if (animating)
            {
                FinishAnimation();
            }
        });

    }

    void Update()
    {
        if (lerpingMenu)
        {
            MenuAppear();
        }

    }

    private void MenuAppear()
    {
        if (Mathf.Abs(bottom - menuAutos.GetComponent<RectTransform>().offsetMin.y) > 0.01f)
        {
            menuAutos.GetComponent<RectTransform>().offsetMin = Vector2.Lerp(
                menuAutos.GetComponent<RectTransform>().offsetMin,
                new Vector2(menuAutos.GetComponent<RectTransform>().offsetMin.x,
                bottom),
                speed * Time.deltaTime);
        }
        else lerpingMenu = false;
    }

    private void StartAnimation()
    {
        lerpingMenu = true;
        GetComponent<Button>().interactable = false;

        // Lowering bottom by menuHeight opens the selector and FinishAnimation adds it back, so
        // the two calls must pair.
        bottom -= menuHeight;

        animating = true;

		GameObject.FindGameObjectWithTag("PanelInv").GetComponent<Image>().enabled = true;
		GameObject.FindGameObjectWithTag("PanelInv").GetComponent<Button>().interactable = true;
	}

    private void FinishAnimation()
    {
        lerpingMenu = true;

		GetComponent<Button>().interactable = true;

		bottom += menuHeight;

		animating = false;
        
		GameObject.FindGameObjectWithTag("PanelInv").GetComponent<Image>().enabled = false;
		GameObject.FindGameObjectWithTag("PanelInv").GetComponent<Button>().interactable = false;
	}

	/// <summary>
	/// The sprite goes to child image 1, and the colour goes to child image 2 and to the object
	/// tagged BarraColor.
	/// </summary>
	public void CambioAuto(Sprite newTipoAuto, Color32 newColorAuto)
    {
        GetComponentsInChildren<Image>()[imageAuto].sprite = newTipoAuto;
        GetComponentsInChildren<Image>()[imageBarra].color = newColorAuto;
        GameObject.FindGameObjectWithTag("BarraColor").GetComponent<Image>().color = newColorAuto;
    }
}
