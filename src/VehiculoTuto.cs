/*
 * Handles one selectable vehicle in the tutorial. A click re-enables every "SelecVehiculo" button
 * and disables this one to mark it as chosen. It then enables the footer button, copies its icon
 * onto "BotonAutos" and passes its GameObject name, parsed as an integer, to
 * TutorialController.SetVehicleImage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class VehiculoTuto : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            CleanInteractables();

            GetComponent<Button>().interactable = false;
			GameObject.FindGameObjectWithTag("Footer").GetComponentInChildren<Button>().interactable=true;

            GameObject.FindGameObjectWithTag("BotonAutos").GetComponent<Image>().sprite = GetComponentsInChildren<Image>()[1].sprite;

            // The object's name must be digits, because any other name makes int.Parse throw.
            GameObject.FindGameObjectWithTag("Controller").GetComponent<TutorialController>().SetVehicleImage(int.Parse(name));
        });
    }

    void CleanInteractables()
    {
        GameObject[] vehs = GameObject.FindGameObjectsWithTag("SelecVehiculo");
        foreach (GameObject go in vehs)
        {
            go.GetComponent<Button>().interactable = true;
        }
    }
}

public enum ColorAuto {
    CELESTE,
    AZUL,
    VERDE,
    NARANJA,
    VIOLETA,
    ROJO, 
    TRANSPARENTE
}

public enum TypeAuto
{
    AUTO,
    BICI,
    CAMION,
    BARCO,
    AVION,
    MOTO,
    MAS,
    NONE
}
