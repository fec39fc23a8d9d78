/*
 * Debug page with test helpers. It fills the first active email-type input with either a unique
 * GUID address or a fixed test address, and it toggles ParentalControl.TestMode. It also shows and
 * edits the cohort-test switch and name stored through User.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using InputField = Belsadex.Bravetor.Core.UI.InputField;

public class DebugTest : MonoBehaviour
{
    public GameObject generateRandomEmail;

    [Header("Cohort test")]
    public Text cohortTestEnableText;
    public InputField cohortTestName;

    public void Refresh()
    {
        cohortTestEnableText.text = $"Cohort test enabled = {User.IsCohortTestEnabled()}";
        cohortTestName.text = User.GetCohortTestName();
    }

    public void OnRandomEmailGeneration()
    {

        var inputs = FindObjectsOfType<InputField>();
        //email
        InputField email = Array.Find(inputs, obj => obj.contentType == InputField.ContentType.EmailAddress);
        string guid = Guid.NewGuid().ToString();
        if (email != null)
        {
            email.text = guid + "@testers.example";
            // Invoking onEndEdit runs the field's listeners as if the user had finished typing.
            email.onEndEdit.Invoke(email.text);
        }
    }

    public void OnFillTestEmail()
    {
        var inputs = FindObjectsOfType<InputField>();
        InputField email = Array.Find(inputs, obj => obj.contentType == InputField.ContentType.EmailAddress);
        if (email != null)
        {
            email.text = "qa.tester@mail.example";
            email.onEndEdit.Invoke(email.text);
        }
    }

    public void ToggleTestMode()
    {
        ParentalControl.TestMode = !ParentalControl.TestMode;
    }

    public void OnCohortTestEnable()
    {
        User.EnableCohortTest(!User.IsCohortTestEnabled());
        // Refresh reads the state back, so the label shows the toggled value.
        Refresh();
    }

    public void OnCohortTestNameChange()
    {
        User.SetCohortTestName(cohortTestName.text);
    }
}
