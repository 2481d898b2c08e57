/*
 * Each time the object is enabled, it stops and restarts a timer by method name, so a pooled
 * object that is reused gets a fresh countdown. After duration seconds the object returns itself
 * to GameObjectPool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDestoryEffect : MonoBehaviour
{
    public float duration = 1f;

    void OnEnable()
    {
        Func<IEnumerator> destoryFunc = CheckAutoDestory;
        StopCoroutine(destoryFunc.Method.Name);
        StartCoroutine(destoryFunc.Method.Name);
    }

    IEnumerator CheckAutoDestory()
    {
        yield return new WaitForSeconds(duration);
        GameObjectPool.Destroy(gameObject);
    }
}
