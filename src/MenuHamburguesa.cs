/*
 * Slides the menu tagged MenuHamburguesa open by lowering its bottom edge 150 units, and back, and
 * drives its first two buttons. Button 1 reads "Conectar" or "Desconectar" depending on whether
 * the server token is empty. Pressing it either loads the connect scene or logs out by clearing
 * the token, setting Key_Sync to LOG_NO, relabelling itself and unsyncing all vehicles. Button 0
 * opens the dashboard tutorial, and the overlay PanelInv2 closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuHamburguesa : MonoBehaviour {

    private GameObject menuHamburguesa;
    private float bottom;
    float menuHeight = 150f;
    private bool animating = false;
    bool lerpingMenu = false;
    float speed = 15f;

    WelneZaServer TPserver;

    void Start()
    {
        TPserver = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>();

        menuHamburguesa = GameObject.FindGameObjectWithTag("MenuHamburguesa");
        // The starting offsetMin.y is the closed position; StartAnimation subtracts menuHeight
        // from it and FinishAnimation adds it back.
        bottom = menuHamburguesa.GetComponent<RectTransform>().offsetMin.y;

        // An empty token means no session, so the button offers to connect.
        if (TPserver.GetToken().Equals(string.Empty))
        {
            GameObject.FindGameObjectWithTag("MenuHamburguesa").GetComponentsInChildren<Button>()[1].GetComponent<Text>().text = "Conectar";
        }
        else
        {
            GameObject.FindGameObjectWithTag("MenuHamburguesa").GetComponentsInChildren<Button>()[1].GetComponent<Text>().text = "Desconectar";
        }

        GameObject.FindGameObjectWithTag("PanelInv2").GetComponent<Button>().onClick.AddListener(() => {
            FinishAnimation();
        });

        // In other scenes button 0 gets no listener here.
        if (SceneManager.GetActiveScene().buildIndex == (int)Globals.SCENE_FOR_MARKET.Dashboard)
        {
            GameObject.FindGameObjectWithTag("MenuHamburguesa").GetComponentsInChildren<Button>()[0].onClick.AddListener(() => {
                GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().ShowTutorial(true);
                FinishAnimation();
            });
        }

        GameObject.FindGameObjectWithTag("MenuHamburguesa").GetComponentsInChildren<Button>()[1].onClick.AddListener(() =>
        {
            // The token is checked again on each press, so the action follows the current state
            // rather than the label.
            if (TPserver.GetToken().Equals(string.Empty))
            {
                SceneManager.LoadScene(Scenes.connect);
            }
            else
            {
                // Logging out also sets the sync setting that HiceMantenimiento checks before
                // syncing vehicles.
                TPserver.SetToken(string.Empty);
                PlayerPrefs.SetInt("Key_Sync", TPConstants.LOG_NO);
                GameObject.FindGameObjectWithTag("MenuHamburguesa").GetComponentsInChildren<Button>()[1].GetComponent<Text>().text = "Conectar";

                DataService d = new DataService("welneza.sqlite");
                d.UnSyncAllVehicles();
            }
		});

        // This toggle button stays interactable while the menu is open, so a second tap closes it.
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
        // Each frame closes speed × deltaTime of the remaining gap, stopping once within 0.01.
        if (Mathf.Abs(bottom - menuHamburguesa.GetComponent<RectTransform>().offsetMin.y) > 0.01f)
        {
            menuHamburguesa.GetComponent<RectTransform>().offsetMin = Vector2.Lerp(
                menuHamburguesa.GetComponent<RectTransform>().offsetMin,
                new Vector2(menuHamburguesa.GetComponent<RectTransform>().offsetMin.x,
                bottom),
                speed * Time.deltaTime);
        }
        else lerpingMenu = false;
    }

    private void StartAnimation()
    {
        lerpingMenu = true;
        
       bottom -= menuHeight;

        animating = true;

        GameObject.FindGameObjectWithTag("PanelInv2").GetComponent<Image>().enabled = true;
        GameObject.FindGameObjectWithTag("PanelInv2").GetComponent<Button>().interactable = true;
    }

    private void FinishAnimation()
    {
        lerpingMenu = true;

        bottom += menuHeight;

        animating = false;
        
        GameObject.FindGameObjectWithTag("PanelInv2").GetComponent<Image>().enabled = false;
        GameObject.FindGameObjectWithTag("PanelInv2").GetComponent<Button>().interactable = false;

    }
}
