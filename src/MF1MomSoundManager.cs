/*
 * Plays a Mom sound when updateToFrameAnimator receives frame 3, 93, 200, 571, 599 or 744; any
 * other frame plays nothing.
 */
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

public class MF1MomSoundManager : MonoBehaviour {

	void updateToFrameAnimator(int frame) {
		switch(frame) {
			case 3:AudioEngine.Sound("Animations/Mom/Shows","mom",".wav").SetVolume(20f).Play(false); break;
			// The idle clips play at volume 50, above the 15 to 30 used for the others.
			case 200:AudioEngine.Sound("Animations/Mom/Idle2","mom",".wav").SetVolume(50f).Play(false);break;
			case 93: AudioEngine.Sound("Animations/Mom/Idle1","mom",".wav").SetVolume(50f).Play(false);break;
			case 571: AudioEngine.Sound("Animations/Mom/No1","mom",".wav").SetVolume(15f).Play(false);break;
			case 599: AudioEngine.Sound("Animations/Mom/No2","mom",".wav").SetVolume(15f).Play(false);break;
			case 744: AudioEngine.Sound("Animations/Mom/Happy","mom",".wav").SetVolume(30f).Play(false);break;

		}
	}
}
