/*
 * Plays a Daddy sound when updateToFrameAnimator receives frame 2, 280, 648 or 776; any other
 * frame plays nothing.
 */
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

public class MF1DaddySoundManager : MonoBehaviour {

	void updateToFrameAnimator(int frame) {
		switch(frame) {
			case 2: AudioEngine.Sound("Animations/Daddy/Shows","daddy",".wav").SetVolume(20f).Play(false); break;
			case 280: AudioEngine.Sound("Animations/Daddy/Idle","daddy",".wav").SetVolume(20f).Play(false); break;
			// The "No" clip uses volume 50, higher than the 20 used for the other three.
			case 648: AudioEngine.Sound("Animations/Daddy/No","daddy",".wav").SetVolume(50f).Play(false); break;
			case 776: AudioEngine.Sound("Animations/Daddy/Happy","daddy",".wav").SetVolume(20f).Play(false); break;

		}
	}
}
