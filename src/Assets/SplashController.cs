using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensania.Models;
using System.Xml.Serialization;
using UnityEngine.UI;

public class SplashController : MonoBehaviour
{
    private GameState gameState;
    public GameObject game;

    // we want to hide the "Arrow Keys/WASD to Move Stack" prompt
    // on a phone or tablet but not when running in the editor
    // (it is useful to SEE that prompt when testing on the editor)
    // SystemInfo.operatingSystem has a nice string describing what
    // operating system we're running on but it doesn't know if we're
    // on a phone or tablet. Instead, we'll hide it when we're running
    // on anything but a desktop, web or Windows Store target.
    private GameObject keysPromptText;

    // Use this for initialization
    void Start()
    {
        gameState = game.GetComponent<GameState>();

        // GameObject.Find only sees active objects, so the prompt must be active at Start. After
        // SetActive(false) it cannot be found by name again.
        keysPromptText = GameObject.Find("KeysPromptText");

        // Shown only on macOS, Windows, Linux, WebGL and Windows Store targets; every other
        // platform hides it.
        keysPromptText.SetActive(gameState.SystemProp.isOSXPlatform || 
            gameState.SystemProp.isWindowsPlatform || 
            gameState.SystemProp.isLinuxPlatform ||
            gameState.SystemProp.isWebGLPlatform ||
            gameState.SystemProp.isWindowsStorePlatform);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
