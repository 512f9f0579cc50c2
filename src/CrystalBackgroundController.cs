/*
 * Makes a CanvasGroup glow for a set time and then settle back. StartGlow fades the group's alpha
 * to glowAlpha with SelfCareUtil.FadeCanvas, tints every glow image toward glowColor and starts a
 * timer. In the Glow state, Update counts that timer down, then fades the alpha to baseAlpha over
 * FADE_OUT_TIME and the tints back to white over four times as long. Enabling the object snaps the
 * alpha to baseAlpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class                                   CrystalBackgroundController : MonoBehaviour
{
    /* Crystal Game Object */
    [Header("Game")]
    public GameObject                          crystalGameObject                   = null;

    /* Background Glow */
    [Header("Background Glow")]
    [SerializeField] private List<Image>       glowImages                          = new List<Image>();
    /// <summary>
    /// The alpha the group rests at; each StartGlow call replaces it, so later enables use the last
    /// value.
    /// </summary>
    private float                              baseAlpha                           = 0.1f;
    private float                              glowAlpha                           = 0.67f;

    /* Debug */
    [Header("Debug")]
    [SerializeField] private State             state;


    public static float                        FADE_OUT_TIME                       = 0.5f;
    private float                              glowTimer                           = 0f;


    public enum State
    {
        Idle,
        Glow
    }


    /* Background Glow */
    public void                                StartGlow                           (float glowTime, Color glowColor, float glowAlpha, float baseAlpha)
    {
        /* Set vars */
        this.glowAlpha = glowAlpha;
        this.baseAlpha = baseAlpha;

        /* Fade in */
        StartCoroutine(SelfCareUtil.FadeCanvas(GetComponent<CanvasGroup>(), GetComponent<CanvasGroup>().alpha, glowAlpha, glowTime, false));
        // The timer equals the fade-in duration, so the fade-out starts as soon as the fade-in
        // ends, with no hold at full glow.
        glowTimer = glowTime;

        /* Set glow colors */
        for (int i = 0; i < glowImages.Count; ++i)
        {
            glowImages[i].CrossFadeColor(glowColor, glowTime, false, false);
        }
        state = CrystalBackgroundController.State.Glow;
    }

    private void                               OnEnable                            ()
    {
        gameObject.GetComponent<CanvasGroup>().alpha = baseAlpha;
        state = CrystalBackgroundController.State.Idle;
    }
    /// <summary>
    /// Dropping back to Idle means a glow interrupted by disabling never runs its fade-back;
    /// OnEnable resets the alpha instead.
    /// </summary>
    private void                               OnDisable                           ()
    {
        state = CrystalBackgroundController.State.Idle;
    }

    private void                               Update                              ()
    {
        switch (state)
        {
            case State.Idle:
                break;
            case State.Glow:
                UpdateGlow();
                break;
        }
    }
    private void                               UpdateGlow                          ()
    {
        glowTimer -= Time.deltaTime;
        if (glowTimer <= 0)
        {
            /* Fade out */
            StartCoroutine(SelfCareUtil.FadeCanvas(GetComponent<CanvasGroup>(), GetComponent<CanvasGroup>().alpha, baseAlpha, FADE_OUT_TIME, false));
            
            /* Set back colors */
            for (int i = 0; i < glowImages.Count; ++i)
            {
                glowImages[i].CrossFadeColor(Color.white, 4f * FADE_OUT_TIME, false, false);
            }

            state = CrystalBackgroundController.State.Idle;
        }
    }
}
