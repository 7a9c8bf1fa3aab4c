/*
 * Plays a short sound for each of five controller events: a new piece, a detached block, and the
 * hero celebrating, falling or being crushed. Start subscribes each handler and finds each
 * AudioSource by its scene object's name. Every handler checks UserSettings.SoundsEnabled when its
 * event fires, so switching sounds off in settings takes effect on the next event without
 * unsubscribing anything.
 */
using UnityEngine;
using Fensania.Models;

public class SoundsController : MonoBehaviour
{
    public GameObject game;
    private GameState gameState;

    /// <summary>
    /// One AudioSource per event, each taken from a scene object found by name in Start.
    /// </summary>
    private AudioSource pieceGeneratedAudioSource;
    private AudioSource blockDetachedAudioSource;
    private AudioSource heroCelebratedAudioSource;
    private AudioSource heroFellAudioSource;
    private AudioSource heroCrushedAudioSource;

    private void OnPieceGenerated(object sender, System.EventArgs eventArgs)
    {
        if (gameState.UserSettings.SoundsEnabled)
        {
            // Play restarts this source from the beginning if it is already playing.
            pieceGeneratedAudioSource.Play();
        }
    }

    private void OnBlockDetached(object sender, BlockEventArgs eventArgs)
    {
        if (gameState.UserSettings.SoundsEnabled)
        {
            blockDetachedAudioSource.Play();
        }
    }

    private void OnHeroCelebrated(object sender, System.EventArgs eventArgs)
    {
        if (gameState.UserSettings.SoundsEnabled)
        {
            heroCelebratedAudioSource.Play();
        }
    }

    private void OnHeroFell(object sender, System.EventArgs eventArgs)
    {
        if (gameState.UserSettings.SoundsEnabled)
        {
            heroFellAudioSource.Play();
        }
    }

    private void OnHeroCrushed(object sender, System.EventArgs eventArgs)
    {
        if (gameState.UserSettings.SoundsEnabled)
        {
            heroCrushedAudioSource.Play();
        }
    }

    // Use this for initialization
    void Start()
    {
        // gameState is assigned before the subscriptions because every handler reads it.
        gameState = game.GetComponent<GameState>();

        gameState.Controller.PieceGenerated += OnPieceGenerated;
        gameState.Controller.BlockDetached += OnBlockDetached;
        gameState.Controller.HeroCelebrated += OnHeroCelebrated;
        gameState.Controller.HeroFell += OnHeroFell;
        gameState.Controller.HeroCrushed += OnHeroCrushed;

        pieceGeneratedAudioSource = GameObject.Find("PieceGeneratedSound").GetComponent<AudioSource>();
        blockDetachedAudioSource = GameObject.Find("BlockDetachedSound").GetComponent<AudioSource>();
        heroCelebratedAudioSource = GameObject.Find("HeroCelebratedSound").GetComponent<AudioSource>();
        heroFellAudioSource = GameObject.Find("HeroFellSound").GetComponent<AudioSource>();
        heroCrushedAudioSource = GameObject.Find("HeroCrushedSound").GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
