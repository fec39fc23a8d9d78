using UnityEngine;
using System;
using System.Linq.Expressions;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Model;

/// <summary>
/// GameController es una clase abstracta que deben extender todos los juegos para poder utilizar los métodos 
/// que provee el GameManager.
/// </summary>

public abstract class GameController : MonoBehaviour {

    /// <summary>
    /// Found by type in Register; stays null when no GameManager is in the scene.
    /// </summary>
    protected GameManager _gameManager;

    [HideInInspector]
    public int totalObjectives;


    public abstract float G1();
    public abstract float G2();
    public abstract float G3();
    public abstract float E1();
    public abstract float B1();
    public abstract float B2();

    /// <summary>
    /// Returns a delay in seconds; GameManager.Incorrect waits that long before re-running the
    /// level functions.
    /// </summary>
    public abstract float CU1(int timesWrong);
    /// <summary>
    /// Receives the running count of correct answers for the lesson, incremented before the call.
    /// </summary>
    public abstract float CO1(int timesRight);
    public abstract float FA1(int timesWrong);

    /// <summary>
    /// Must be set in the editor; an empty topic makes GameManager.SetGameController refuse to
    /// register this controller.
    /// </summary>
    public string _gameTopic = string.Empty;

    /// <summary>
    /// Metodo Register() que deben llamar las clases que extiendan GameController.
    /// </summary>
    /// <param name="totalObjectives">Objetivos totales del juego.</param>
    public virtual void Register(int totalObjectives)
    {   
        // If no GameManager exists, the game still runs but no level or objective tracking
        // happens.
        _gameManager = FindObjectOfType<GameManager>();
        if (_gameManager) {
            _gameManager.SetGameController(this, totalObjectives);
        }
        // Stored here even when registration with the GameManager was skipped.
        this.totalObjectives = totalObjectives;

        Resources.UnloadUnusedAssets ();

        // Audio is loaded from the sound and voice bundles by default from here on, for every
        // later clip.
        AudioEngine.instance.defaultFromBundle = true;
        AudioEngine.instance.bundlePathVoices  = "Assets/Audio/Voices/Resources/";
        AudioEngine.instance.bundlePathSounds  = "Assets/Audio/Sounds/Resources/";
        AudioEngine.instance.bundleSounds      = ResourcesMgr.instance.GetBundle (Bundle.Type.sounds);
        AudioEngine.instance.bundleVoices      = ResourcesMgr.instance.GetBundle (Bundle.Type.voices);

        // Input is re-enabled here, so it stays blocked until a game registers.
        AppController.SetInputBlocked (false);
        AppController.AddBack(BackPressed);
    }

    public void BackPressed (){
        // Unsubscribes before exiting, so each registration handles one back press only.
        AppController.RemoveBack(BackPressed);
        ExitGame ();
    }

    public virtual void ExitGame (){
    }
}
