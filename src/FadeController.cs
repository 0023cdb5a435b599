/*
 * Makes an Image pulse by fading its alpha from 0 to 1 and back for as long as the object is
 * enabled. OnEnable resets alpha to 0 and starts CoFadeIn, and each fade starts the other one when
 * it finishes. OnDisable stops both fades and leaves the image fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeController : MonoBehaviour
{
    private Image sr;
    public float fadeOutTime = 1.0f;
    public float fadeInTime = 1.0f;

    public Coroutine CoLoopFade { get; private set; }

    Coroutine coFadeOut = null;
    public Coroutine coFadeIn = null;
    IEnumerator CoFadeIn()
    {
        Color tempColor = sr.color;
        while (tempColor.a < 1.0f)
        {
            // With fadeInTime 1.0 at 60 frames per second, alpha rises about 1/60 per frame and
            // reaches 1 after about 60 frames. A fadeInTime of 0 gives infinity and ends the fade
            // in one frame.
            tempColor.a += (Time.deltaTime) / fadeInTime;
            sr.color = tempColor;
            if (tempColor.a >= 1.0f)
                tempColor.a = 1f;
            yield return null;
        }

        if (coFadeOut != null)
            StopCoroutine(coFadeOut);

        coFadeOut = StartCoroutine(CoFadeOut());
    }
    IEnumerator CoFadeOut()
    {
        Color tempColor = sr.color;
        while (tempColor.a > 0.0f)
        {
            tempColor.a -= (Time.deltaTime) / fadeOutTime;
            sr.color = tempColor;
            if (tempColor.a <= 0.0f)
                tempColor.a = 0f;
            yield return null;
        }

        if (coFadeIn != null)
            StopCoroutine(coFadeIn);

        coFadeIn = StartCoroutine(CoFadeIn());
    }

    void OnEnable()
    {
        if (sr == null)
            sr = gameObject.GetComponent<Image>();

        Color temp = sr.color; temp.a = 0f; sr.color = temp;

        if (coFadeOut != null)
            StopCoroutine(coFadeOut);
        if (coFadeIn != null)
            StopCoroutine(coFadeIn);
        coFadeIn = StartCoroutine(CoFadeIn());
    }
    private void OnDisable()
    {
        Color temp = sr.color; temp.a = 1f; sr.color = temp;

        if (coFadeOut != null)
            StopCoroutine(coFadeOut);
        if (coFadeIn != null)
            StopCoroutine(coFadeIn);
    }

}
