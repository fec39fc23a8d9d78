/*
 * Drives a character's Animator through the integer "eat" parameter, which holds EEatPhases
 * values, and the "show" and "burp" triggers. shake returns the phase to idle after 0.5 s only if
 * it is still shaking, and dropHerFood never interrupts a shake. eatsLastFood fires burp, then
 * polls every 0.2 s until layer 0 leaves the eat1, eat2 and burp states. It then starts
 * allHappyAndFinish on the BP1Controller of the object named "Game".
 */
using UnityEngine;
using System.Collections;

namespace Belsadex.Bravetor.Lessons.L1 {
    public class PinataAnimal : MonoBehaviour
    {
        /// <summary>
        /// The cast values 0 to 3 are what the Animator's "eat" parameter sees, so reordering these
        /// members changes the animations chosen.
        /// </summary>
        enum EEatPhases{
            idle = 0,
            prepareEat,
            eating,
            shake,
        }

        public Transform mouthTransform;

        public Animator animator{
            get;
            set;
        }
        
        void Start () {
            animator = GetComponentInChildren<Animator>();
        }

        public void show(){
            animator.SetTrigger("show");
        }

        public void prepareEat(){
            animator.SetInteger("eat", (int)EEatPhases.prepareEat);
        }

        /// <summary>
        /// The eating phase starts only after eatTime seconds.
        /// </summary>
        public void eat(float eatTime){
            StartCoroutine(setInt(eatTime, (int)EEatPhases.eating));
        }

        public void dropHerFood(){
            if(animator.GetInteger("eat") == (int)EEatPhases.shake){
                return;
            }
            animator.SetInteger("eat", (int)EEatPhases.idle);
        }

        public void eatsLastFood(){
            animator.SetTrigger("burp");
            StartCoroutine(allHappy());
        }

        IEnumerator allHappy(){
            bool isEating = false;

			do{
                yield return new WaitForSeconds(0.2f);
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                isEating = info.IsName("eat1") || info.IsName("eat2") || info.IsName("burp");
            }while(isEating);


            GameObject go = GameObject.Find("Game");
            BP1Controller pc = go.GetComponent<BP1Controller>();
            StartCoroutine(pc.allHappyAndFinish());

        }

        public void shake(){
            animator.SetInteger("eat", (int)EEatPhases.shake);
            StartCoroutine(stopShake());
        }

        IEnumerator setInt(float delay, int value){
            yield return new WaitForSeconds(delay);
            animator.SetInteger("eat", value);
        }

        IEnumerator stopShake(){
            yield return new WaitForSeconds(0.5f);
            if(animator.GetInteger("eat") != (int)EEatPhases.shake){
                yield break;
            }
            animator.SetInteger("eat", (int)EEatPhases.idle);
        }


    }
}
