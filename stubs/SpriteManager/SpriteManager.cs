// Replacement of the third-party SpriteManager sprite batcher (a community Unity asset the game's files did not carry), written from the game's calls:
// a manager draws all its sprites as one mesh (one quad a visible sprite) with its material; Sprite is one quad of it, SpriteGroup scales and hides a few together.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
    public enum SPRITE_PLANE { XY }
    public enum WINDING_ORDER { CW }

    public WINDING_ORDER winding = WINDING_ORDER.CW;

    // In drawing order: a later sprite is drawn over an earlier one.
    readonly List<Sprite> sprites = new List<Sprite>();
    Material m_Material;
    MeshFilter m_Filter;
    bool m_Changed;

    public Material material
    {
        get { return m_Material; }
        set { m_Material = value; Filter(); GetComponent<MeshRenderer>().sharedMaterial = value; }
    }

    MeshFilter Filter()
    {
        if (m_Filter == null)
        {
            m_Filter = gameObject.AddComponent<MeshFilter>();
            m_Filter.sharedMesh = new Mesh { name = name };
            gameObject.AddComponent<MeshRenderer>();
        }
        return m_Filter;
    }

    // The texture area is given in pixels of the material's texture (left, top, width, height), the size in world units.
    public Sprite AddSprite(GameObject client, float width, float height, int left, int top, int pixelWidth, int pixelHeight, bool billboarded)
    {
        Texture tex = material.mainTexture;
        Vector2 lowerLeftUV = new Vector2((float)left / tex.width, (float)(tex.height - (top + pixelHeight)) / tex.height);
        Vector2 uvDimensions = new Vector2((float)pixelWidth / tex.width, (float)pixelHeight / tex.height);
        return AddSprite(client, client.name, width, height, lowerLeftUV, uvDimensions, billboarded);
    }

    public Sprite AddSprite(GameObject client, string name, float width, float height, Vector2 lowerLeftUV, Vector2 uvDimensions, bool billboarded)
    {
        Sprite s = new Sprite(this, client, name, width, height, lowerLeftUV, uvDimensions, billboarded);
        sprites.Add(s);
        Transform(s);
        return s;
    }

    public void RemoveSprite(Sprite s)
    {
        if (sprites.Remove(s)) m_Changed = true;
    }

    public void HideSprite(Sprite s) { s.m_Hidden = true; m_Changed = true; }
    public void ShowSprite(Sprite s) { s.m_Hidden = false; m_Changed = true; }

    // Places the sprite's quad again from its client's transform (after the client moved).
    public void Transform(Sprite s) { s.Place(); m_Changed = true; }

    // Takes up colours written straight into Sprite.color.
    public void UpdateColors(Sprite s) { m_Changed = true; }

    // The sprite turns its face to the main camera, every frame.
    public void SetBillboarded(Sprite s) { s.m_Billboarded = true; Transform(s); }

    // Shows only the given share (0..1) of the sprite's width, kept at its right edge, as a slider's fill.
    public void ScaleSliderFill(Sprite s, float amount) { s.m_Fill = amount; Transform(s); }

    public void MoveToFront(Sprite s) { sprites.Remove(s); sprites.Add(s); m_Changed = true; }
    public void MoveToBack(Sprite s) { sprites.Remove(s); sprites.Insert(0, s); m_Changed = true; }
    public void MoveBehind(Sprite s, Sprite other) { sprites.Remove(s); sprites.Insert(sprites.IndexOf(other), s); m_Changed = true; }
    public void MoveInfrontOf(Sprite s, Sprite other) { sprites.Remove(s); sprites.Insert(sprites.IndexOf(other) + 1, s); m_Changed = true; }

    // Orders the sprites by drawLayer (a higher layer is drawn over a lower one; equal layers keep their order).
    public void SortDrawingOrder()
    {
        List<Sprite> sorted = sprites.OrderBy(s => s.drawLayer).ToList();
        sprites.Clear();
        sprites.AddRange(sorted);
        m_Changed = true;
    }

    void LateUpdate()
    {
        foreach (Sprite s in sprites)
        {
            if (s.m_Billboarded && !s.m_Hidden) Transform(s);
        }
        if (!m_Changed) return;
        m_Changed = false;

        var verts = new List<Vector3>();
        var uvs = new List<Vector2>();
        var colors = new List<Color>();
        var tris = new List<int>();
        foreach (Sprite s in sprites)
        {
            if (s.m_Hidden) continue;
            int n = verts.Count;
            verts.AddRange(s.m_Vertices);
            uvs.AddRange(s.UVs());
            for (int i = 0; i < 4; i++) colors.Add(s.color);
            // corners top-left, bottom-left, bottom-right, top-right: clockwise as the camera sees them
            tris.AddRange(new[] { n, n + 3, n + 2, n, n + 2, n + 1 });
        }
        Mesh mesh = Filter().sharedMesh;
        mesh.Clear();
        mesh.vertices = verts.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors = colors.ToArray();
        mesh.triangles = tris.ToArray();
    }
}

public class Sprite
{
    public SpriteManager manager;
    public GameObject client;
    public string name;
    public Color color = Color.white;
    public int drawLayer;

    internal bool m_Hidden, m_Billboarded;
    internal float m_Fill = 1f;
    internal readonly Vector3[] m_Vertices = new Vector3[4];
    readonly Vector2 m_LowerLeftUV, m_UVDimensions;
    float m_Width, m_Height, m_RotationOffset;
    Vector3 m_Offset;

    internal Sprite(SpriteManager manager, GameObject client, string name, float width, float height, Vector2 lowerLeftUV, Vector2 uvDimensions, bool billboarded)
    {
        this.manager = manager;
        this.client = client;
        this.name = name;
        m_Width = width;
        m_Height = height;
        m_LowerLeftUV = lowerLeftUV;
        m_UVDimensions = uvDimensions;
        m_Billboarded = billboarded;
    }

    public float width { get { return m_Width; } }
    public float height { get { return m_Height; } }
    // Where the quad's centre sits in the client's space.
    public Vector3 offset { get { return m_Offset; } }

    public bool hidden
    {
        get { return m_Hidden; }
        set { if (value) manager.HideSprite(this); else manager.ShowSprite(this); }
    }

    // The sprites lie in the plane XY, the only one there is.
    public void SetSize(float width, float height, SpriteManager.SPRITE_PLANE plane)
    {
        m_Width = width;
        m_Height = height;
        manager.Transform(this);
    }

    public void SetOffset(Vector3 offset) { m_Offset = offset; manager.Transform(this); }

    // Turns the quad about its centre, in degrees.
    public void SetRotationOffset(float degrees) { m_RotationOffset = degrees; manager.Transform(this); }

    public void SetColor(Color c) { color = c; manager.UpdateColors(this); }

    internal void Place()
    {
        float right = m_Width * 0.5f, left = right - m_Width * m_Fill, top = m_Height * 0.5f;
        Vector3[] corners = { new Vector3(left, top), new Vector3(left, -top), new Vector3(right, -top), new Vector3(right, top) };
        Quaternion spin = Quaternion.AngleAxis(m_RotationOffset, Vector3.forward);
        Transform t = client.transform;
        Camera cam = Camera.main;
        for (int i = 0; i < 4; i++)
        {
            if (m_Billboarded && cam != null)
                m_Vertices[i] = t.TransformPoint(m_Offset) + cam.transform.rotation * Vector3.Scale(spin * corners[i], t.lossyScale);
            else
                m_Vertices[i] = t.TransformPoint(spin * corners[i] + m_Offset);
        }
    }

    internal Vector2[] UVs()
    {
        float u0 = m_LowerLeftUV.x + m_UVDimensions.x * (1f - m_Fill), u1 = m_LowerLeftUV.x + m_UVDimensions.x;
        float v0 = m_LowerLeftUV.y, v1 = m_LowerLeftUV.y + m_UVDimensions.y;
        return new[] { new Vector2(u0, v1), new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u1, v1) };
    }
}

// Sprites scaled, reset and hidden together (the glow frame of a tab): scaling grows the sizes and spreads the offsets from the group's centre.
public class SpriteGroup
{
    readonly List<Sprite> sprites = new List<Sprite>();
    readonly List<Vector2> sizes = new List<Vector2>();
    readonly List<Vector3> offsets = new List<Vector3>();
    float scale = 1f;

    public void AddSprite(Sprite s)
    {
        sprites.Add(s);
        sizes.Add(new Vector2(s.width, s.height));
        offsets.Add(s.offset);
    }

    public void Scale(float factor, SpriteManager.SPRITE_PLANE plane) { scale *= factor; Apply(plane); }
    public void ResetScale(SpriteManager.SPRITE_PLANE plane) { scale = 1f; Apply(plane); }

    public void SetHidden(bool hidden)
    {
        foreach (Sprite s in sprites) s.hidden = hidden;
    }

    void Apply(SpriteManager.SPRITE_PLANE plane)
    {
        if (sprites.Count == 0) return;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        for (int i = 0; i < sprites.Count; i++)
        {
            minX = Mathf.Min(minX, offsets[i].x - sizes[i].x * 0.5f); maxX = Mathf.Max(maxX, offsets[i].x + sizes[i].x * 0.5f);
            minY = Mathf.Min(minY, offsets[i].y - sizes[i].y * 0.5f); maxY = Mathf.Max(maxY, offsets[i].y + sizes[i].y * 0.5f);
        }
        Vector2 centre = new Vector2((minX + maxX) * 0.5f, (minY + maxY) * 0.5f);
        for (int i = 0; i < sprites.Count; i++)
        {
            Vector3 o = offsets[i];
            sprites[i].SetSize(sizes[i].x * scale, sizes[i].y * scale, plane);
            sprites[i].SetOffset(new Vector3(centre.x + (o.x - centre.x) * scale, centre.y + (o.y - centre.y) * scale, o.z));
        }
    }
}
