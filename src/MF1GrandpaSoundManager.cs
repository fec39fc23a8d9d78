/*
 * Plays a Grandpa sound when updateToFrameAnimator receives one of nine exact frame numbers: three
 * appearance clips at 42, 99 and 152, four idle clips between 261 and 719, "No" at 794 and "Happy"
 * at 981.
 */
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

public class MF1GrandpaSoundManager : MonoBehaviour {

	void updateToFrameAnimator(int frame) {
		switch(frame) {
			// The cases are listed out of frame order; a switch matches only exact values, so the
			// order has no effect.
			case 794: AudioEngine.Sound("Animations/Grandpa/No","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 261: AudioEngine.Sound("Animations/Grandpa/Idle1","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 373: AudioEngine.Sound("Animations/Grandpa/Idle2","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 574: AudioEngine.Sound("Animations/Grandpa/Idle3","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 719: AudioEngine.Sound("Animations/Grandpa/Idle4","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 42: AudioEngine.Sound("Animations/Grandpa/Shows1","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 99: AudioEngine.Sound("Animations/Grandpa/Shows2","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 152: AudioEngine.Sound("Animations/Grandpa/Shows3","grandpa",".wav").SetVolume(20f).Play(false); break;
			case 981: AudioEngine.Sound("Animations/Grandpa/Happy","grandpa",".wav").SetVolume(20f).Play(false); break;

		}
	}
}
