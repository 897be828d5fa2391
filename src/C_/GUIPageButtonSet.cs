/*
 * Builds a horizontal row of page buttons, one per page, centered on a viewport point, and reports
 * which page the user picked. Each frame DoUpdate marks the button for the current page through
 * Current and polls only the other buttons for clicks. The Hidden, Color and RefCam properties
 * forward their values to every button. DeInit tears the buttons down and sets m_Trashing, after
 * which DoUpdate always returns -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPageButtonSet
{
    private Vector2 m_ActiveSize = Vector2.zero;
    private Vector2 m_PressedSize = Vector2.zero;
    private Vector2 m_IdleSize = Vector2.zero;
    private Vector2 m_Spacing = Vector2.zero;
    private Color m_Color = Color.white;
    private List<GUIPageButton> m_PageButtons;
    private int m_NumPages;
    private bool m_Hidden;
    private bool m_Trashing;
    private Camera m_RefCam;
    private bool m_Disabled;

    /// <summary>
    /// Only element 1 of each data array, taken as the size, is read directly; the arrays are
    /// passed whole to NNAIGUI.AddPageButton.
    /// </summary>
    public GUIPageButtonSet(Transform parent, SpriteManager sm, int nPageButtons, Vector2 viewportCoords, Vector2 scale, Vector2 psSpacing, float zDepth, Vector2[] activeData, Vector2[] pressedData, Vector2[] idleData)
    {
        this.m_PageButtons = new List<GUIPageButton>(nPageButtons);
        this.m_NumPages = nPageButtons;
        this.m_ActiveSize = activeData[1];
        this.m_PressedSize = pressedData[1];
        this.m_IdleSize = idleData[1];
        this.m_Spacing = psSpacing;
        // Half the distance between the first and last button centers, in pixels. Example: three
        // buttons 20 px wide at scale 1 with 10 px spacing give 1 × 30 = 30.
        float halfRowWidth = (nPageButtons - 1) / 2f * (psSpacing.x + activeData[1].x * scale.x);
        for (int index = 0; index < this.m_NumPages; ++index)
        {
            // Pixel offsets are divided by the screen width to become viewport fractions. With the
            // example above and a 320 px screen, the centers land at x − 0.09375, x and x +
            // 0.09375.
            Vector2 centerOnScreen = new Vector2(viewportCoords.x - halfRowWidth / GameManager.instance.ScreenSize.x + index * (activeData[1].x * scale.x + psSpacing.x) / GameManager.instance.ScreenSize.x, viewportCoords.y);
            GUIPageButton guiPageButton = NNAIGUI.AddPageButton(parent, sm, string.Format("Page #{0} button", index), scale, centerOnScreen, zDepth, activeData, pressedData, idleData);
            // m_RefCam is still null at this point, so each button falls back to
            // NNAIGUI.FindGUICamera in Start unless RefCam is assigned first.
            guiPageButton.RefCam = this.m_RefCam;
            // The padding only matters if the button derives its touch size from its pixel size in
            // Start.
            guiPageButton.TouchPadding = psSpacing;
            this.m_PageButtons.Add(guiPageButton);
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
        set
        {
            if (this.m_Hidden == value)
                return;
            if (this.m_PageButtons != null)
            {
                foreach (GUIPageButton pageButton in this.m_PageButtons)
                    pageButton.SetHidden(value);
            }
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

    public Vector2 PressedSize
    {
        get
        {
            return this.m_PressedSize;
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
            this.m_PageButtons.ForEach(pb => pb.SetSpriteColor(value));
            this.m_Color = value;
        }
    }

    public Camera RefCam
    {
        get
        {
            return this.m_RefCam;
        }
        set
        {
            this.m_RefCam = value;
            if (this.m_PageButtons == null || this.m_PageButtons.Count <= 0)
                return;
            this.m_PageButtons.ForEach(pb =>
            {
                if (pb == null)
                    return;
                pb.RefCam = this.m_RefCam;
            });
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
        if (this.m_PageButtons != null)
        {
            this.m_PageButtons.ForEach(o =>
            {
                if (o == null)
                    return;
                o.DeInit();
            });
            this.m_PageButtons.Clear();
        }
        this.m_PageButtons = null;
        this.m_Trashing = true;
    }

    public int DoUpdate(int currentPage)
    {
        return this.DoUpdate(currentPage, false);
    }

    /// <summary>
    /// Returns the index of the first non-current button clicked this frame, or -1. With forced
    /// set, it refreshes the Current flags even when Disabled but never polls input.
    /// </summary>
    public int DoUpdate(int currentPage, bool forced)
    {
        if (this.m_Trashing || !forced && this.m_Disabled)
            return -1;
        int pageIndex = 0;
        foreach (GUIPageButton pageButton in this.m_PageButtons)
        {
            if (pageButton != null)
            {
                pageButton.Current = pageIndex == currentPage;
                // Clicked is evaluated before the popup check, so a click made while an alert
                // popup is open is consumed and dropped. An early return leaves the Current flags
                // of later buttons unchanged for this frame.
                if (!forced && !pageButton.Current && GUIPageButton.Clicked(pageButton) && (LevelSelectMenu.instance == null || !LevelSelectMenu.instance.InAlertPopup))
                    return pageIndex;
            }
            // The index advances over null entries too, so page numbers stay aligned with list
            // positions.
            ++pageIndex;
        }
        return -1;
    }
}
