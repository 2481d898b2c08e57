/*
 * Each LateUpdate first removes the previous frame's shake offset. With targets, it then places
 * the camera at the mean of their positions plus the start position. Finally it adds a random
 * shake that shrinks linearly over shakeTime. For example, after Shake(10) with the defaults and
 * 0.25 s left, power = 10 × 0.002 × 0.25 / 0.5 = 0.01.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera effects: following the centre of a set of targets, and a shake that dies down. width and
/// height are the size of the UI.
/// </summary>
public class CameraEffectController : SceneSingleton<CameraEffectController>
{
    public float width = 720f;
    public float height = 1280f;
    public float shakeTime = 0.5f;
    public float shakeScale = 0.002f;

    readonly List<GameObject> followTargets = new List<GameObject>();
    Vector3 followOffset;
    Vector3 shakeOffset;
    float shakePower;
    float shakeLeft;

    void Start()
    {
        // The camera's position at Start becomes the offset added to the target centre.
        followOffset = transform.position;
    }

    public void AddFollow(GameObject target)
    {
        if (!followTargets.Contains(target))
        {
            followTargets.Add(target);
        }
    }

    public void RemoveFollow(GameObject target)
    {
        followTargets.Remove(target);
    }

    public void Shake(float power)
    {
        shakePower = power;
        shakeLeft = shakeTime;
    }

    void LateUpdate()
    {
        // Removing last frame's shake first keeps the shake from adding up frame after frame when
        // there is no target to follow.
        transform.position -= shakeOffset;
        if (followTargets.Count > 0)
        {
            Vector3 centre = Vector3.zero;
            foreach (GameObject target in followTargets)
            {
                centre += target.transform.position;
            }
            transform.position = centre / followTargets.Count + followOffset;
        }

        shakeLeft -= Time.deltaTime;
        float power = shakeLeft > 0f ? shakePower * shakeScale * shakeLeft / shakeTime : 0f;
        // Random.Range gives an offset in x and y only; with power 0 it is zero.
        shakeOffset = new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
        transform.position += shakeOffset;
    }
}
