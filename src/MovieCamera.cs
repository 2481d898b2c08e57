/*
 * Debug camera driven from the keyboard in LateUpdate. W, A, S and D steer and X stops the motion.
 * Number keys 1 to 5 add the matching target to CameraEffectController's follow set, and Q removes
 * all of them. Z and C grow or shrink the main camera's orthographic size by one unit per second.
 */
using UnityEngine;

public class MovieCamera : MonoBehaviour
{
    public GameObject[] targets = null;
    public float arrowScale = 10.0f;
    /// <summary>
    /// Acts as a velocity: keys add to it and it is added to localPosition every frame, so motion
    /// continues after a key is released. For example, holding W for one second with arrowScale 10
    /// gives pos.y of about 10, and the camera then climbs about 10 units per frame until X zeroes
    /// it.
    /// </summary>
    public Vector3 pos = Vector3.zero;

    void Start()
    {

    }

    void LateUpdate()
    {
        if (Input.GetKey(KeyCode.W))    // Up
        {
            pos += Vector3.up * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.S))    // Down
        {
            pos -= Vector3.up * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.A))    // Left
        {
            pos -= transform.right * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.D))    // Right
        {
            pos += transform.right * arrowScale * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.X))
        {
            pos = Vector3.zero;
        }

        if (Input.GetKey(KeyCode.Alpha1) && targets.Length > 0)
        {
            // GetKey is true on every frame the key is held, so AddFollow is called repeatedly
            // while it stays down.
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[0]);
        }
        if (Input.GetKey(KeyCode.Alpha2) && targets.Length > 1)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[1]);
        }
        if (Input.GetKey(KeyCode.Alpha3) && targets.Length > 2)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[2]);
        }
        if (Input.GetKey(KeyCode.Alpha4) && targets.Length > 3)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[3]);
        }
        if (Input.GetKey(KeyCode.Alpha5) && targets.Length > 4)
        {
            SceneSingleton<CameraEffectController>.Instance.AddFollow(targets[4]);
        }
        if (Input.GetKey(KeyCode.Q))
        {
            foreach(GameObject go in targets)
            {
                SceneSingleton<CameraEffectController>.Instance.RemoveFollow(go);
            }
        }

        if (Input.GetKey(KeyCode.Z))
        {
            Camera.main.orthographicSize += Time.deltaTime * 1.0f;
        }
        if (Input.GetKey(KeyCode.C))
        {
            Camera.main.orthographicSize -= Time.deltaTime * 1.0f;
        }
        transform.localPosition += pos;
    }
}
