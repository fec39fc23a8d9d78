/*
 * Plays the spoken prompts and feedback for the toy-drop game as a scene singleton. The controller
 * writes animal and toy into it. The G part methods build unplayed AudioSetup clips from those
 * fields for the controller's sequences. The other methods play a clip at once and, where needed,
 * return its length so callers can time the next step.
 */
using UnityEngine;
using Belsadex.Bravetor.Lessons.SI;
using Belsadex.Bravetor.Core.Audio;


namespace Belsadex.Bravetor.Lessons.L3
{
    public class SI2Voices : MonoBehaviour
    {


        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the controller calls it as SI2Voices.instance.
        /// </summary>
        public static SI2Voices instance;
        public Character animal;
        public EGender gender;
        public bool bottomVoicePlayed = false; // if true the instructions at the bottom have already been played
        /// <summary>
        /// Stays ball until the controller's createToys writes the correct toy type here.
        /// </summary>
        public EToys toy = EToys.ball;

        public void Awake()
        {
            instance = this;
        }

        public void introVoice(SimpleFunction callBack)
        {
            
            // The callback runs 0.5 s after the intro clip ends.
            var length = AudioEngine.Voice("Other/26").Play().GetLength() + 0.5f;
            StartCoroutine (Common.functionWithDelay (callBack, length));
        }

        // The name of the toy is played and its length returned
        public float ToyVoice(EToys t)
        {
            string voiceName = string.Empty;
            switch (t)
            {
                case EToys.doll:
                    voiceName = "Topics/Doll";
                    break;
                case EToys.bike:
                    voiceName = "Topics/Bike";
                    break;
                case EToys.ball:
                    voiceName = "Topics/Ball";
                    break;
                case EToys.train:
                    voiceName = "Topics/ToyTrain";
                    break;
                case EToys.teddy:
                    voiceName = "Topics/TeddyBear";
                    break;
            }
            float length = AudioEngine.Voice(voiceName).Play().GetLength();
            return length;

        }

        /// <summary>
        /// Static, so it can be passed straight to Common.functionWithDelay without an instance.
        /// </summary>
        public static void PlatformVoice()
        {
            AudioEngine.Voice("Other/10").Play();
        }
  
        public void correctVoice1()
        {

            AudioEngine.Voice("CO1/1").Play();
        }

        public void correctVoice2()
        {

            AudioEngine.Voice("CO1/3").Play();
        }

        public void correctVoice3()
        {

            AudioEngine.Voice("CO1/6").Play();
        }

        public void finalCorrectVoice1()
        {
            AudioEngine.Voice("CO1/10").Play();
        }

        // Random incorrect message
        public float incorrect()
        {
            // Range(0, 3) gives 0, 1 or 2. Cases 1 and 2 pick one clip for a female gender and
            // another for any other value.
            int nextCorrectNum = Random.Range(0, 3);
            switch(nextCorrectNum)
            {
                case 0: return AudioEngine.Voice("FA1/1").Play().GetLength();

                case 1: return AudioEngine.Voice(gender == EGender.female ? "FA1/2" : "FA1/3").Play().GetLength();

                case 2: return AudioEngine.Voice(gender == EGender.female ? "FA1/5" : "FA1/4").Play().GetLength();

            }
            return 0;
        }

        //random message of encouragement
        public float cheerUp()
        {
            // Range(1, 4) gives 1 to 3. For example, 2 plays "CU1/2".
            int nextCorrectNum = Random.Range(1, 4);

            return AudioEngine.Voice("CU1/" + nextCorrectNum).Play().GetLength();
        }

        private void OnDestroy()
        {
            instance = null;
        }


        // Say the name of the animal in the pick a toy game
        public AudioSetup G1Part1()
        {
            // Each character has two clips; Range(0, 2) picks one of them with equal chance.
            int[] voicesIndex = new int[2];
            switch (animal)
            {
                case Character.Billy: 
                    voicesIndex = new int[] {3,  8}; 
                    break;
                case Character.Cowy: 
                    voicesIndex = new int[] { 1, 6 }; 
                    break;
                case Character.Lisa: 
                    voicesIndex = new int[] { 2, 7 }; 
                    break;
            }
            int ramn = Random.Range(0, voicesIndex.Length);
            return AudioEngine.Voice("G1/" + voicesIndex[ramn]);
        }

        // Say the name of the selected toy
        public AudioSetup G1Part2()
        {
            // Returns null for a toy outside the five cases. The clip is not played here, so the
            // sequence decides when it sounds.
            AudioSetup voice = null;
            switch (toy)
            {
                case EToys.ball: 
                    voice = AudioEngine.Voice("Topics/Ball");
                    break;
                case EToys.bike: 
                    voice = AudioEngine.Voice("Topics/Bike");
                    break;
                case EToys.doll: 
                    voice = AudioEngine.Voice("Topics/Doll");
                    break;
                case EToys.teddy: 
                    voice = AudioEngine.Voice("Topics/TeddyBear");
                    break;
                case EToys.train: 
                    voice = AudioEngine.Voice("Topics/ToyTrain");
                    break;
            }
            return voice;
        }


        // Voice at the start of behavior 2 where the animal of the selected game is mentioned
        public AudioSetup G2Part1()
        {
            string file = string.Empty;
            switch (animal)
            {
                case Character.Billy: 
                    file = "13"; 
                    break;
                case Character.Cowy: 
                    file = "11"; 
                    break;
                case Character.Lisa: 
                    file = "12"; 
                    break;

            }
            // Of the G part clips, only this one has its format set to mp3.
            return AudioEngine.Voice("G2/" + file).SetFormat (AudioFormat.mp3);
        }
        // Say the name of the toy to select
        public AudioSetup G2Part2()
        {
            AudioSetup voice = null;
            switch (toy)
            {
                case EToys.ball: 
                    voice = AudioEngine.Voice("Topics/Ball");
                    break;
                case EToys.bike: 
                    voice = AudioEngine.Voice("Topics/Bike");
                    break;
                case EToys.doll: 
                    voice = AudioEngine.Voice("Topics/Doll");
                    break;
                case EToys.teddy: 
                    voice = AudioEngine.Voice("Topics/TeddyBear");
                    break;
                case EToys.train: 
                    voice = AudioEngine.Voice("Topics/ToyTrain");
                    break;
            }
            return voice;
        }

        // Voice that mentions the selected animal
        public AudioSetup G3Part1()
        {
            string file = string.Empty;
            switch (animal)
            {
                case Character.Billy: 
                    file = "3"; 
                    break;
                case Character.Cowy: 
                    file = "1"; 
                    break;
                case Character.Lisa: 
                    file = "2"; 
                    break;

            }
            // Each character maps to its own G3 clip.
            return AudioEngine.Voice("G3/" + file);
        }
        // Indicate the selected toy
        public AudioSetup G3Part2()
        {
            AudioSetup voice = null;
            switch (toy)
            {
                case EToys.ball: 
                    voice = AudioEngine.Voice("Topics/Ball");
                    break;
                case EToys.bike: 
                    voice = AudioEngine.Voice("Topics/Bike");
                    break;
                case EToys.doll: 
                    voice = AudioEngine.Voice("Topics/Doll");
                    break;
                case EToys.teddy: 
                    voice = AudioEngine.Voice("Topics/TeddyBear");
                    break;
                case EToys.train: 
                    voice = AudioEngine.Voice("Topics/ToyTrain");
                    break;
            }
            return voice;
        }
        // Random encouragement
        public AudioSetup G3Part3()
        {
            // The last slot depends on the character, with Cowy and Lisa sharing 71. Each of the
            // four entries has a 1 in 4 chance.
            int[] voicesIndex = new int[] { 17, 18, 19, -1};
            switch (animal)
            {
                case Character.Billy: 
                    voicesIndex[voicesIndex.Length - 1] = 70;
                    break;
                case Character.Cowy: 
                    voicesIndex[voicesIndex.Length - 1] = 71;
                    break;
                case Character.Lisa: 
                    voicesIndex[voicesIndex.Length - 1] = 71;
                    break;

            }
            int ramn = Random.Range(0, voicesIndex.Length);
            return AudioEngine.Voice("G3/" + voicesIndex[ramn]);
        }

        // Plays a sound and a voice that depends on how many times the answer has been correct
        public void CO1(int numTimes)
        {
            // The sound always plays first. Counts 2 and 4 share a voice, and counts outside 1 to
            // 5 play only the sound.
            AudioEngine.Sound("Game/takeCorrectObject").Play();
            switch (numTimes )
            {
                case 1: correctVoice1(); break;
                case 2: correctVoice2(); break;
                case 3: correctVoice3(); break;
                case 4: correctVoice2(); break;
                case 5: finalCorrectVoice1(); break;
            }
        }
    }

}
