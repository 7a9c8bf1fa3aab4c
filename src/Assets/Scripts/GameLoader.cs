using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Splash screen: fades the logo in and grows it, flashes a loading text after a delay, then loads
/// the main scene.
/// </summary>
public class GameLoader : MonoBehaviour {

    bool logoComplete = false;
    bool loading = false;
    
    public Text gameLoadingText;
    public GameObject gameLoadingPanel;
    public GameObject lanroRexLogo;
    float timeToShowLoadingText = 1.5f;
    float timeDelayUntilSceneLoad = 2.5f;
    float colourChangeDuration = 1f;
    Color currentColour = Color.white;
    Color nextColour = Color.black;
    float logoScaleStart = 0.9f;
    float logoScaleEnd = 1f;

    // Use this for initialization
    void Start () {
        // the game loading panel is to show an animated load message however 
        // it's unclear how to display while the scene is loading.  It probably
        // needs to be in its own scene that starts right away and kicks off the 
        // scene change.
        gameLoadingPanel.SetActive(false);
        StartCoroutine(FadeAndZoomLogo());
    }
	
	// Update is called once per frame
	void Update () {
        // The flag makes the scene load start only once, though Update keeps running.
        if (logoComplete == true && loading == false)        
        {
            loading = true;
             
            StartCoroutine(LoadFensaniaMainScene());
        }
	}


 IEnumerator FlashLoadingText()
    {
        gameLoadingPanel.SetActive(true);
        // The loop never ends by itself; it stops when this object goes with the scene change.
        while (true)
        {
            gameLoadingText.CrossFadeColor(nextColour, colourChangeDuration, 
                false, false);

            // swap the two colours around, next becomes current and current becomes next.
            Color temp = currentColour;
            currentColour = nextColour;
            nextColour = temp;

            // wait for the colour change to complete, must use  WaitForSecondsRealtime 
            // not WaitForSeconds because the fade action coroutine is time dependent
            // and WaitForSeconds will be affected by the coroutine's Time processing.
            yield return new WaitForSecondsRealtime(colourChangeDuration);
        }
    }

    IEnumerator FadeAndZoomLogo()
    {
        yield return new WaitForFixedUpdate();        
        Image logoImage = lanroRexLogo.GetComponent<Image>();
        // Unscaled time makes the fade ignore Time.timeScale.
        float startTime = Time.unscaledTime;
        float deltaTime = 0;
        Color currentCol = logoImage.color;
        currentCol.a = 0;
        logoImage.color = currentCol;
        lanroRexLogo.transform.localScale = new Vector3(logoScaleStart, 
            logoScaleStart, logoScaleStart);
        yield return null;// wait a frame to complete setting sizes etc
        
        bool triggeredLoadingText = false;
        float currentScale = logoScaleStart;
        float scaleRange = logoScaleEnd - logoScaleStart;

        while (deltaTime < timeDelayUntilSceneLoad)
        {
            // calculate alpha as a percentage of timeDelayUntilSceneLoad
            currentCol.a = deltaTime / timeDelayUntilSceneLoad;
            logoImage.color = currentCol;
            deltaTime = Time.unscaledTime - startTime;
            // Scale runs from 0.9 to 1 over the delay: at 1.25 of 2.5 seconds it is 0.95.
            currentScale = logoScaleStart + scaleRange * deltaTime / timeDelayUntilSceneLoad;
            lanroRexLogo.transform.localScale  = 
                new Vector3(currentScale, currentScale, currentScale);
            // The flag keeps the flashing text from being started more than once.
            if(deltaTime > timeToShowLoadingText && triggeredLoadingText == false)
            {
                // show the loading coroutine
                triggeredLoadingText = true;
                StartCoroutine(FlashLoadingText());
            }
            yield return null;
        }

        // when the logo is completely shown,
        // load the main fensania display scene
        logoComplete = true;
        yield return null;
    }

    IEnumerator LoadFensaniaMainScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("FensaniaMain");

        // Waits until the main scene has loaded and replaced this one.
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
