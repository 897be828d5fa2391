/*
 * Lays out a horizontal row of page indicators as plain sprites, with an active and an idle sprite
 * at each position, and shows the active one only for the current page. Positions are computed in
 * the same units as centerOffset, without dividing by the screen size. DoUpdate does the per-frame
 * switching. DeInit removes every sprite and sets m_Trashing so later updates do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPageSpriteSet
{
    private Vector2 m_ActiveSize = Vector2.zero;
    private Vector2 m_IdleSize = Vector2.zero;
    private Vector2 m_Spacing = Vector2.zero;
    private Color m_Color = Color.white;
    private List<Sprite> m_ActiveSprites;
    private List<Sprite> m_IdleSprites;
    private SpriteManager m_SM;
    private int m_NumPages;
    private bool m_Hidden;
    private bool m_Trashing;
    private bool m_Disabled;

    public GUIPageSpriteSet(Transform parent, SpriteManager sm, int nPages, Vector2 centerOffset, Vector2 scale, Vector2 psSpacing, float zDepth, Vector2[] activeData, Vector2[] idleData)
    {
        this.m_SM = sm;
        this.m_ActiveSprites = new List<Sprite>(nPages);
        this.m_IdleSprites = new List<Sprite>(nPages);
        this.m_NumPages = nPages;
        this.m_ActiveSize = activeData[1];
        this.m_IdleSize = idleData[1];
        this.m_Spacing = psSpacing;
        // Same spacing as the button row: half the span between the first and last centers, for
        // example 30 for three 20-unit sprites at scale 1 with 10 spacing.
        float halfRowWidth = (nPages - 1) / 2f * (psSpacing.x + activeData[1].x * scale.x);
        for (int index = 0; index < this.m_NumPages; ++index)
        {
            Vector2 position = new Vector2(centerOffset.x - halfRowWidth + index * (activeData[1].x * scale.x + psSpacing.x), centerOffset.y);
            Sprite activeSprite = NNAIGUI.AddSprite(string.Format("Page Sprite #{0} [ACTIVE]", index), this.m_SM, parent.gameObject, activeData, position, false);
            // Active sprites start hidden and idle ones visible until DoUpdate picks a page.
            activeSprite.hidden = true;
            this.m_ActiveSprites.Add(activeSprite);
            Sprite idleSprite = NNAIGUI.AddSprite(string.Format("Page Sprite #{0} [IDLE]", index), this.m_SM, parent.gameObject, idleData, position, false);
            this.m_IdleSprites.Add(idleSprite);
        }
        this.m_Hidden = false;
    }

    public int NumPages
    {
        get
        {
            return this.m_NumPages;
        }
    }

    public bool Hidden
    {
        get
        {
            return this.m_Hidden;
        }
        // Active sprites are hidden in both directions, so un-hiding shows only idle indicators
        // until the next DoUpdate.
        set
        {
            if (this.m_Hidden == value)
                return;
            this.m_ActiveSprites.ForEach(s => this.m_SM.HideSprite(s));
            this.m_IdleSprites.ForEach(s => { if (value) this.m_SM.HideSprite(s); else this.m_SM.ShowSprite(s); });
            this.m_Hidden = value;
        }
    }

    public Vector2 ActiveSize
    {
        get
        {
            return this.m_ActiveSize;
        }
    }

    public Vector2 IdleSize
    {
        get
        {
            return this.m_IdleSize;
        }
    }

    public Vector2 Spacing
    {
        get
        {
            return this.m_Spacing;
        }
    }

    public Color Color
    {
        get
        {
            return this.m_Color;
        }
        set
        {
            if (!(this.m_Color != value))
                return;
            this.m_ActiveSprites.ForEach(s => s.SetColor(value));
            this.m_IdleSprites.ForEach(s => s.SetColor(value));
            this.m_Color = value;
        }
    }

    public bool Disabled
    {
        get
        {
            return this.m_Disabled;
        }
        set
        {
            this.m_Disabled = value;
        }
    }

    public void DeInit()
    {
        if (this.m_ActiveSprites != null)
        {
            this.m_ActiveSprites.ForEach(s =>
            {
                if (this.m_SM == null || s == null)
                    return;
                this.m_SM.RemoveSprite(s);
            });
            this.m_ActiveSprites.Clear();
        }
        this.m_ActiveSprites = null;
        if (this.m_IdleSprites != null)
        {
            this.m_IdleSprites.ForEach(s =>
            {
                if (this.m_SM == null || s == null)
                    return;
                this.m_SM.RemoveSprite(s);
            });
            this.m_IdleSprites.Clear();
        }
        this.m_IdleSprites = null;
        this.m_Trashing = true;
    }

    public void DoUpdate(int currentPage)
    {
        this.DoUpdate(currentPage, false);
    }

    /// <summary>
    /// m_Trashing is checked first, so the lists that DeInit nulled are never touched. A page past
    /// the end leaves the display unchanged. Hidden is not consulted, so a call while hidden shows
    /// sprites again.
    /// </summary>
    public void DoUpdate(int currentPage, bool forced)
    {
        if (this.m_Trashing || !forced && this.m_Disabled || currentPage >= this.m_ActiveSprites.Count)
            return;
        this.m_SM.ShowSprite(this.m_ActiveSprites[currentPage]);
        // Every active sprite other than the current one is hidden, and every idle sprite other
        // than the current one is shown, so exactly the current slot shows its active form.
        this.m_ActiveSprites.FindAll(s => s != this.m_ActiveSprites[currentPage]).ForEach(s => this.m_SM.HideSprite(s));
        this.m_SM.HideSprite(this.m_IdleSprites[currentPage]);
        this.m_IdleSprites.FindAll(s => s != this.m_IdleSprites[currentPage]).ForEach(s => this.m_SM.ShowSprite(s));
    }
}
