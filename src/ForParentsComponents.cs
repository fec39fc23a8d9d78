/*
 * Holds Inspector-assigned references to the For Parents canvas, its menu buttons and the version
 * label. ForParentsController shows or hides the buttons based on subscription, referral and
 * config state, and writes the version text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForParentsComponents : MonoBehaviour
{
    [Header("Objects")]
    public Canvas canvasMain;
    public GameObject profile;
    public GameObject progress;
    public GameObject offline;
    public GameObject learningGears;
    public GameObject ourMethod;
    public GameObject help;
    public GameObject rateUs;
    public GameObject premium;
    public GameObject invite;
    /// <summary>
    /// Shown only for subscribed users billed through Galrotro.
    /// </summary>
    public GameObject galrotroManagement;
    public GameObject printables;
    public GameObject manageSubscription;
    public Text versionLabel;
}
