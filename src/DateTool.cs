/*
 * Keeps the in-game date: the label text holds the current day and advances one day at a time,
 * while a static table holds short labels for the scenario's five days.
 */
using Orwell.Applications;
using System;
using TMPro;
using UnityEngine;

public class DateTool : MonoBehaviour
{
    private static string[] _dayDates = new string[5];

    public TextMeshProUGUI _dateLabel;

    private int _dateIndex;
    public int DateIndex
    {
        get { return _dateIndex; }
    }

    private void Start()
    {
        // Fills the table with consecutive days, so index 2 holds the start date plus two days in
        // "MMM dd" form.
        DateTime startScenarioDate = new DateTime(2017, 4, 13);
        _dayDates[0] = startScenarioDate.AddDays(0).ToString("MMM dd");
        _dayDates[1] = startScenarioDate.AddDays(1).ToString("MMM dd");
        _dayDates[2] = startScenarioDate.AddDays(2).ToString("MMM dd");
        _dayDates[3] = startScenarioDate.AddDays(3).ToString("MMM dd");
        _dayDates[4] = startScenarioDate.AddDays(4).ToString("MMM dd");
    }

    public void IncreaseDayIndex()
    {
        // DateTime.Parse reads the label, so its text must stay parseable in the current culture;
        // the new date is written back in long form.
        DateTime dt = DateTime.Parse(_dateLabel.text);
        dt = dt.AddDays(1.0);
        _dateIndex++;
        _dateLabel.text = dt.ToString("MMMM dd, yyyy");
        ApplicationManager.IngameMenu.SetDate(dt);
    }

    public string GetDate(string format)
    {
        return DateTime.Parse(_dateLabel.text).ToString(format);
    }

    public string GetDateMMMdd()
    {
        return GetDate("MMM dd");
    }

    public string GetDateMMMdd(int dayIndex)
    {
        // Valid indices are 0 to 4; a negative one logs an error and falls back to the first day.
        if (dayIndex < 0)
        {
            Debug.LogError("GetDateMMMdd: dayIndex is lower than zero.");
            return _dayDates[0];
        }
        return _dayDates[dayIndex];
    }
}
