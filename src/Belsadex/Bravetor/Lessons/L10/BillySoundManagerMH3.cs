/*
 * Plays Billy's sound effects at fixed animation frames: at frames 18, 352, 658 and 998, a clip is
 * played through UtilSound with the "Billy" id, and other frames do nothing.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L10
{
    public class BillySoundManagerMH3 : MonoBehaviour
    {

        #region UpdateToFrame

        void updateToFrameAnimator(int numberOfFrame)
        {
            switch (numberOfFrame)
            {
                case 18:
                    UtilSound.PlaySoundID("Animations/Billy/Fly", "Billy", ".aif");
                    break;
                case 352:
                    UtilSound.PlaySoundID("Animations/Billy/Whistle", "Billy", ".aif");
                    break;
                case 658:
                    UtilSound.PlaySoundID("Animations/Billy/No", "Billy", ".aif");
                    break;
                // This is the only clip here loaded with the .wav extension; the others use .aif.
                case 998:
                    UtilSound.PlaySoundID("Animations/Billy/Happy", "Billy", ".wav");
                    break;
            }
        }

        #endregion
    }
}
