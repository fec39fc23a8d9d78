/*
 * Counts the activities a user has played and limits them per period. The limit, the period in
 * days and the minimum play time come from the "basicMode" feature config, which can be overridden
 * per store platform. The count and the UTC-midnight timestamp of the last reset are kept in
 * PlayerPrefs so they survive restarts. CanPlayActivity resets the count once the limit is reached
 * and enough days have passed since the last reset.
 */
using UnityEngine;
using System;

public class BasicModeMgr : ILogicMgr
{
    private long               m_resetedAtTimeStamp;
    private int                m_activitiesPlayed;
    private int                m_activityLimit;
    /// <summary>
    /// These defaults are overwritten in Start by PopulateValues.
    /// </summary>
    private int                m_daysForReset = 1;
    private float              m_limitTimePlayed = 5.0f;

    public static BasicModeMgr GetInstance()
    {
        return AppMgr.GetInstance().GetBasicModeMgr();
    }

    public override void Start()
    {
        string resetTime = PlayerPrefs.GetString("BASIC_MODE_RESETED_AT");
        if (!string.IsNullOrEmpty(resetTime))
        {
            m_resetedAtTimeStamp = long.Parse(resetTime);
            m_activitiesPlayed = PlayerPrefs.GetInt("BASIC_MODE_ACTIVITIES_PLAYED");
        }
        else
        {
            // On first launch, the period starts at the current UTC midnight.
            m_resetedAtTimeStamp = GetZeroHourUTC();
            PlayerPrefs.SetInt("BASIC_MODE_ACTIVITIES_PLAYED", 0);
            PlayerPrefs.SetString("BASIC_MODE_RESETED_AT", GetZeroHourUTC().ToString());
            PlayerPrefs.Save();
        }

        GetJSONValues();
    }

    public void AddActivityPlayed(float timePlayed)
    {
        // Plays no longer than the configured minimum are not counted. The comparison is strict,
        // so a play exactly equal to the limit is not counted.
        if (timePlayed > m_limitTimePlayed)
        {
            m_activitiesPlayed++;
            PlayerPrefs.SetInt("BASIC_MODE_ACTIVITIES_PLAYED", m_activitiesPlayed);
            PlayerPrefs.Save();
        }
    }

    public bool CanPlayActivity()
    {
        CheckLimit();
        return m_activitiesPlayed < m_activityLimit;
    }

    private void GetJSONValues()
    {
        JSON featureBasicmode = ConfigJSONReader.getFeature("basicMode");
        JSON valueBasicMode = featureBasicmode.ToJSON("default");
        // Platforms without their own key, and platforms not listed here, keep the "default"
        // block.
        switch (Config.platform)
        {
            case Config.Platform.IOs:
                if (featureBasicmode.fields.ContainsKey("apple"))
                    valueBasicMode = featureBasicmode.ToJSON("apple");
                break;
            case Config.Platform.Amazon:
                if (featureBasicmode.fields.ContainsKey("amazon"))
                    valueBasicMode = featureBasicmode.ToJSON("amazon");
                break;
            case Config.Platform.Google:
                if (featureBasicmode.fields.ContainsKey("google"))
                    valueBasicMode = featureBasicmode.ToJSON("google");
                break;
            case Config.Platform.Galrotro:
                if (featureBasicmode.fields.ContainsKey("galrotro"))
                    valueBasicMode = featureBasicmode.ToJSON("galrotro");
                break;
        }
        PopulateValues(valueBasicMode);   
    }

    private void PopulateValues(JSON json)
    {
        // A missing key gives 0. An activity limit of 0 makes CanPlayActivity return false.
        m_activityLimit = json.ToInt("activities", 0);
        m_daysForReset = json.ToInt("days", 0);
        m_limitTimePlayed = json.ToFloat("limitTime", 0);
    }

    private void CheckLimit()
    {
        // The period is checked only once the limit is hit, so the reset stamp can be older than
        // one period.
        if (m_activitiesPlayed >= m_activityLimit)
        {
            long currentTime = ExtendedMethods.DateToTimeStamp(DateTime.UtcNow);
            long timePlayedSubstraction = currentTime - m_resetedAtTimeStamp;

            // Compares the elapsed seconds with days * 86400. For example, after a reset at
            // midnight with days = 1, the count clears from the next midnight on.
            if (timePlayedSubstraction >= (m_daysForReset * 60 * 60 * 24))
            {
                m_activitiesPlayed = 0;
                m_resetedAtTimeStamp = GetZeroHourUTC();
                PlayerPrefs.SetInt("BASIC_MODE_ACTIVITIES_PLAYED", m_activitiesPlayed);
                PlayerPrefs.SetString("BASIC_MODE_RESETED_AT", GetZeroHourUTC().ToString());
                PlayerPrefs.Save();
            }
        }
    }

    private long GetZeroHourUTC()
    {
        long currentTime = ExtendedMethods.DateToTimeStamp(DateTime.UtcNow);

        int hoursInSeconds = DateTime.UtcNow.Hour * 60 * 60;
        int minutesInSeconds = DateTime.UtcNow.Minute * 60;
        int seconds = DateTime.UtcNow.Second;

        // Subtracts the time of day. At 14:30:15 UTC, 52215 seconds are removed, which gives
        // today's 00:00:00 UTC.
        long zeroHoursTimeStamp = currentTime - hoursInSeconds - minutesInSeconds - seconds;
        return zeroHoursTimeStamp;
    }
}
