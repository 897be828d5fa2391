/*
 * Holds the sprites of a framed tab, its corners, edges and background, plus a separate glow frame
 * collected in groupGlow, and animates that glow when it gains or loses focus. MogaFadeIn and
 * MogaFadeOut only set flags and restart the timeline; MogaFadeUpdate, called once per frame,
 * applies the scale pop and the hiding. DeInit removes each non-null sprite from its manager and
 * clears all references.
 */
using UnityEngine;

public class SpriteTab
{
    public Sprite TopLeft;
    public Sprite Top;
    public Sprite TopRight;
    public Sprite Left;
    public Sprite Right;
    public Sprite BottomLeft;
    public Sprite BottomRight;
    public Sprite BG;
    public Sprite TopLeftGlow;
    public Sprite TopGlow;
    public Sprite TopRightGlow;
    public Sprite LeftGlow;
    public Sprite RightGlow;
    public Sprite BottomLeftGlow;
    public Sprite BottomRightGlow;
    public Sprite BottomGlow;
    public SpriteGroup groupGlow;
    
    /// <summary>
    /// The glow's current scale relative to its reset size, kept in step with groupGlow so each
    /// frame applies only the change.
    /// </summary>
    private float scaleFade = 1.0f;
    private bool fadein = false;
    private bool fadeout = false;

    private float timelineFade = 0.0f;
    /// <summary>
    /// Fade-in timing: 0.1 s up to the peak, then 0.09 s back down, ending at 0.19 s.
    /// </summary>
    private static float MOGA_FADEIN_PEAK_RISE_TIME = 0.1f;
    private static float MOGA_FADEIN_STABLE_RISE_TIME = MOGA_FADEIN_PEAK_RISE_TIME + 0.09f;
    private static float MOGA_FADEOUT_TIME = 0.1f;
    
    private static float MOGA_FADE_EQUILIBRIUM = 1.0f;
    private static float MOGA_FADEIN_PEAK_RISE_VALUE = 1.3f;
    private static float MOGA_FADEIN_STABLE_VALUE = 1.0f;

    public SpriteTab()
    {
        Clear();
    }
    private void Clear()
    {
        TopLeft = Top = TopRight = Left = Right = BottomLeft = BottomRight = BG = null;
        TopLeftGlow = TopGlow = TopRightGlow = LeftGlow = RightGlow = BottomLeftGlow = BottomRightGlow = BottomGlow = null;
    }
    /// <summary>
    /// Only the frame and background sprites; glow visibility goes through MogaHideAnimGlow.
    /// </summary>
    public void Hide(bool hidden)
    {
        if (TopLeft != null) TopLeft.hidden = hidden;
        if (Top != null) Top.hidden = hidden;
        if (TopRight != null) TopRight.hidden = hidden;
        if (Left != null) Left.hidden = hidden;
        if (Right != null) Right.hidden = hidden;
        if (BottomLeft != null) BottomLeft.hidden = hidden;
        if (BottomRight != null) BottomRight.hidden = hidden;
        if (BG != null) BG.hidden = hidden;
    }
    public void DeInit()
    {
        if (TopLeft != null) TopLeft.manager.RemoveSprite(TopLeft);
        if (Top != null) Top.manager.RemoveSprite(Top);
        if (TopRight != null) TopRight.manager.RemoveSprite(TopRight);
        if (Left != null) Left.manager.RemoveSprite(Left);
        if (Right != null) Right.manager.RemoveSprite(Right);
        if (BottomLeft != null) BottomLeft.manager.RemoveSprite(BottomLeft);
        if (BottomRight != null) BottomRight.manager.RemoveSprite(BottomRight);
        if (BG != null) BG.manager.RemoveSprite(BG);

        if (TopLeftGlow != null) TopLeftGlow.manager.RemoveSprite(TopLeftGlow);
        if (TopGlow != null) TopGlow.manager.RemoveSprite(TopGlow);
        if (TopRightGlow != null) TopRightGlow.manager.RemoveSprite(TopRightGlow);
        if (LeftGlow != null) LeftGlow.manager.RemoveSprite(LeftGlow);
        if (RightGlow != null) RightGlow.manager.RemoveSprite(RightGlow);
        if (BottomLeftGlow != null) BottomLeftGlow.manager.RemoveSprite(BottomLeftGlow);
        if (BottomRightGlow != null) BottomRightGlow.manager.RemoveSprite(BottomRightGlow);
        if (BottomGlow != null) BottomGlow.manager.RemoveSprite(BottomGlow);

        Clear();
    }
    /// <summary>
    /// Resets the group scale and scaleFade together so later relative scaling starts from 1.0.
    /// </summary>
    public void MogaHideAnimGlow (bool hidden)
    {
        if (groupGlow != null)
        {
            groupGlow.ResetScale(SpriteManager.SPRITE_PLANE.XY);
            scaleFade = MOGA_FADE_EQUILIBRIUM;
            groupGlow.SetHidden(hidden);
        }
    }
    public void MogaFadeIn ()
    {
        fadein = true;
        fadeout = false;
        timelineFade = 0.0f;
        MogaHideAnimGlow (false);
    }
    public void MogaFadeOut ()
    {
        fadein = false;
        fadeout = true;
        timelineFade = 0.0f;
    }
    /// <summary>
    /// Fade-in rises linearly from 1.0 to 1.3 over the first 0.1 s, then falls back to 1.0 by 0.19
    /// s: at 0.05 s the span is 0.5, giving 1.15, and at 0.145 s it is 1.15 again on the way down.
    /// </summary>
    public void MogaFadeUpdate ()
    {
        float lastScaleFade = scaleFade;

        if (fadein)
        {
            if (timelineFade < MOGA_FADEIN_PEAK_RISE_TIME)
            {
                float span = (timelineFade) / (MOGA_FADEIN_PEAK_RISE_TIME);
                scaleFade = MOGA_FADE_EQUILIBRIUM + (MOGA_FADEIN_PEAK_RISE_VALUE - MOGA_FADE_EQUILIBRIUM) * span;
            }
            else if (timelineFade < MOGA_FADEIN_STABLE_RISE_TIME)
            {
                float span = (timelineFade - MOGA_FADEIN_PEAK_RISE_TIME) / (MOGA_FADEIN_STABLE_RISE_TIME - MOGA_FADEIN_PEAK_RISE_TIME);
                scaleFade = MOGA_FADEIN_PEAK_RISE_VALUE + (MOGA_FADEIN_STABLE_VALUE - MOGA_FADEIN_PEAK_RISE_VALUE) * span;
            }
            else
            {
                scaleFade = MOGA_FADEIN_STABLE_VALUE;
                fadein = false;
            }

            if (scaleFade != lastScaleFade)
            {
                // The group is scaled by the ratio of new to previous value, so the steps compound
                // to scaleFade: going from 1.15 to 1.3 scales by about 1.13.
                groupGlow.Scale(scaleFade/lastScaleFade, SpriteManager.SPRITE_PLANE.XY);
            }
        }
        // Fade-out hides the glow at once on the next update rather than animating it.
        if (fadeout)
        {
            fadeout = false;
            MogaHideAnimGlow(true);
        }

        // Time advances after the step, so the first update after MogaFadeIn sees 0 s and leaves
        // the scale at 1.0.
        timelineFade += Time.deltaTime;
    }
}
