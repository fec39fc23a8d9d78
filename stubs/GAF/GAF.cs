// Stand-in for the GAF Unity converter runtime (GAF.Assets, GAF.Core, GAFInternal.Assets): components holding their asset and settings.
using System.Collections.Generic;
using UnityEngine;

namespace GAFInternal.Assets
{
	public class GAFTexturesResourceInternal : ScriptableObject
	{
		public string assetPath;
		public float scale = 1f;
		public float csf = 1f;
	}
}

namespace GAF.Assets
{
	public class GAFAnimationAsset : ScriptableObject
	{
		// Content scale factors the asset was converted with.
		public List<float> csfs = new List<float> { 1f };
		public List<string> sequences = new List<string> { "Default" };
	}
}

namespace GAF.Core
{
	using GAF.Assets;

	public class GAFClipSettings
	{
		public float csf = 1f;
		public float scale = 1f;
		public int spriteLayerValue;
		public string spriteLayerName = "Default";
		public bool playAutomatically = true;
		public bool wrapMode = true;
	}

	public abstract class GAFBaseClip : MonoBehaviour
	{
		public bool usePlaceholder;
		public GAFClipSettings settings = new GAFClipSettings();
		public GAFAnimationAsset asset { get; private set; }
		public int timelineID { get; private set; }
		public bool isInitialized { get; private set; }
		public string sequence { get; private set; }
		public bool isPlaying { get; private set; }
		// Stand-in only: how many times reload was called.
		public int StandIn_Reloads { get; private set; }

		public void initialize(GAFAnimationAsset asset, int timelineID = 0)
		{
			this.asset = asset;
			this.timelineID = timelineID;
			isInitialized = true;
		}

		/// <summary>
		/// Only counts the call. GAF's reload rebuilds the clip's view from its asset, and this
		/// stub never builds one.
		/// </summary>
		public void reload() { StandIn_Reloads++; }
		public void setDefaultSequence(bool playImmediately) { sequence = "Default"; isPlaying = playImmediately; }
		public void setSequence(string sequenceName, bool playImmediately) { sequence = sequenceName; isPlaying = playImmediately; }
		public void play() { isPlaying = true; }
		public void pause() { isPlaying = false; }
		public void stop() { isPlaying = false; }
	}

	public class GAFBakedMovieClip : GAFBaseClip { }

	public class GAFBakedAnimator : GAFBaseClip { }
}
