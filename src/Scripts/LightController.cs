/*
 * Rotates the light about the vertical axis through the block stack's XZ centre. It keeps a
 * running total of the angle applied, so ResetLight can undo the rotation and restore the position
 * recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightController : MonoBehaviour
{
    private GameState gameState;
    private Vector3 startingPosition;
    private Vector3 currentOrigin;
    private float rotationAngle;
    public GameObject game;

    public void RotateLight(float angle)
    {
        // The origin is read again on each call and stored, because ResetLight turns back around
        // the last origin used.
        currentOrigin = gameState.GetBlockStackCenterinXZPlane();
        Vector3 axis = new Vector3(0, 1, 0);

        gameObject.transform.RotateAround(currentOrigin, axis, angle);
        // The angles add up; for example, calls with 30 and -10 leave rotationAngle at 20.
        rotationAngle += angle;
    }

    public void ResetLight()
    {
        Vector3 axis = new Vector3(0, 1, 0);
        // Turning back by the total restores the light's orientation; the position is then set
        // back to the start point directly.
        gameObject.transform.RotateAround(currentOrigin, axis, -rotationAngle);
        rotationAngle = 0f;
        gameObject.transform.position = startingPosition;
    }

    // Use this for initialization
    void Start()
    {
        gameState = game.GetComponent<GameState>();
        startingPosition = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
        currentOrigin = gameState.GetBlockStackCenterinXZPlane();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
