/*
 * Static helpers that size orthographic cameras and convert points between a screen-centered game
 * space, viewport coordinates and world positions. Init is called from the conversions and
 * refreshes the minimum size each time. It reads the camera dimensions from the first orthographic
 * camera it finds only once.
 */
using UnityEngine;

public class CameraSettings
{
    /// <summary>
    /// Minimum visible area in units; Init replaces it with 1024x768 or 960x640 depending on
    /// GameManager.instance.iPad.
    /// </summary>
    private static Vector2 m_MinCamSize = new Vector2(1024, 768);

    public static float cameraWidth = 1024f;
    public static float cameraHeight = 768f;

    /// <summary>
    /// Every Init call recomputes this as half the minimum height.
    /// </summary>
    public static float cameraOrthoSize = cameraHeight / 2f;

    public static Vector2 MinCamSize
    {
        get { return m_MinCamSize; }
    }

	
    private static bool m_Init = false;
    public static void Init()
    {
        if (GameManager.instance.iPad) m_MinCamSize = new Vector2(1024, 768);
        else m_MinCamSize = new Vector2(960, 640);

        cameraOrthoSize = m_MinCamSize.y / 2;

        // Width and height are read only once, and only after a main camera exists; until then
        // they keep 1024 by 768.
        if(!m_Init && Camera.mainCamera != null) {
            foreach(Camera c in Camera.allCameras) {
                if(c.isOrthoGraphic) {
                    CameraSettings.cameraHeight = c.orthographicSize * 2;
                    CameraSettings.cameraWidth = CameraSettings.cameraHeight * c.aspect;

                    m_Init = true;
                    break;

                }
            }
        }
    }

    public static void SetGUIOrthographicSize(Camera cam)
    {
        Init();
		
        // Fits whichever dimension is tighter: with a 960x640 minimum (ratio 1.5), a 4:3 aspect
        // gets an orthographic size of 360 to keep the full width, while wider screens get 320.
        if (cam.aspect <= m_MinCamSize.x / m_MinCamSize.y)
        {

            cam.orthographicSize = (m_MinCamSize.x / cam.aspect) / 2;
        }
        else
        {
            cam.orthographicSize = m_MinCamSize.y / 2;
        }

    }

    public static Vector3 GameSpaceToViewport(Vector3 point)
    {
        return GameSpaceToViewport(CoordOffset.CENTER, point);
    }

    /// <summary>
    /// Anchors other than TOPLEFT, CENTER and BOTTOMLEFT return Vector3.zero. With CENTER, (0, 0)
    /// maps to (0.5, 0.5) and x = cameraWidth / 2 maps to 1.
    /// </summary>
    public static Vector3 GameSpaceToViewport(CoordOffset anchor, Vector3 point)
    {
        Init();

        Vector3 val = Vector3.zero;

        // Map from gamespace to screenspace
        if(anchor == CoordOffset.TOPLEFT) {
            val = new Vector3(point.x/cameraWidth, 1f - point.y/cameraHeight, point.z);
        }
        else if(anchor == CoordOffset.CENTER) {
            val = new Vector3(.5f + point.x/cameraWidth, .5f + point.y/cameraHeight, point.z);
        }
        else if(anchor == CoordOffset.BOTTOMLEFT) {
            val = new Vector3(point.x/cameraWidth, point.y/cameraHeight, point.z);
        }

        return val;
    }

    public static Vector3 ViewportToScreenSpace(Vector3 point)
    {
        return ViewportToScreenSpace(point, Camera.mainCamera);
    }

    /// <summary>
    /// Returns the world position of the viewport point at depth 0, with its z replaced by point.z.
    /// </summary>
    public static Vector3 ViewportToScreenSpace(Vector3 point, Camera cam)
    {
        Vector3 val = cam.ViewportToWorldPoint(new Vector3(point.x, point.y, 0.0f));
        val.z = point.z;
        return val;
    }

    // Convert from viewport space to game space
    public static Vector3 ViewportToGameSpace(Vector3 point)
    {
        // Inverse of the CENTER mapping, except that the height comes from cameraOrthoSize rather
        // than cameraHeight.
        Vector3 val = new Vector3((point.x - 0.5f) * cameraWidth, (point.y - 0.5f) * (cameraOrthoSize * 2), point.z);
        
        return val;
    }

    /// <summary>
    /// Treats point as a position on a 320 by 480 grid: (160, 240) maps to the game space origin.
    /// </summary>
    public static Vector3 Virtual320ViewportToGameSpace(Vector3 point)
    {
        float adjustX = point.x/320.0f;
        float adjustY = point.y/480.0f;
        
        Vector3 val = new Vector3((adjustX - 0.5f) * cameraWidth, (adjustY - 0.5f) * (cameraOrthoSize * 2), point.z);
        
        return val;
    }
}
