/*
 * Shows and reads a kilometre threshold on six child digit wheels, with the most significant digit
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UmbralKm : MonoBehaviour
{
    private NumeroTacometro[] numerosTaco;
    private int iNumberOfDigits = 6;

	void Start() 
	{	
        numerosTaco = GetComponentsInChildren<NumeroTacometro>();

	}

    public int FillKM (int km)
    {
        // The value is clamped to 0..999999 and left-padded with zeros, so 4213 gives an offset of
        // 2 and wheels 0,0,4,2,1,3; the clamped value is returned.
        km = Mathf.Max(0, Mathf.Min(km, 999999));

        Globals.Log(name, "FillKM(" + km + ")");
        String kmString = km.ToString();
        int iOffset = iNumberOfDigits - kmString.Length;

        for (int i = 0; i < iOffset; i++)
        {
            numerosTaco[i].SetValorP(0);
        }

        for (int i = 0; i < kmString.Length; i++)
        {
            int digitoNum = int.Parse(kmString.Substring(i, 1));
            numerosTaco[i + iOffset].SetValorP(digitoNum);
        }

        return km;
    }

    public int SaveKM()
    {
        int value = 0;
        // Rebuilds the number using weights from 100000 down to 1, which assumes exactly six
        // wheels in order.
        int current = 100000;
        foreach (NumeroTacometro numTaco in numerosTaco)
        {
            value = numTaco.CalcularValor() * current + value;
            current = current / 10;
        }

        Globals.Log(name, "SaveKM(" + value + ")");
        return value;
    }
}
