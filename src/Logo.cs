/*
 * Fades this object's material out once on start by lowering alpha 0.01 per frame.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class Logo : MonoBehaviour
{
    public virtual void Start()
    {
        StartCoroutine(Fade());
    }

    public virtual void Update()
    {
    }

    public virtual IEnumerator Fade()
    {
        float alphaValue = 1;

        // About a hundred frames pass from alpha 1 down to 0, so the fade's length depends on
        // frame rate.
        while (alphaValue >= 0)
        {
            Color color = GetComponent<Renderer>().material.color;
            color.a = alphaValue;
            GetComponent<Renderer>().material.color = color;
            yield return null;
            alphaValue -= 0.01f;
        }
    }
}
