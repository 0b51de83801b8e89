/*
 * Fills three dropdowns for picking a date and keeps the day list matched to the chosen month and
 * year. Start builds the fixed day, month and year lists and calls LoadData, and GetDate and
 * GetDateInString turn the selected 0-based indices back into a date.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DateManager : MonoBehaviour
{

    public Dropdown dateField;
    public Dropdown monthField;
    public Dropdown yearField;

    private List<string> dateOptions = new List<string>();
    private List<string> yearOptions = new List<string>();

    void Start()
    {
        List<string> monthOptions = new List<string>();
        // Days start at 28, the length every month has; LoadData appends the rest.
        for (int j = 1; j <= 28; j++)
        {
            dateOptions.Add("" + j);
            if (j <= 12)
                monthOptions.Add("" + j);
        }

        // Years run from the current year minus 12 down to minus 91, newest first, 80 entries, so
        // index 0 is the most recent year offered.
        int stopYear = System.DateTime.Now.Year - 92;
        for (int i = System.DateTime.Now.Year - 12; i > stopYear; i--)
        {
            yearOptions.Add("" + i);
        }

        yearField.ClearOptions();
        monthField.ClearOptions();

        yearField.AddOptions(yearOptions);
        monthField.AddOptions(monthOptions);

        yearField.value=0;
        monthField.value=0;

        LoadData();
    }

    private void LoadData()
    {
        int dayCount = GetTotalDateCount(monthField.value, int.Parse(yearOptions[yearField.value]));
        List<string> optionsDates = new List<string>(dateOptions);
        // Appends days after 28 up to the month's length, for example 29 to 31 for month index 0.
        for (int count = dateOptions.Count + 1; count <= dayCount; count++)
        {
            optionsDates.Add("" + count);
        }
        dateField.ClearOptions();
        dateField.AddOptions(optionsDates);
    }

    private int GetTotalDateCount(int monthNo, int year)
    {
        switch (monthNo)
        {
            case 0: return 31;
            case 1:
                // Any year divisible by 4 gets 29 days here.
                if (year % 4 == 0)
                    return 29;
                return 28;
            case 2: return 31;
            case 3: return 30;
            case 4: return 31;
            case 5: return 30;
            case 6: return 31;
            case 7: return 31;
            case 8: return 30;
            case 9: return 31;
            case 10: return 30;
            case 11: return 31;
        }
        Debug.LogError("Index not found in GetTotalDateCount method..");
        return 0;
    }

    public void OnValueChange()
    {
        LoadData();
    }

    public System.DateTime GetDate()
    {
        // Dropdown indices are 0-based, so 1 is added to month and day; the year is parsed from
        // the option text.
        return new System.DateTime(int.Parse(yearOptions[yearField.value]), monthField.value + 1, dateField.value + 1);
    }

    public string GetDateInString()
    {
        return ((dateField.value+1)+ "/" + (monthField.value+1) + "/" + yearOptions[yearField.value]);
    }

}
