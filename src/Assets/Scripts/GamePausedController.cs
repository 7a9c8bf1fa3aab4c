using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour: Start and Update are both empty.
/// </summary>
public class GamePausedController : MonoBehaviour {

       // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {

        
    }
}
