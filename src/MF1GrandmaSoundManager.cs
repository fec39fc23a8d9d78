/*
 * Plays Grandma sounds at exact frame numbers passed to updateToFrameAnimator; no other frames
 * play anything.
 */
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

public class MF1GrandmaSoundManager : MonoBehaviour {

	void updateToFrameAnimator(int frame) {
		switch(frame) {
			case 58:
			case 800: 
			case 816:
			case 832:
			case 848:
			case 864:
				// Six frames share the appearance clip, each under its own name such as
				// "grandma816". Frame 58 plays at volume 20 and the later frames at 8.
				AudioEngine.Sound("Animations/Grandma/Shows", "grandma" + frame, ".wav").SetVolume(frame == 58 ? 20 : 8).Play(false);
			break;
			case 617: AudioEngine.Sound("Animations/Grandma/No1","grandma",".wav").SetVolume(15f).Play(false); break;
			case 655: AudioEngine.Sound("Animations/Grandma/No2","grandma",".wav").SetVolume(15f).Play(false); break;
			case 787: AudioEngine.Sound("Animations/Grandma/Happy","grandma2",".wav").SetVolume(30f).Play(false); break;

		}
	}
}
