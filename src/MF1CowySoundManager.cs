/*
 * Plays a Cowy sound effect when updateToFrameAnimator receives one of six exact frame numbers;
 * any other frame plays nothing.
 */
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

public class MF1CowySoundManager : MonoBehaviour {

	void updateToFrameAnimator(int frame) {
		switch(frame) {
			// Each clip has its own volume, from 8 for the greeting and shake up to 20 for the
			// appearance.
			case 6: AudioEngine.Sound("Animations/Cowy/Shows","cowy").SetVolume(20f).Play(false); break;
			case 145:
				AudioEngine.Sound("Animations/Cowy/Hello","cowy").SetVolume(8f).Play(false);
				break;
			case 292: 
				AudioEngine.Sound("Animations/Cowy/Shake", "cowy").SetVolume(8f).Play(false);
				break;
			case 543: 
				AudioEngine.Sound("Animations/Cowy/No", "cowy").SetVolume(15f).Play(false);
				break;
			case 615: 
				AudioEngine.Sound("Animations/Cowy/Happy", "cowy").SetVolume(15f).Play(false);
				break;
			case 661: 
				AudioEngine.Sound("Animations/Cowy/Clap", "cowy").SetVolume(15f).Play(false);
				break;

		}
	}
}
