/*
 * Holds a JSON object of experiment definitions and decides which of them apply to the current
 * user. An entry applies when its "enabled" flag is true, its "platform" list matches the running
 * Unity platform, and its "cohorts" list contains the user's cohort, compared ignoring case. A
 * sticky user instead matches only by the stored experiment name or ID. SetJSON must run before
 * GetExperimentsOfType, getExperimentName, getExperiment or calculateExperimentID, because they
 * read m_json directly; inExperiment alone returns false when m_json is null.
 */
using System;
using System.Security;
using System.Collections.Generic;
using UnityEngine;

public class ExperimentMgr : ILogicMgr
{
    public static string REMOVE_PARENTAL_CONTROL_KIDSMODE = "EID264";

    /// <summary>
    /// Root experiment object: each field key is an experiment name, and each value is a JSON
    /// object with fields such as enabled, platform, cohorts, type and eid.
    /// </summary>
    private JSON m_json;

    public static ExperimentMgr GetInstance()
    {
        return AppMgr.GetInstance().GetExperimentMgr();
    }

    public enum ExperimentType
    {
        OnBoarding
    };


    public void SetJSON(JSON json)
    {
        m_json = json;
    }


    /// <summary>
    /// In the editor this returns true without reading anything beyond the platform array; on a
    /// device it defers to IsPlatform.
    /// </summary>
    public bool IsExperimentPlatform(JSON json)
    {

        string[] platforms = json.ToArray<string>("platform");
        if (Application.isEditor)
        {
            return true;
        }
        else
        {
            return IsPlatform(platforms);
        }
    }

    public bool IsPlatform(string[] platformArray)
    {
        if (Application.isEditor)
        {
            return true;
        }
        else
        {
            // A null or empty list means the experiment applies on every platform. A non-empty
            // list needs at least one entry naming the running platform: {"ios","web"} on Android
            // gives false, while {"google"} on Android gives true.
            if (platformArray != null && platformArray.Length > 0)
            {
                for (int i = 0; i < platformArray.Length; i++)
                {

                    // Matching uses only the exact spellings listed, so an entry such as "ANDROID"
                    // matches neither platform and is skipped.
                    switch (platformArray[i])
                    {
                        case "Android":
                        case "android":
                        case "Google":
                        case "google":
                            if (Application.platform == RuntimePlatform.Android)
                                return true;
                            break;
                        case "IOS":
                        case "iOS":
                        case "ios":
                        case "Apple":
                        case "apple":
                            if (Application.platform == RuntimePlatform.IPhonePlayer)
                                return true;
                            break;
                    }
                }
                //no se ha encontrado platforma correcta
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The type field is compared with the enum member's name, such as "OnBoarding". An entry
    /// without a type reads as empty and never matches.
    /// </summary>
    public List<JSON> GetExperimentsOfType(ExperimentType type)
    {
        List<JSON> experiments = new List<JSON>();
        foreach (var kp in m_json.fields)
        {
            // Every value in m_json must be a JSON object, since this cast throws on anything
            // else.
            JSON val = (JSON)kp.Value;
            string typeval = val.ToString("type", string.Empty);
            if (inExperiment(kp.Key) && typeval == type.ToString())
            {
                experiments.Add(val);
            }
        }
        return experiments;
    }

    public bool IsInExperiment()
    {
        // Any experiment ID other than the literal "baseline" counts as being in an experiment.
        return RalrezoManager.GetInstance().user.ExperimentID != "baseline";
    }

    public bool inExperiment(string experiment)
    {
        // Sticky users keep their assigned experiment: the key matches if it equals the stored
        // name or ID, and enabled, platform and cohorts are not consulted.
        if (RalrezoManager.GetInstance().user.Sticky)
        {
            return RalrezoManager.GetInstance().user.ExperimentName == experiment || RalrezoManager.GetInstance().user.ExperimentID == experiment;
        }

        if (m_json != null)
        {
            JSON experimentJSON = m_json.ToJSON(experiment);
            // A lookup with no serialized content is treated as an absent experiment.
            if (experimentJSON.serialized != string.Empty)
            {
                if (experimentJSON.ToBoolean("enabled", false))
                {
                    if (IsExperimentPlatform(experimentJSON))
                    {
                        string[] cohorts = experimentJSON.ToArray<string>("cohorts");
                        for (int i = 0; i < cohorts.Length; i++)
                        {
                            // Both sides are lowercased, so a configured "Beta" matches a user
                            // cohort of "beta".
                            bool hasCohort = cohorts[i].ToLower() == RalrezoManager.GetInstance().user.cohort.ToLower();
                            if (hasCohort)
                            {
                                return true;
                            }
                        }

                    }
                }
            }
        }

		return false;
    }

    public string getExperimentName(string id)
    {
        // Reverse lookup from an eid value to its experiment key. With no match it builds a name,
        // so id "12" gives "experiment12".
        Dictionary<string, object> es = m_json.fields;
        foreach (var e in es)
        {
            JSON jsonval = (JSON)e.Value;
            if (jsonval.ToString("eid", string.Empty) == id)
            {
                return e.Key;
            }
        }
        return "experiment" + id;
    }

    public JSON getExperiment(string experimentKey)
    {
        return m_json.ToJSON(experimentKey);
    }

    public JSON getRawJSON()
    {
        return m_json;
    }

    /// <summary>
    /// Returns the first enabled, platform-matching entry whose cohorts contain the user's cohort,
    /// in dictionary enumeration order, or null if none matches. Unlike inExperiment it ignores the
    /// sticky flag.
    /// </summary>
    public JSON calculateExperimentID()
    {
        Dictionary<string, object> es = m_json.fields;
        foreach (var e in es)
        {
            JSON jsonval = (JSON)e.Value;
            if (!jsonval.ToBoolean("enabled", false))
            {
                continue;
            }

            if (!IsPlatform(jsonval.ToArray<string>("platform")))
            {
                continue;
            }

            string[] cohorts = jsonval.ToArray<string>("cohorts");

            for (int i = 0; i < cohorts.Length; i++)
            {
                if (cohorts[i].ToLower() != RalrezoManager.GetInstance().user.cohort.ToLower())
                {
                    continue;
                }
                else
                {
                    return jsonval;
                }
            }
        }
        return null;
    }


    public JSON getUserExperiment()
    {
        // Uses the user's stored ExperimentName as the key into m_json.
        return getExperiment(RalrezoManager.GetInstance().user.ExperimentName);
    }
}
