/*
 * Plays the lesson's voice clips and returns their lengths so that MH1Controller can schedule what
 * follows. Clip choice depends on the controller's animal, gender, wantedFood, cookType and
 * timesLeft, and most methods pick between variants at random. Awake stores itself as the static
 * instance used by the controller's G methods.
 */
using UnityEngine;
using Belsadex.Bravetor.Lessons;
using Belsadex.Bravetor.Lessons.MH;

namespace Belsadex.Bravetor.Lessons.L5
{
    public class MH1Voices : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so if several exist the last one to wake replaces the others.
        /// </summary>
        public static MH1Voices instance;
        public MH1Controller kitchenManager;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The food string is the enum name, which must match a clip under Topics.
        /// </summary>
        public void SelectedFood(string food)
        {
            UtilSound.PlayVoice("Topics/"+food, 12, ".wav");
        }

        /// <summary>
        /// Random.Range(0, 2) gives 0 or 1 to choose between two clips per character. An unlisted
        /// character returns 0 and plays nothing. The G2 and G3 versions follow the same pattern.
        /// </summary>
        public float wantFoodVoiceG1Part1()
        {
            int random = UnityEngine.Random.Range(0, 2);
            switch (kitchenManager.animal)
            {
                case Character.Billy:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G1/3" : "G1/8", 111, ".wav");
                case Character.Cowy:
                     return UtilSound.PlayVoiceLength(random == 0 ? "G1/1" : "G1/6", 111, ".wav");
                case Character.Elliot:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G1/4" : "G1/9", 111, ".wav");
                case Character.Lisa:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G1/2" : "G1/7", 111, ".wav");
                default:
                    return 0;
            }
        }

        public float wantFoodVoiceG2Part1()
        {
            int random = UnityEngine.Random.Range(0, 2);
            switch (kitchenManager.animal)
            {
                case Character.Billy:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G2/3" : "G2/8", 111, ".wav");
                case Character.Cowy:
                     return UtilSound.PlayVoiceLength(random == 0 ? "G2/1" : "G2/6", 111, ".wav");
                case Character.Elliot:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G2/4" : "G2/9", 111, ".wav");
                case Character.Lisa:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G2/2" : "G2/7", 111, ".wav");
                default:
                    return 0;
            }
        }

        public float wantFoodVoiceG3Part1()
        {
            int random = UnityEngine.Random.Range(0, 2);
            switch (kitchenManager.animal)
            {
                case Character.Billy:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G3/3" : "G3/8", 111, ".wav");
                case Character.Cowy:
                     return UtilSound.PlayVoiceLength(random == 0 ? "G3/1" : "G3/6", 111, ".wav");
                case Character.Elliot:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G3/4" : "G3/9", 111, ".wav");
                case Character.Lisa:
                    return UtilSound.PlayVoiceLength(random == 0 ? "G3/2" : "G3/7", 111, ".wav");
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Measures the same Topics clip that wantFoodVoicePart2 plays, so G3 can time part 3 after
        /// it.
        /// </summary>
        public float wantFoodVoicePart2Length()
        {
            return UtilSound.getAudioLength("Topics/" + kitchenManager.wantedFood.ToString(), ".wav");
        }

        public void wantFoodVoicePart2()
        {
            UtilSound.PlayVoice("Topics/" + kitchenManager.wantedFood.ToString(), 111, ".wav");
        }

        /// <summary>
        /// Picks the closing clip by the cook type chosen in SetWantedFood.
        /// </summary>
        public void wantFoodVoiceG3Part3()
        {
            UtilSound.PlayVoice("G3/" + (kitchenManager.cookType == CookType.Fried ? "66" : "67"), 111, ".wav");
        }

        /// <summary>
        /// While timesLeft is above 0, one of CO1/1 to CO1/8 plays, since the upper bound of Range
        /// is exclusive. At 0 or below, CO1/9 or CO1/10 plays.
        /// </summary>
        public float rightVoice()
        {
            UtilSound.ChangeVoicePriority(0);
            if (kitchenManager.timesLeft > 0)
            {
                int PRR = UnityEngine.Random.Range(1, 9);
                return UtilSound.PlayVoiceLength("CO1/"+ PRR.ToString(), 113, ".wav");
            }
            else
            {
                int num = UnityEngine.Random.Range(0, 2);

                return UtilSound.PlayVoiceLength(num == 0 ? "CO1/9" : "CO1/10" , 113, ".wav");
            }
        }

        /// <summary>
        /// One of three cases is chosen at random. The two gendered cases pick a female or male
        /// clip from the controller's gender.
        /// </summary>
        public float wrongVoice()
        {
            int num = UnityEngine.Random.Range(0, 3);
            switch (num)
            {
                case 0:
                    return UtilSound.PlayVoiceLength("FA1/1", 10, ".wav");
                case 1:
                    return kitchenManager.gender == Gender.Female ? UtilSound.PlayVoiceLength("FA1/2", 10, ".wav") : UtilSound.PlayVoiceLength("FA1/3", 10, ".wav");
                case 2:
                    return kitchenManager.gender == Gender.Female ? UtilSound.PlayVoiceLength("FA1/5", 10, ".wav") : UtilSound.PlayVoiceLength("FA1/4", 10, ".wav");
                default:
                    return 0;
            }

        }

        /// <summary>
        /// Picks one of two cheer clips at random and returns its length.
        /// </summary>
        public float cheerUpVoice()
        {
            int num = UnityEngine.Random.Range(0, 2);
            return UtilSound.PlayVoiceLength(num == 0 ? "CU1/1" : "CU1/2", 10, ".wav");
        }
    }
}
