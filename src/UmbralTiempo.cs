/*
 * Shows and reads a three-digit time threshold on child digit wheels. It also converts elapsed
 * milliseconds into the same three-digit form, whose last digit is 0 for a day count and 2 for a
 * month count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UmbralTiempo : MonoBehaviour
{
    private NumeroTacometro[] numerosTaco;

    void Start()
    {
        numerosTaco = GetComponentsInChildren<NumeroTacometro>();
    }

    public int FillTiempo(int tiempo)
    {
        Globals.Log(name, "FillTiempo(" + tiempo + ")");
        // The input is capped at 992 and zero-padded to three digits, but the uncapped value is
        // returned.
        String tiempoString = Mathf.Min(tiempo, 992).ToString();
        int iOffset = 3 - tiempoString.Length;

        for (int i = 0; i < iOffset; i++)
        {
            numerosTaco[i].SetValorP(0);
        }

        for (int i = 0; i < tiempoString.Length; i++)
        {
            int digitoNum = int.Parse(tiempoString.Substring(i, 1));
            numerosTaco[i + iOffset].SetValorP(digitoNum);
        }
        
        return tiempo;
    }

    public int SaveTiempo()
    {      
        Globals.Log(name, "SaveTiempo()");
        int value = 0;
        // Weights run 100, 10, 1, so exactly three wheels are assumed.
        int current = 100;
        foreach (NumeroTacometro numTaco in numerosTaco)
        {
            Globals.Log("SaveTime", "Cant elem: " + numTaco.numeros.Length);
            value = numTaco.CalcularValor(numTaco.numeros.Length) * current + value;
            current = current / 10;
        }

        Globals.Log(name, "SaveTiempo(" + value + ")");
        return value;
    }

    public int GetMillisecondsInDaysOrMonths(long milliseconds)
    {
        Globals.Log("GetMillisecondsInDaysOrMonths", "Milliseconds: " + milliseconds);
        long dias = milliseconds / TPConstants.DAY_TO_MS;

        // Up to 99 days gives days × 10, so 45 days gives 450. Longer spans switch to whole 30-day
        // months × 10 + 2, so 200 days gives 6 months and 62. Integer division drops partial days
        // and months.
        if (dias > 99)
        {
            dias = dias / 30;
            dias = dias * 10 + 2;
        }
        else
        {
            dias = dias * 10;
        }

        return (int)dias;
    }

    public int GetMillisecondsInDaysOrMonthsFromNow(long milliseconds)
    {
        Globals.Log("GetMillisecondsInDaysOrMonthsFromNow", "Milliseconds: " + milliseconds);
        long now = Globals.TPDateTimeToMillisecondsNow();
        return GetMillisecondsInDaysOrMonths(now - milliseconds);
    }
}
