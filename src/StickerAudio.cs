/*
 * Points the shared audio engine at the voices and sounds bundles and their asset paths. It then
 * looks up clips by putting the active scene's name in front of the given path. Example: in a
 * scene named Farm, GetVoice("General/FinalVoice") requests "Farm/General/FinalVoice".
 */
using Belsadex.Bravetor.Core.Audio;
using UnityEngine.SceneManagement;

public class StickerAudio
{
    public static void Setup() {
        AudioEngine.instance.defaultFromBundle = true;
        AudioEngine.instance.bundlePathVoices = "Assets/Audio/Voices/Resources/";
        AudioEngine.instance.bundlePathSounds = "Assets/Audio/Sounds/Resources/";
        AudioEngine.instance.bundleSounds = ResourcesMgr.instance.GetBundle(Belsadex.Bravetor.Model.Bundle.Type.sounds);
        AudioEngine.instance.bundleVoices = ResourcesMgr.instance.GetBundle(Belsadex.Bravetor.Model.Bundle.Type.voices);
    }

    public static AudioSetup GetVoice(string path) {
        return AudioEngine.Voice(SceneManager.GetActiveScene().name + "/" + path);
    }

    public static AudioSetup GetSound(string path) {
        return AudioEngine.Sound(SceneManager.GetActiveScene().name + "/" + path);
    }
}
