/*
 * Drives a day, month and year picker that shows the chosen value and the value on each side of it
 * for each of the three fields, and writes the result into an input field as "day-Month-year".
 * EnableCalendar shows the holder and calls Init with the field's text, so a date picked earlier
 * opens again; Init parses it, builds the year and day lists and fills every label. The previous
 * and next buttons call OnClickOnPre or OnClickOnNext with a field type (0 day, 1 month, 2 year),
 * which work out the new index and its neighbours and pass them to SelectData. SelectData stores
 * the value, rebuilds the day list when the month or year changes, and pulls month and day back so
 * nothing passes today.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class CalendarScript : MonoBehaviour
{
    /// <summary>
    /// Day count for each month, kept in parallel with months: InitDays reads totalDaysMonth[i] for
    /// months[i].
    /// </summary>
    public List<int> totalDaysMonth = new List<int>();
    /// <summary>
    /// Month names; a name's position here is its month number minus one, and the name itself is
    /// what goes into the date string.
    /// </summary>
    public List<string> months = new List<string>();
    [SerializeField]
    private string currentMonth = "";
    public Text resultText;
    public Text dayText;
    public Text monthText;
    public Text yearText;
    public Text preDay;
    public Text nextDay;
    public Text preMonth;
    public Text nextMonth;
    public Text preYear;
    public Text nextYear;
    [SerializeField]
    private List<int> years;
    [SerializeField]
    private List<int> days;
    [SerializeField]
    private int currentDay;
    [SerializeField]
    private int currentYear;
    public InputField field;
    public GameObject caledarHolder;
    /// <summary>
    /// Set in Init; used to cut the day, month and year choices off at today.
    /// </summary>
    private DateTime today;

    void Start()
    {
    }

    /// <summary>
    /// Expects "day-Month-year" with the month written as an entry of months. An empty string
    /// starts at day 1 of the first month of 1990. currentMonth and currentYear must be set before
    /// InitDays runs, because it reads both.
    /// </summary>
    public void Init(string date)
    {
        if (date != "")
        {
            currentDay = int.Parse(date.Split('-')[0]);
            currentMonth = date.Split('-')[1];
            currentYear = int.Parse(date.Split('-')[2]);
        }
        else
        {
            currentDay = 01;
            currentMonth = months[0];
            currentYear = 1990;
        }
        today = DateTime.Now;
        InitYears(today.Year);
        InitDays();

        dayText.text = currentDay + ""; monthText.text = currentMonth != null ? currentMonth : ""; yearText.text = currentYear + "";

        // A neighbour label is blank at the first entry; for years index 0 is the newest year, so
        // preYear shows the year after the current one.
        preDay.text = (days.IndexOf(currentDay) == 0) ? "" : days[days.IndexOf(currentDay) - 1] + "";
        preMonth.text = (months.IndexOf(currentMonth) == 0) ? "" : months[months.IndexOf(currentMonth) - 1] != null ? months[months.IndexOf(currentMonth) - 1] : "";
        preYear.text = (years.IndexOf(currentYear) == 0) ? "" : years[years.IndexOf(currentYear) - 1] + "";


        int index = days.IndexOf(currentDay);
        // Next day is blank at the end of the list and at today's day in today's month, since
        // later days are not listed.
        if (index == days.Count - 1 || (IsSameYearAndMonth() && index == days.IndexOf(today.Day)))
        {
            nextDay.text = "";
        }
        else
        {
            nextDay.text = days[index + 1] + "";
        }


        index = months.IndexOf(currentMonth);
        // In today's year no month after today's month is offered: with today in March, index 2 is
        // the last month that gets no next label.
        if (index == months.Count - 1 || (today.Year == currentYear && index == today.Month - 1))
        {
            nextMonth.text = "";
        }
        else
        {
            nextMonth.text = months[index + 1] != null ? months[index + 1] : "";
        }


        index = years.IndexOf(currentYear);
        if (index == years.Count - 1)
        {
            nextYear.text = "";
        }
        else
        {
            nextYear.text = (index + 1) > years.Count - 1 ? "" : years[index + 1] + "";
        }
        UpdateResultText();
    }

    /// <summary>
    /// Lists 70 years counting down from the given year, e.g. 2024 gives 2024 at index 0 down to
    /// 1955 at index 69.
    /// </summary>
    private void InitYears(int currentYear)
    {
        years = new List<int>();
        for (int yearsBack = 0; yearsBack < 70; yearsBack++)
        {
            years.Add(currentYear - yearsBack);
        }
    }

    /// <summary>
    /// Length comes from totalDaysMonth for the current month. In today's month and year, the days
    /// up to today's day number are listed.
    /// </summary>
    private void InitDays()
    {
        days = new List<int>();
        int index = months.IndexOf(currentMonth);

        // February gets one extra day when the year is divisible by 4; with totalDaysMonth[1] at
        // 28 and the year 2024, the list runs from 1 to 29.
        int extra = IsLeapMonth(currentYear, months.IndexOf(currentMonth) + 1) ? 1 : 0;
        // Today's month stops at today's day, e.g. 1 to 15 on the 15th, whatever the month's
        // length.
        if (IsSameYearAndMonth())
        {
            for (int i = 1; i <= today.Day; i++)
            {
                days.Add(i);
            }
            return;
        }

        for (int i = 0; i < totalDaysMonth[index] + extra; i++)
        {
            days.Add(i + 1);
        }

    }

    /// <summary>
    /// Steps to the lower list index of the chosen field; for years that is the more recent year.
    /// Returns without change at index 0. pre and next are list indices of the new neighbours, and
    /// -1 leaves that label blank.
    /// </summary>
    public void OnClickOnPre(int type)
    {
        
        int index = 0;
        int next = -1;
        int pre = -1;
        switch (type)
        {
            case 0:
                index = days.IndexOf(currentDay);
                if (index == 0)
                    return;
                index = index - 1;
                pre = (index == 0) ? -1 : (index - 1);
                // After stepping back, the next day is hidden only if the new day is today's day
                // in today's month; otherwise it is the following index, if there is one.
                next = (IsSameYearAndMonth() && days[index] == today.Day) ? -1 : (((index + 1) > days.Count - 1) ? -1 : index + 1);
                break;
            case 1:
                index = months.IndexOf(currentMonth);
                if (index == 0) return;
                index = index - 1; pre = (index == 0) ? -1 : (index - 1);
                next = (currentYear == today.Year && index == today.Month - 1) ? -1 : (((index + 1) > months.Count - 1) ? -1 : index + 1);
                break;
            case 2:
                index = years.IndexOf(currentYear);
                if (index == 0) return;
                index = index - 1; pre = (index == 0) ? -1 : (index - 1);
                next = ((index + 1) > years.Count - 1) ? -1 : index + 1;
                break;
        }
        SelectData(type, index, pre, next);
    }

    /// <summary>
    /// Mirror of OnClickOnPre that steps to the higher index, so for years it moves to an older
    /// year; it stops at the same limits Init uses to blank the next labels.
    /// </summary>
    public void OnClickOnNext(int type)
    {
        
        int index = 0;
        int next = -1;
        int pre = -1;
        switch (type)
        {
            case 0:
                index = days.IndexOf(currentDay);
                if (index == days.Count - 1 || (IsSameYearAndMonth() && index == days.IndexOf(today.Day)))
                    return;
                index = index + 1;
                pre = (index == 0) ? -1 : (index - 1);
                next = (IsSameYearAndMonth() && days[index] == today.Day) ? -1 : (((index + 1) > days.Count - 1) ? -1 : index + 1);
                break;
            case 1:
                index = months.IndexOf(currentMonth);
                if (index == months.Count - 1 || (today.Year == currentYear && index == today.Month - 1))
                    return;
                index = index + 1;
                pre = (index == 0) ? -1 : (index - 1);
                next = (currentYear == today.Year && index == today.Month - 1) ? -1 : (((index + 1) > months.Count - 1) ? -1 : index + 1);
                break;
            case 2:
                index = years.IndexOf(currentYear);
                if (index == years.Count - 1)
                    return;
                index = index + 1;
                pre = (index == 0) ? -1 : (index - 1);
                next = ((index + 1) > years.Count - 1) ? -1 : index + 1;
                break;
        }
        SelectData(type, index, pre, next);
    }

    /// <summary>
    /// type picks the field and index the new value in its list; pre and next are neighbour
    /// indices, and -1 means blank. A month or year change rebuilds days before the day is checked.
    /// </summary>
    private void SelectData(int type, int index, int pre = -1, int next = -1)
    {
        switch (type)
        {
            case 0:
                currentDay = days[index]; dayText.text = days[index] + "";
                 preDay.text = (pre < 0) ? "" : days[pre] + "";
                 nextDay.text = (next < 0) ? "" : days[next] + "";
                break;
            case 1:
                currentMonth = months[index]; monthText.text = months[index] != null ? months[index] : "";
                preMonth.text = (pre < 0) ? "" : months[pre] != null ? months[pre] : "";
                nextMonth.text = (next < 0) ? "" : months[next] != null ? months[next] : "";
                InitDays();
                break;
            case 2:
                // With today at 15 March 2024 and 31 December 2023 chosen, stepping to 2024 pulls
                // the month back to index 2, InitDays lists 1 to 15, and the day drops to 15.
                currentYear = years[index]; yearText.text = years[index] + "";
                preYear.text = (pre < 0) ? "" : years[pre] + "";
                nextYear.text = (next < 0) ? "" : years[next] + "";
                InitDays();
                // In the current year a month after today's month drops to today's month.
                if (currentYear == today.Year && months.IndexOf(currentMonth) > today.Month - 1)
                    SelectData(1, today.Month - 1, today.Month - 2, -1);
                break;
        }
        // A day that the rebuilt list lacks (31 in a shorter month, or one after today) drops to its last day.
        if (type != 0 && !days.Contains(currentDay))
            SelectData(0, days.Count - 1, days.Count - 2, -1);
        UpdateResultText();
        

    }

    private void UpdateResultText()
    {
        Debug.Log(currentDay + "-" + currentMonth + "-" + currentYear);
        // A missing part clears the result label but leaves the input field's text as it was.
        if (currentDay == 0 || currentYear == 0 || currentMonth == "")
        {
            resultText.text = ""; return;
        }
        resultText.text = currentDay + "-" + currentMonth + "-" + currentYear;
        // The field keeps the same day-Month-year form that Init parses when the calendar opens
        // again.
        field.text = resultText.text;
         

    }

    /// <summary>
    /// True only for month 2 in a year divisible by 4; month is counted from 1.
    /// </summary>
    private bool IsLeapMonth(int year, int month)
    {
        if (month != 2)
            return false;

        return year % 4 == 0;
    }

    private bool IsSameYearAndMonth()
    {
        // Compares by month name, so months must hold distinct names in calendar order.
        return currentYear == today.Year && currentMonth == months[today.Month - 1];
    }

    /// <summary>
    /// Closing only hides the holder; the last chosen date stays in the field.
    /// </summary>
    public void EnableCalendar(bool isEnable)
    {
      
        caledarHolder.SetActive(isEnable);
        if (isEnable)
            Init(field.text);
    }
}
