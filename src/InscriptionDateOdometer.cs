/*
 * Drives a three-wheel day, month and year picker built on the NumeroTacometro children, which are
 * taken in child order as day, month and year. Awake fills the year wheel with one image per year
 * sprite used. FillTiempo and the Get methods convert between values and wheel slots in reverse:
 * value 1 is slot 0, and any other value v is slot UPPER_BOUND − (v − 1). SaveDate reads all three
 * wheels and turns them into milliseconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class InscriptionDateOdometer : MonoBehaviour {

    const int MAX_DAYS = 31;
    const int MAX_MONTHS = 12;
    const int NUMBER_YEAR = 2;
    const float DISTANCE_BETWEEN_ELEMENTS = 100f;
    public Sprite[] days;
    public Sprite[] months;
    public Sprite[] years;
    public GameObject year;

    NumeroTacometro[] numberContainers;
    ScrollRectSnap_CS[] scrollContainers;

    int yearsNumberIndex;
    int iNumberYearsSince1970;

    Image[] usedYears;

    private int iFirstYear = 1970;
    private int iLastYear = 2020;
    float posYearY = 485;

    void Awake()
    {
        numberContainers = GetComponentsInChildren<NumeroTacometro>();
        scrollContainers = GetComponentsInChildren<ScrollRectSnap_CS>();

        // Years used equal years.Length minus how far iLastYear lies ahead of the current year,
        // capped at years.Length. For example, 51 sprites with iLastYear two years ahead give 49.
        // This must be computed before iLastYear is replaced below.
        iNumberYearsSince1970 = Mathf.Min(years.Length - (iLastYear - GetCurrentYear()), years.Length);

        iLastYear = GetCurrentYear();
        
		usedYears = new Image[iNumberYearsSince1970];

        FillInscriptionDate(iNumberYearsSince1970);
    }

    private int GetCurrentYear()
    {
        return System.DateTime.Now.Year;
    }

    private int GetCurrentMonth()
    {
        return System.DateTime.Now.Month;
    }
    
    private int GetCurrentDay()
    {
        return System.DateTime.Now.Day;
    }

    private void FillInscriptionDate(int totalYears)
    {
        // The first sprite, named after iFirstYear, sits at posYearY. The loop adds the remaining
        // sprites from the last one used down to index 1, each 100 units lower.
        GameObject firstYear = GameObject.Instantiate(year);

        firstYear.name = iFirstYear.ToString();

        firstYear.GetComponent<Image>().sprite = years[0];

        firstYear.transform.SetParent(numberContainers[2].transform);

        firstYear.transform.localScale = Vector3.one;

        firstYear.transform.localPosition = new Vector2(0, posYearY);
        
        usedYears[0] = firstYear.GetComponent<Image>();

        yearsNumberIndex++;

        for (var i = iNumberYearsSince1970 - 1; i >= 1; i--)
        {
            GameObject elemYear = GameObject.Instantiate(year);

            // Names count down from iLastYear: slot 1 is named iLastYear, slot 2 the year before,
            // and so on.
            elemYear.name = (iLastYear - (yearsNumberIndex - 1)).ToString();
            
            elemYear.GetComponent<Image>().sprite = years[i];

            elemYear.transform.SetParent(numberContainers[2].transform);

            elemYear.transform.localScale = Vector3.one;

            elemYear.transform.localPosition = new Vector2(0, posYearY - (yearsNumberIndex) * DISTANCE_BETWEEN_ELEMENTS);

            usedYears[yearsNumberIndex] = elemYear.GetComponent<Image>();

            yearsNumberIndex++;
        }

        // The snap scroller receives the year images only after they exist, and is then prepared
        // and enabled.
        scrollContainers[2].numbers = usedYears;
        scrollContainers[2].PrepareValues();
        scrollContainers[2].enabled = true;
    }

    public void FillCurrentDate()
    {
        FillTiempo(GetCurrentDay(), GetCurrentMonth(), GetCurrentYear(), true);
    }

    public void FillDateFromMillisecond(long milliseconds)
    {
        System.DateTime date = Globals.MillisecondsToDateTime(milliseconds);
        FillTiempo(date.Day, date.Month, date.Year, true);
    }
    
    void FillTiempo(int day, int month, int year, bool instant = false)
    {
        FillDay(day, 1, instant);
        FillMonth(month, instant);
        // The year wheel takes an offset from iFirstYear, not a calendar year.
        FillYear(year - iFirstYear, instant);
    }

    void FillValue(NumeroTacometro numberOdometer, int value, int UPPER_BOUND, float fMultiplierSpeed = 1, bool instant = false)
    {
        numberOdometer.SetMultiplierSpeed(fMultiplierSpeed);

        // Reverse mapping on the day wheel: day 1 goes to slot 0, day 2 to 31 − 1 = 30, and day 31
        // to 1. On the month wheel, month 12 goes to slot 1.
        numberOdometer.SetValorP(value != 1 ? UPPER_BOUND - (value - 1) : 0, instant);
    }

    void FillDay(int day, float fMultiplierSpeed = 1, bool instant = false)
    {
        FillValue(numberContainers[0], day, MAX_DAYS, fMultiplierSpeed, instant);
	}

    void FillMonth(int month, bool instant = false)
    {
        FillValue(numberContainers[1], month, MAX_MONTHS, 1, instant);
    }
    
    void FillYear(int year, bool instant = false)
    {
        // As GetYear reads it: offset 0 (1970) is value 1 on a wheel of iNumberYearsSince1970 slots.
        FillValue(numberContainers[2], year + 1, iNumberYearsSince1970, 1, instant);
    }

    int GetDay()
    {
        return GetValueFromNumber(numberContainers[0], MAX_DAYS);
    }

    public int GetMonth()
    {
        return GetValueFromNumber(numberContainers[1], MAX_MONTHS);
    }

    private int GetValueFromNumber(NumeroTacometro numberOdometer, int UPPER_BOUND)
    {
        // Passing the wheel's own slot count makes CalcularValor return the raw slot index, unless
        // the wheel has exactly 10 images.
        int value = numberOdometer.CalcularValor(numberOdometer.numeros.Length);

        // Inverse of FillValue: slot 0 gives UPPER_BOUND + 1, which the check below turns into 1,
        // and slot 30 on the day wheel gives 2.
        value = UPPER_BOUND - value + 1;

        return (value <= UPPER_BOUND) ? value : 1;
    }

    public int GetYear()
    {
        int year = GetValueFromNumber(numberContainers[2], iNumberYearsSince1970) - 1;

        return iFirstYear + year;
    }

    public long SaveDate()
    {

        Debug.Log("SaveDate: " + GetDay() + "/" + GetMonth() + "/" + GetYear());
        // Each Get call reads the wheels again, so the log line reads them a second time.
        return Globals.TPDateTimeToMilliseconds(
            GetDay(),
            GetMonth(),
            GetYear()
        );
    }

    public void SetNDays(int NDays)
    {
        // Adds NDays and wraps past 31 once; e.g. day 28 + 5 = 33 becomes 2. A multiplier of 0.15
        // slows the wheel to 9 units per frame.
        int iDay = GetDay() + NDays;
        iDay = (iDay <= MAX_DAYS) ? iDay : (iDay - MAX_DAYS);
        FillDay(iDay, 0.15f);
    }

    public void SetDayScrollRect(bool enabled)
    {
        scrollContainers[0].enabled = enabled;
    }

}
