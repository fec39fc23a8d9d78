/*
 * Binds a GAF baked animation, loaded by name from the launcher's letter bundle, to the baked
 * animator or baked movie clip on the same object as soon as it awakes. Both paths fetch the asset
 * through the launcher singleton, so that launcher must already hold a bundle when this Awake
 * runs; with no bundle nothing is loaded. The Animator's controller is saved and restored around
 * each setup.
 */
using UnityEngine;
using GAF.Assets;
using GAF.Core;
using GAFInternal.Assets;

namespace Belsadex.Bravetor.WordRecognition
{
	public class WordRecognitionGaf : MonoBehaviour 
	{
		public string m_nameAsset;


		/// <summary>
		/// Returns null without logging when the launcher has no bundle; with a bundle the lookup
		/// may still return null, after an error naming the resource is logged.
		/// </summary>
		public GAFTexturesResourceInternal getResource(string _ResourceName)
		{
			if(WordRecognitionLauncher.getInstance().LetterBundle != null)
			{
				return getResourceAnimation(_ResourceName);
			}
			return null;
		}

		void Awake()
		{
			load();
		}

		private void load()
		{
			// Each branch reads the Animator's controller before setup and writes it back
			// afterwards, so the controller set on the prefab is what stays there. Both branches
			// need an Animator on this object, and both run if both baked components are present.
			if(GetComponent<GAFBakedAnimator>() != null)
			{					
				RuntimeAnimatorController recoverAnimator = GetComponent<Animator>().runtimeAnimatorController; 
				giveMeAnimationAnimator(gameObject, m_nameAsset);
				GetComponent<Animator>().runtimeAnimatorController = recoverAnimator;            
			}

			if(GetComponent<GAFBakedMovieClip>() != null)
			{	
				RuntimeAnimatorController recoverAnimator = GetComponent<Animator>().runtimeAnimatorController; 
				giveMeAnimationMovieClip(gameObject, m_nameAsset);
				GetComponent<Animator>().runtimeAnimatorController = recoverAnimator;
			}
		}

		/// <summary>
		/// Adds the extension only when it is missing: "letterA" becomes "letterA.asset", while a
		/// name already containing ".asset" anywhere is used as it is.
		/// </summary>
		private GAFTexturesResourceInternal getResourceAnimation(string _ResourceName)
		{
			if (!_ResourceName.Contains(".asset"))
			{
				_ResourceName = _ResourceName + ".asset";
			}

			GAFTexturesResourceInternal go = null;
			if(WordRecognitionLauncher.getInstance().LetterBundle != null)
			{
				go = WordRecognitionLauncher.getInstance().LetterBundle.LoadAsset<GAFTexturesResourceInternal>(_ResourceName);
			}
			if(go == null)
			{
				Debug.LogError("Falta en el bundle -> " + _ResourceName);
			}

			return go;
		}
			
		private void giveMeAnimationMovieClip(GameObject gameObject, string m_nameAsset)
		{			
			if(WordRecognitionLauncher.getInstance ().LetterBundle != null)
			{				
				GAFAnimationAsset asset = WordRecognitionLauncher.getInstance().LetterBundle.LoadAsset<GAFAnimationAsset>(m_nameAsset);
				GAFBakedMovieClip gafMovieClip = gameObject.GetComponent<GAFBakedMovieClip>();
				gafMovieClip.initialize(asset, 0);
				gafMovieClip.usePlaceholder = false;

				// Starts from the entry count and uses one less on screens at most 1024 pixels
				// wide when there are several entries: with 3 entries the value is 3, or 2 on a
				// screen 1024 wide.
				gafMovieClip.settings.csf = gafMovieClip.asset.csfs.Count;

				if(gafMovieClip.asset.csfs.Count > 1)
				{
					if(UnityEngine.Screen.width <= 1024) 
					{
						gafMovieClip.settings.csf = gafMovieClip.asset.csfs.Count -1;
					}
				}

				gafMovieClip.reload();
				gafMovieClip.setDefaultSequence(true);
			}
		}
			

		private void giveMeAnimationAnimator(GameObject gameObject, string m_nameAsset)
		{						
			if(WordRecognitionLauncher.getInstance().LetterBundle != null)
			{				
				GAFAnimationAsset asset = WordRecognitionLauncher.getInstance().LetterBundle.LoadAsset<GAFAnimationAsset>(m_nameAsset);
				GAFBakedAnimator gafAnimator = gameObject.GetComponent<GAFBakedAnimator>();
				// A missing asset is logged here, but it is still passed to initialize below.
				if(asset == null)
				{
					Debug.LogError("NO existe el elemento AAAAA-> "+m_nameAsset);
				}
				gafAnimator.initialize(asset, 0);
				gafAnimator.usePlaceholder = false;
				gafAnimator.settings.csf = gafAnimator.asset.csfs.Count;

				if(gafAnimator.asset.csfs.Count > 1)
				{
					if(UnityEngine.Screen.width <= 1024) 
					{
						gafAnimator.settings.csf = gafAnimator.asset.csfs.Count -1;
					}
				}
				// Unlike the movie clip path, no default sequence is set after the reload.
				gafAnimator.reload();
			}
		}
	}
}
