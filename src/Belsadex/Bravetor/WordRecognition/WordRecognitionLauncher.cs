/*
 * Runs one letter-tracing session as a scene-wide singleton. Initialize stores the letter and its
 * bundle, hides the main camera, spawns the tracing prefab and reads the letter data;
 * startWordRecognition then hands control to the manager. When tracing ends the manager calls
 * DispatchTraceFinished and StartAnimation, which spawns the letter's animation prefab. The next
 * button calls endAnimation, which slides the animation away and, when the tween completes,
 * destroys the session objects, shows the camera again and raises OnLetterFinished.
 */
using System.Collections;
using UnityEngine;
using GAFInternal.Assets;
using GAF.Assets;
using GAF.Core;

using System.Xml.Serialization;
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.WordRecognition
{
    public class WordRecognitionLauncher : MonoBehaviour
    {

        /// <summary>
        /// Raised in order over a session: trace finished, animation started, letter finished; each
        /// is raised only when it has listeners.
        /// </summary>
        public delegate void CallbackRecognition();
        public event CallbackRecognition OnTraceFinished;
        public event CallbackRecognition OnStartAnimation;
        public event CallbackRecognition OnLetterFinished;

        /// <summary>
        /// Set by the first instance to wake and cleared when that instance is destroyed; other
        /// code reaches the launcher only through it.
        /// </summary>
        public static WordRecognitionLauncher m_instance;

        public GameObject m_wordRecognition;
        string m_letter;
        public string Letter { get { return m_letter; } }

        AssetBundle m_letterBundle;
        public AssetBundle LetterBundle { get { return m_letterBundle; } }
        LetterData m_letterData;
        public LetterData LetterData { get { return m_letterData; } }

        GameObject goInstantiated;
        GameObject m_cameraMain;

        public const float TIME_SHOWING_HAND = 2.0f;
        public GameObject m_hand;
        GameObject m_handInstance;

        GameObject m_animation;

        private WordRecognitionManager m_manager;

        public int sortingOrder;

        public static WordRecognitionLauncher getInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// The hand is spawned before the singleton check, and a later duplicate destroys its whole
        /// GameObject.
        /// </summary>
        void Awake()
        {
            if (m_hand)
            {
                m_handInstance = Instantiate(m_hand);
                m_handInstance.transform.localPosition = new Vector3(2.4f, 0, 0);
            }

            if (m_instance == null)
            {
                m_instance = this;
            }
            else if (this != m_instance)
            {
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// Must run before any other session call, since the manager, the bundle and the letter
        /// data are all set here. The bundle has to contain an asset named "data.asset", and the
        /// camera tagged main is switched off until endDoTween turns it back on.
        /// </summary>
        public void Initialize(string letter, AssetBundle letterBundle, WordRecognitionManager.CallbackRecognitionTimeout callbackTimeout = null)
        {
            m_letter = letter;
            m_letterBundle = letterBundle;

            m_cameraMain = Camera.main.gameObject;
            m_cameraMain.SetActive(false);

            goInstantiated = Instantiate(m_wordRecognition);

            m_manager = goInstantiated.GetComponent<WordRecognitionManager>();
            m_manager.SetCallbackTimeout(callbackTimeout);
            
            LetterDataObject letterDataObject = letterBundle.LoadAsset<LetterDataObject>("data.asset");
            m_letterData = letterDataObject.letterData;
        }

        public void SetBrushSize(float value)
        {
            m_manager.SetBushSize(value);
        }

        public GameObject GetWordRecognitionGameObject()
        {
            return goInstantiated;
        }


        /// <summary>
        /// Completes once the manager has loaded the letter and the first segment's guide dots have
        /// been shown.
        /// </summary>
        public IEnumerator startWordRecognition()
        {
            yield return StartCoroutine(m_manager.LoadLetterFromBundle());
        }


        public void DispatchTraceFinished()
        {
            if (OnTraceFinished != null) OnTraceFinished();
        }

        public void StartAnimation()
        {
            if (OnStartAnimation != null) OnStartAnimation();

            // Built from the letter data: a data path "Letters" and letter name "a" give
            // "Letters/a/animation.prefab".
            string animationPath = m_letterData.dataPath + "/" + m_letterData.letterName + "/animation.prefab";
            GameObject animationAux = m_letterBundle.LoadAsset<GameObject>(animationPath);

            m_animation = Instantiate(animationAux);

            m_animation.transform.position = Vector3.zero;

            GAFBakedAnimator[] animators = m_animation.GetComponentsInChildren<GAFBakedAnimator>();

            for (int i = 0; i < animators.Length; i++)
            {
                // A sorting order of 0 keeps each animator's own layer value; any other value
                // overrides it before the reload.
                if (sortingOrder != 0)
                {
                    animators[i].settings.spriteLayerValue = sortingOrder;
                }
                animators[i].reload();
            }

            // The controller may sit on the root or on a child; the first found gets the bundle,
            // and a prefab with neither throws here.
            WordRecognitionAnimatorController wordRecognitionAnimatorController = m_animation.GetComponent<WordRecognitionAnimatorController>();
            if (wordRecognitionAnimatorController == null)
            {
                wordRecognitionAnimatorController = m_animation.GetComponentInChildren<WordRecognitionAnimatorController>();
            }
            wordRecognitionAnimatorController._bundle = m_letterBundle;

            // The mask is cleared again so the traced strokes no longer show under the animation.
            if (m_manager) m_manager.ResetMask();
        }

        /// <summary>
        /// Acts only when the requested state differs from the hand's current one, and moves the
        /// hand to the animation first, so it needs StartAnimation to have run.
        /// </summary>
        public void showHand(bool show)
        {
            if (m_handInstance && m_handInstance.GetComponent<HandTimeout>().enabled != show)
            {
                m_handInstance.transform.position = m_animation.transform.position;
                m_handInstance.GetComponent<HandTimeout>().enabled = show;
            }
        }



        /// <summary>
        /// Disables every tracing animation controller on the root and its children, removes the
        /// quad, then slides the animation 10 units right over one second; cleanup waits for that
        /// tween.
        /// </summary>
        public void endAnimation()
        {
            if (m_manager) m_manager.ResetMask();

            WordRecognitionAnimatorController wordRecognitionAnimatorController = m_animation.GetComponent<WordRecognitionAnimatorController>();
            if (wordRecognitionAnimatorController != null)
            {
                wordRecognitionAnimatorController.enabled = false;
            }
            if (m_animation.transform.childCount > 0)
            {
                WordRecognitionAnimatorController[] animatorControllersChilds = m_animation.GetComponentsInChildren<WordRecognitionAnimatorController>();

                for (int i = 0; i < animatorControllersChilds.Length; i++)
                {
                    animatorControllersChilds[i].enabled = false;
                }
            }

            if (m_manager) m_manager.DeleteQuad();

            m_animation.transform.DOMove(m_animation.transform.position + new Vector3(10, 0, 0), 1.0f).SetEase(Ease.InQuint).OnComplete(endDoTween);
        }

        /// <summary>
        /// Destroying the spawned prefab also destroys the manager on it, so the reference is
        /// dropped at the end and later manager calls here are skipped.
        /// </summary>
        void endDoTween()
        {
            Destroy(goInstantiated);

            Resources.UnloadUnusedAssets();

            if (m_animation != null) Destroy(m_animation);
            m_cameraMain.SetActive(true);
            if (OnLetterFinished != null) OnLetterFinished();

            m_manager = null;
        }

        public void enableButtonNext()
        {
            if (m_manager) m_manager.EnableButtonNext();
        }

        /// <summary>
        /// Only the registered instance clears the static reference, so a destroyed duplicate
        /// leaves it in place.
        /// </summary>
        void OnDestroy()
        {
            if (this == m_instance)
                m_instance = null;
        }
    }
}
