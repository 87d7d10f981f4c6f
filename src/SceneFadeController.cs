/*
 * Fades a covering panel by changing its CanvasGroup alpha by 0.04 each frame, then calls an
 * optional callback. FadeIn starts at 0.9, reaches 0 after 23 frames and hides the panel. FadeOut
 * rises from 0 to 1 over 25 frames and leaves the panel shown, so a scene load in the callback
 * happens behind a full cover. Awake must have run first, since it looks up the CanvasGroup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneFadeController : MonoBehaviour
{

    public GameObject fadePanel;

    private CanvasGroup fadeCanvasGroup;

    private float fadeStep = 0.04f;

    private void Awake()
    {
        fadeCanvasGroup = fadePanel.GetComponent<CanvasGroup>();
    }

    public void FadeIn(System.Action callback)
    {
        StartCoroutine(FadeInAnim(callback));
    }

    public void FadeOut(System.Action callback)
    {
        StartCoroutine(FadeOutAnim(callback));
    }

    private IEnumerator FadeInAnim(System.Action callback)
    {

        // The clamps keep the value in 0–1 when the steps do not land exactly on the end.
        fadeCanvasGroup.alpha = 0.9f;

        fadePanel.SetActive(true);

        while (fadeCanvasGroup.alpha > 0)
        {

            fadeCanvasGroup.alpha -= fadeStep;

            if (fadeCanvasGroup.alpha < 0)
            {
                fadeCanvasGroup.alpha = 0;
            }

            yield return null;
        }

        fadePanel.SetActive(false);

        if (null != callback)
        {
            callback();
        }

    }

    private IEnumerator FadeOutAnim(System.Action callback)
    {

        fadeCanvasGroup.alpha = 0;
        fadePanel.SetActive(true);

        while (fadeCanvasGroup.alpha < 1)
        {
            fadeCanvasGroup.alpha += fadeStep;

            if (fadeCanvasGroup.alpha > 1)
            {
                fadeCanvasGroup.alpha = 1;
            }

            yield return null;
        }

        if (null != callback)
        {
            callback();
        }

    }

}
