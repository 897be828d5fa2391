/*
 * Renders text from a glyph atlas as a single mesh that is rebuilt every frame. Awake parses the
 * glyph rectangles from an XML TextAsset into a character table keyed by char. Start then derives
 * the pixel-perfect scale that every draw call multiplies its size by. During a frame, callers
 * queue text through the DrawString and DrawWrappedString overloads; each request becomes a
 * BitmapFontString and adds its length to a running character count. LateUpdate turns the whole
 * queue into quads, uploads them to the mesh and empties the queue, so text must be queued again
 * on every frame it should stay visible.
 */
using TALVOTRA;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One glyph's atlas rectangle in normalized texture coordinates, with the origin measured from the
/// top edge, plus the four quad UVs derived from it at parse time. A codePoint of '\0' marks a
/// glyph that was never given a code.
/// </summary>
public class BitmapFontCharacter
{
    public char codePoint;
    public Vector2 topLeftOrigin, size;
    /// <summary>
    /// Corner UVs in the order top-left, bottom-left, top-right, bottom-right, matching the vertex
    /// order UpdateMesh writes for each quad.
    /// </summary>
    public Vector2[] UV;

    public BitmapFontCharacter()
    {
        codePoint = '\0';
        topLeftOrigin = new Vector2();
        size = new Vector2();
        UV = new Vector2[4];
    }
}

/// <summary>
/// One queued draw request, captured with the settings current at the time of the call; UpdateMesh
/// reads it in LateUpdate and it is discarded afterwards.
/// </summary>
public class BitmapFontString
{
    /// <summary>
    /// Per-character colors, one entry per character of str; null means every character uses color
    /// or the gradient.
    /// </summary>
    private Color[] m_ColorGuide;

    public string str;
    public Vector3 position;
    /// <summary>
    /// DrawString has already multiplied this by the pixel-perfect scale, so UpdateMesh uses it
    /// directly as the glyph height in world units.
    /// </summary>
    public float size;
    public BitmapFontHorizontalAlignment hAlign;
    public BitmapFontVerticalAlignment vAlign;
    public Color color, color2;
    public BitmapFontGradient gradient;
    public bool useFixedWidth;
    public float fixedWidth;
    public bool useSecondaryUV;

    public BitmapFontString(string s, Vector3 p, float sz, BitmapFontHorizontalAlignment ha, BitmapFontVerticalAlignment va, Color c, Color c2, BitmapFontGradient grad)
    {
        str = s;
        position = p;
        size = sz;
        hAlign = ha;
        vAlign = va;
        color = c;
        color2 = c2;
        gradient = grad;
        useFixedWidth = false;
        fixedWidth = 0.0f;
        useSecondaryUV = false;
    }
    
    /// <summary>
    /// A null assignment, or one whose length differs from str, is ignored and the previous guide
    /// stays; str must therefore be final before a guide is assigned.
    /// </summary>
    public Color[] ColorGuide
    {
        get { return m_ColorGuide; }
        set { 
            if(str != null && value != null && value.Length == str.Length) {
                m_ColorGuide = value;
            }
        }
    }
}

public class BitmapFont : MonoBehaviour
{
    /// <summary>
    /// Awake applies this to the material only when it differs from 3000, Unity's Transparent queue
    /// value.
    /// </summary>
    public int renderQueue = 3000;
    public Material material;
    public TextAsset fontData;
    
    private MeshFilter m_MeshFilter;
    private MeshRenderer m_MeshRenderer;
    private Mesh m_Mesh;

    /// <summary>
    /// Maps each char, boxed as the key, to its BitmapFontCharacter; filled once in Awake.
    /// </summary>
    private Hashtable m_CharacterTable;
    private List<BitmapFontString> m_StringTable;

    /// <summary>
    /// Total characters across m_StringTable; UpdateMesh sizes its vertex, UV, color and index
    /// arrays from it, so it must grow in step with every request added.
    /// </summary>
    private int m_CharsToDraw;
    
    /// <summary>
    /// Stays 1 from Awake until Start runs, so strings queued before Start are not scaled up.
    /// </summary>
    private float m_PixelPerfectScale;
    public float PixelPerfectScale
    {
        get { return m_PixelPerfectScale; }
    }
    
    private float m_GlobalScale;
    
    private float m_CommonSize;
    private BitmapFontHorizontalAlignment m_CommonHAlign;
    private BitmapFontVerticalAlignment m_CommonVAlign;
    private Color m_CommonColor;
    private Color m_SecondColor;
    private BitmapFontGradient m_CommonGradient;
    private bool m_UseFixedWidth;
    private float m_FixedWidth;
    private bool m_EnableSecondaryUV;
    
    /// <summary>
    /// Converts a caller-facing size into the world-unit height DrawString will actually use, e.g.
    /// size 0.5 with a scale of 64 gives 32.
    /// </summary>
    public float GetAdjustedSize(float size)
    {
        return size * m_PixelPerfectScale;
    }

    /// <summary>
    /// Sets up the renderer and per-instance defaults, then parses the font so the character table
    /// exists before Start measures the space glyph.
    /// </summary>
    void Awake()
    {
        if(material == null)
        {
        }
        if(fontData == null)
        {
        }
        if(renderQueue != 3000) {
            material.renderQueue = renderQueue;
        }

        // The components are added and then fetched by type name; the mesh taken from the filter
        // is the one rebuilt every LateUpdate.
        gameObject.AddComponent("MeshFilter");
        gameObject.AddComponent("MeshRenderer");
        m_MeshFilter = GetComponent("MeshFilter") as MeshFilter;
        m_MeshRenderer = GetComponent("MeshRenderer") as MeshRenderer;
        
        m_MeshRenderer.renderer.material = material;
        
        m_Mesh = m_MeshFilter.mesh;
        
        m_PixelPerfectScale = 1;
        m_GlobalScale = 1;
        m_CommonSize = 1;
        
        m_CommonHAlign = BitmapFontHorizontalAlignment.Left;
        m_CommonVAlign = BitmapFontVerticalAlignment.Top;
        m_CommonColor = Color.white;
        m_SecondColor = m_CommonColor;
        m_CommonGradient = BitmapFontGradient.None;
        m_UseFixedWidth = false;
        m_FixedWidth = 0.0f;
        
        m_CharacterTable = new Hashtable();
        m_StringTable = new List<BitmapFontString>();
        
        m_CharsToDraw = 0;
        
        // ParseFont consumes the reader over fontData to its end.
        XMLReader reader = new XMLReader(ref fontData);
        ParseFont(ref reader);
    }
    
    /// <summary>
    /// Measures the space glyph, so the font data needs a ' ' entry for the scale to be non-zero.
    /// </summary>
    void Start()
    {
        // Texture height is known
        float textureHeight = material.mainTexture.height;
        // Screen height is known
        float screenHeight = Screen.height;
        // Get pixels per units from orthographicSize
        float ppu = Camera.mainCamera.orthographicSize * 2.0f;
        
        // Find the appropriate font size for iOS pixel perfection-- full size
        float iOSDeviceFontSize = GetCharHeight(' ') * textureHeight;
        float globalUnitsPerPixel = screenHeight / ppu;
        m_PixelPerfectScale = iOSDeviceFontSize / globalUnitsPerPixel;
        // The scale that takes effect is the space glyph's height in texels times two: a space
        // height of 0.0625 on a 512-texel texture gives 32 texels and a scale of 64.
        m_PixelPerfectScale = iOSDeviceFontSize * 2.0f;
    }
    
    /// <summary>
    /// The default size, alignment, color and gradient used by the short DrawString overloads;
    /// changing them affects only requests queued afterwards.
    /// </summary>
    public float size
    {
        get{ return m_CommonSize; }
        set{ m_CommonSize = value; }
    }
    
    public float globalScale
    {
        get{ return m_GlobalScale; }
        set{ m_GlobalScale = value; }
    }
    
    public BitmapFontHorizontalAlignment hAlign
    {
        get{ return m_CommonHAlign; }
        set{ m_CommonHAlign = value; }
    }
    
    public BitmapFontVerticalAlignment vAlign
    {
        get{ return m_CommonVAlign; }
        set{ m_CommonVAlign = value; }
    }
    
    /// <summary>
    /// Setting a single color also copies it to the second color and turns the gradient off, so for
    /// a gradient set both colors with SetColor and then set gradient.
    /// </summary>
    public Color color
    {
        get{ return m_CommonColor; }
        set{ 
            m_CommonColor = value;
            m_SecondColor = m_CommonColor;
            m_CommonGradient = BitmapFontGradient.None;
        }
    }
    
    public Color color2
    {
        get{ return m_SecondColor; }
    }
    
    public BitmapFontGradient gradient
    {
        get{ return m_CommonGradient; }
        set{ m_CommonGradient = value; }
    }
    
    /// <summary>
    /// Sets both colors without touching the gradient, unlike the color setter.
    /// </summary>
    public void SetColor(Color c1, Color c2)
    {
        m_CommonColor = c1;
        m_SecondColor = c2;
    }
    
    /// <summary>
    /// When on, UpdateMesh fills uv2 with each quad's unit-square corners; when off, uv2 stays all
    /// zero.
    /// </summary>
    public bool enableSecondaryUV
    {
        get{ return m_EnableSecondaryUV; }
        set{ m_EnableSecondaryUV = value; }
    }
    
    // Parse the file
    private void ParseFont(ref XMLReader reader)
    {
        // Scans for each font element and hands the reader to ParseCharacter, which reads on past
        // the matching end tag; Hashtable.Add throws if two glyphs share a code point.
        while(reader.Read()) {
            XmlNodeType nodeType = reader.NodeType;
            if(nodeType == XmlNodeType.Element) {
                if(reader.Name == "font") {
                    BitmapFontCharacter chr = ParseCharacter(ref reader);
                    if(chr != null) {
                        m_CharacterTable.Add(chr.codePoint, chr);
                    }
                }
            }
        }
    }
    
    // Parse a font character and enter it into the font's character table
    private BitmapFontCharacter ParseCharacter(ref XMLReader reader)
    {
        // Fields start at zero, so a missing child element leaves that coordinate or size at 0.
        BitmapFontCharacter character = new BitmapFontCharacter();
        
        while(reader.Read()) {
            switch(reader.NodeType) {
                case XmlNodeType.Element:
                    if(reader.Name == "code") {
                        // Advances onto the element's text node, whose Value holds the number.
                        reader.Read();
                        // The code is parsed as an unsigned decimal integer and cast to char.
                        character.codePoint = (char)(uint.Parse(reader.Value));
                    }
                    else if(reader.Name == "x") {
                        reader.Read();
                        // Coordinates are parsed with the invariant culture so a '.' decimal
                        // separator works regardless of the device locale.
                        character.topLeftOrigin.x = (float)(double.Parse(reader.Value, CultureInfo.InvariantCulture));
                    }
                    else if(reader.Name == "y") {
                        reader.Read();
                        character.topLeftOrigin.y = (float)(double.Parse(reader.Value, CultureInfo.InvariantCulture));
                    }
                    else if(reader.Name == "w") {
                        reader.Read();
                        character.size.x = (float)(double.Parse(reader.Value, CultureInfo.InvariantCulture));
                    }
                    else if(reader.Name == "h") {
                        reader.Read();
                        character.size.y = (float)(double.Parse(reader.Value, CultureInfo.InvariantCulture));
                    }
                    break;
                case XmlNodeType.EndElement:
                    // Atlas y is measured from the top while UV v runs up from the bottom, hence 1
                    // - y. Example: x 0.1, y 0.2, w 0.05, h 0.1 gives top-left (0.1, 0.8),
                    // bottom-left (0.1, 0.7), top-right (0.15, 0.8) and bottom-right (0.15, 0.7).
                    if(reader.Name == "font")
                    {
                        // When font is done, prepare the font data for display
                        character.UV[0][0] = character.topLeftOrigin.x;
                        character.UV[0][1] = 1.0f - character.topLeftOrigin.y;
                        
                        character.UV[1][0] = character.topLeftOrigin.x;
                        character.UV[1][1] = 1.0f - character.topLeftOrigin.y - character.size.y;
                        
                        character.UV[2][0] = character.topLeftOrigin.x + character.size.x;
                        character.UV[2][1] = 1.0f - character.topLeftOrigin.y;
                        
                        character.UV[3][0] = character.topLeftOrigin.x + character.size.x;
                        character.UV[3][1] = 1.0f - character.topLeftOrigin.y - character.size.y;

                        // The glyph is returned only when it has a code; otherwise this loop keeps
                        // reading the following elements into the same object.
                        if(character.codePoint != '\0') {
                            return character;
                        }
                    }
                    break;
                default: break;
            }
        }
        
        // Reached when the input ends before the loop returns; the partly read glyph is kept only
        // if it has a code, and null tells ParseFont to skip it.
        if(character.codePoint != '\0') {
            return character;
        }
        return null;
    }
    
    /// <summary>
    /// Returns the glyph's normalized atlas width, or 0 before Awake or when the char has no glyph;
    /// unlike the width-measuring helpers, there is no fallback to the space glyph.
    /// </summary>
    public float GetCharWidth(char c)
    {
        if(m_CharacterTable == null) return 0.0f;
        
        BitmapFontCharacter chr = (BitmapFontCharacter)m_CharacterTable[c];
        if(chr != null) return chr.size.x;
        return 0.0f;
    }
    
    /// <summary>
    /// Same lookup as GetCharWidth, but for the normalized height; Start and the wrapped drawing
    /// use it with ' ' as the reference line height.
    /// </summary>
    public float GetCharHeight(char c)
    {
        if(m_CharacterTable == null) return 0.0f;
        
        BitmapFontCharacter chr = (BitmapFontCharacter)m_CharacterTable[c];
        if(chr != null) return chr.size.y;
        return 0.0f;
    }
    
    /// <summary>
    /// Width one character takes up when scaled so its glyph height equals size; unknown chars
    /// measure as the space glyph, which must exist. Example: size 32, glyph height 0.05 and width
    /// 0.025 give ratio 640 and width 16; with a fixed width of 0.04 the result is 25.6.
    /// </summary>
    private float GetStringWidth(char c, float size, bool useFixedWidth, float fixedWidth)
    {
        BitmapFontCharacter chr = (BitmapFontCharacter)m_CharacterTable[c];
        if(chr == null) chr = (BitmapFontCharacter)m_CharacterTable[' '];
        

        return (size/chr.size.y)*(useFixedWidth ? fixedWidth:chr.size.x);
    }
    
    /// <summary>
    /// Sums the per-character widths of s by the same rule, so the result matches the advance
    /// UpdateMesh applies and alignment lines up with the drawn quads.
    /// </summary>
    private float GetStringWidth(string s, float size, bool useFixedWidth, float fixedWidth)
    {
        float ret = 0.0f;
        
        float sizeRatio = 1;
        
        for(int i = 0; i < s.Length; i++)
        {
            BitmapFontCharacter chr = (BitmapFontCharacter)m_CharacterTable[s[i]];
            if(chr == null) chr = (BitmapFontCharacter)m_CharacterTable[' '];
            
            sizeRatio = size/chr.size.y;
            ret += sizeRatio*(useFixedWidth ? fixedWidth:chr.size.x);
        }
        
        return ret;
    }
    
    // Set the "font fixed width" flag and fixed width value
    public void SetFixedWidth(bool useFixedWidth, float width)
    {
        // Passing false keeps the stored width, so turning fixed width back on with the
        // one-argument overload reuses it.
        m_UseFixedWidth = useFixedWidth;
        
        if(m_UseFixedWidth) {
            m_FixedWidth = width;
        }
    }
    
    /// <summary>
    /// Toggles fixed width without changing the stored width.
    /// </summary>
    public void SetFixedWidth(bool useFixedWidth)
    {
        m_UseFixedWidth = useFixedWidth;
    }
    
    /// <summary>
    /// Wraps with the default line height and per-range colors; see the full overload.
    /// </summary>
    public void DrawWrappedString(float width, string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color color, IntPair[] pairs, Color[] colors)
    {
        DrawWrappedString(width, s, position, size, hAlign, vAlign, color, false, 0.0f, pairs, colors);
    }
    
    /// <summary>
    /// Splits s into lines no wider than width, in the same units as the scaled size, and queues
    /// each line through DrawString, carrying the color ranges along. The pairs index the whole
    /// string, and AddRangesWithColors rebases them to each line. pairList and colorList get
    /// exactly one entry per line, so pairList[i] and colorList[i] line up with lines[i] when the
    /// lines are queued.
    /// </summary>
    public void DrawWrappedString(float width, string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color color, bool overrideLineHeight, float manualLineHeight, IntPair[] pairs, Color[] colors)
    {
        float realFontSize = size*m_PixelPerfectScale;
        List<string> lines = new List<string>();
        
        List<Color[]> colorList = new List<Color[]>();
        List<IntPair[]> pairList = new List<IntPair[]>();
        
        // Get last space index and length of traversed string
        int lastSpace = 0;
        // lastSpace is where the current line starts in s; lastSpaceIndex is the latest space
        // since that start, or -1 when there is none to break at.
        int lastSpaceIndex = -1;
        float sofar = 0.0f;
        
        // Go through the string, splitting it into chunks when it extends past the width
        for(int i = 0; i < s.Length; i++)
        {
            // Each character is measured at the scaled size; sofar is the running width of the
            // current line.
            sofar += GetStringWidth(s.Substring(i, 1), realFontSize, false, 0.0f);
            
            if(s[i] == ' ') {
                lastSpaceIndex = i;
            }
            else if(sofar > width) {
                // With no space to break at, the line is cut just before the current character,
                // which starts the next line. Example: width 50 with 16-wide glyphs and no spaces
                // ends line one after three characters, because the fourth brings the running
                // width to 64.
                if(lastSpaceIndex == -1)
                {
                    int charCount = i - lastSpace;
                    string ss = s.Substring(lastSpace, charCount).Trim();
                    lines.Add(ss);
                    
                    AddRangesWithColors(ss, lastSpace, pairs, pairList, colors, colorList, color);
                    
                    lastSpace = i;
                }
                else {
                    // Breaks at the last space: the line ends before it, the run of spaces is
                    // skipped, and scanning resumes with lastSpace on the first non-space
                    // character.
                    int charCount = lastSpaceIndex - lastSpace;
                    string ss = s.Substring(lastSpace, charCount).Trim();
                    lines.Add(ss);
                    
                    AddRangesWithColors(ss, lastSpace, pairs, pairList, colors, colorList, color);
                    
                    lastSpace = lastSpaceIndex;
                    lastSpaceIndex = -1;
                    i = lastSpace;
                    for(; s[i] == ' '; i++);
                    lastSpace = i;
                }
                // The width restarts at zero for the new line.
                sofar = 0.0f;
            }
            else if(s[i] == '\n')
            {
                // A newline ends the line only when the width limit was not hit on that character;
                // the newline itself is left out and the next line starts after it.
                int charCount = i - lastSpace;
                string ss = s.Substring(lastSpace, charCount).Trim();
                lines.Add(ss);
                AddRangesWithColors(ss, lastSpace, pairs, pairList, colors, colorList, color);
                
                lastSpace = i + 1;
                lastSpaceIndex = -1;
                sofar = 0.0f;
            }
        }
        
        // Add any left over letters not added to a line
        if(lastSpace < s.Length) {
            // Whatever remains after the last break becomes the final line.
            string ss = s.Substring(lastSpace).Trim();
            lines.Add(ss);
            AddRangesWithColors(ss, lastSpace, pairs, pairList, colors, colorList, color);
        }
        
        // Now draw each line
        float ratio = realFontSize/GetCharHeight(' ');
        // ratio times the space height equals realFontSize, so the default line height is the
        // scaled font size itself, e.g. 32 for size 0.5 at a scale of 64.
        float lineHeight = 0.0f;
        lineHeight = overrideLineHeight ? manualLineHeight : (ratio*(GetCharHeight(' ')));
        Vector3 newPosition = position;
        // Top stacks the lines downward from position.y.
        if(vAlign == BitmapFontVerticalAlignment.Top) {
            for (int i = 0; i < lines.Count; i++)
            {
                newPosition.y = position.y - i*lineHeight;
                // Each line is passed the unscaled size, since DrawString applies the
                // pixel-perfect scale itself.
                DrawString(lines[i], newPosition, size, hAlign, vAlign, color, pairList[i], colorList[i]);
            }
        }
        else if(vAlign == BitmapFontVerticalAlignment.Bottom) {
            // Bottom keeps the last line at position.y and stacks the earlier lines above it.
            for (int i = lines.Count-1; i >= 0; i--)
            {
                newPosition.y = position.y + (lines.Count-1-i)*lineHeight;
                DrawString(lines[i], newPosition, size, hAlign, vAlign, color, pairList[i], colorList[i]);
            }
        }
        else if(vAlign == BitmapFontVerticalAlignment.Center) {
            // Center keeps the middle of the block at position.y: three lines of height 10 land at
            // y + 10, y and y - 10.
            float totalHeight = lines.Count*lineHeight;
            for (int i = 0; i < lines.Count; i++)
            {
                newPosition.y = position.y - lineHeight/2.0f + totalHeight/2.0f - i*lineHeight;
                DrawString(lines[i], newPosition, size, hAlign, vAlign, color, pairList[i], colorList[i]);
            }
        }
    }
    
    /// <summary>
    /// Single-color request with per-range colors; the gradient is off, so UpdateMesh uses the
    /// color guide.
    /// </summary>
    public void DrawString(string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color c1, IntPair[] pairs, Color[] colors)
    {
        DrawString(s, position, size, hAlign, vAlign, c1, c1, BitmapFontGradient.None, pairs, colors);
    }
    
    /// <summary>
    /// Builds one line's per-character pair and color arrays and appends them to pairList and
    /// colorList. Every character starts as backupColor with its own pair (i, i). Each range in
    /// pairs is shifted by firstCharIndex into line-local positions, and positions accepted by the
    /// shifted range's Contains take the matching entry of colors. With no pairs or colors, null is
    /// appended to both lists so the indexes still match the lines.
    /// </summary>
    public void AddRangesWithColors(string s, int firstCharIndex, IntPair[] pairs, List<IntPair[]> pairList, Color[] colors, List<Color[]> colorList, Color backupColor)
    {
        if(pairList == null || colorList == null) return;
        if(pairs == null || colors == null) { pairList.Add(null); colorList.Add(null); return; }
        
        IntPair[] newPairs = new IntPair[s.Length];
        Color[] newColors = new Color[s.Length];
        
        for(int i = 0; i < s.Length; i++) {
            newPairs[i] = new IntPair(i, i);
            newColors[i] = backupColor;
        }
        
        for(int i = 0; i < pairs.Length; i++)
        {
            // Example: a range (12, 15) on a line that starts at index 10 becomes (2, 5).
            IntPair realRange = new IntPair(pairs[i].x - firstCharIndex, pairs[i].y - firstCharIndex);
            
            // Ranges that begin beyond the end of this line are skipped.
            if(realRange.x < s.Length)
            {
                for(int j = 0; j < s.Length; j++)
                {
                    if(realRange.Contains(j)) {
                        newColors[j] = colors[i];
                    }
                }
            }
        }
        
        pairList.Add(newPairs);
        colorList.Add(newColors);
    }

    /// <summary>
    /// Expands ranges into one color per character of s: all start as backupColor, then each pair's
    /// inclusive span, clamped to the string, takes the color at the same index. Returns null when
    /// pairs or colors is null or there are more pairs than colors, and the request then falls back
    /// to its plain color. Example: for s of length 5, pair (3, 9) with red paints indexes 3 and 4
    /// red.
    /// </summary>
    public Color[] GetColorGuide(string s, IntPair[] pairs, Color[] colors, Color backupColor)
    { 
        if(pairs != null && colors != null &&
           pairs.Length <= colors.Length)
        {
            Color[] newColors = new Color[s.Length];
            for(int i = 0; i < s.Length; i++) {
                newColors[i] = backupColor;
            }
            
            int start, end;
            
            for(int i = 0, j = 0; i < pairs.Length; i++, j++)
            {
                start = pairs[i].x;
                end = pairs[i].y;
                
                if(start < 0) start = 0;
                if(end >= s.Length) end = s.Length-1;
                
                for(int k = start; k <= end; k++)
                {
                    newColors[k] = colors[j];
                }
            }
            
            return newColors;
        }
        return null;
    }
    
    /// <summary>
    /// Queues a request with a color guide built from pairs and colors; the character count grows
    /// by the string's length so UpdateMesh's arrays have room for it. The size is scaled here, not
    /// at mesh build time.
    /// </summary>
    public void DrawString(string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color c1, Color c2, BitmapFontGradient grad, IntPair[] pairs, Color[] colors)
    {
        float realFontSize = size*m_PixelPerfectScale;
        m_CharsToDraw += s.Length;
        BitmapFontString bfs = new BitmapFontString(s, position, realFontSize, hAlign, vAlign, c1, c2, grad);
        
        Color[] prim = GetColorGuide(s, pairs, colors, c1);
        bfs.ColorGuide = prim;
        bfs.useFixedWidth = m_UseFixedWidth;
        // The stored fixed width is copied only when fixed width is on; otherwise the request
        // keeps 0.
        if(m_UseFixedWidth) {
            bfs.fixedWidth = m_FixedWidth;
        }
        bfs.useSecondaryUV = m_EnableSecondaryUV;
        
        m_StringTable.Add(bfs);
    }
    
    // Draw a string on screen
    public void DrawString(string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color c1, Color c2, BitmapFontGradient grad)
    {
        // Same as the guided overload but without a color guide, so UpdateMesh colors every
        // character from c1 and c2 according to grad.
        float realFontSize = size*m_PixelPerfectScale;
        m_CharsToDraw += s.Length;
        BitmapFontString bfs = new BitmapFontString(s, position, realFontSize, hAlign, vAlign, c1, c2, grad);
        
        bfs.useFixedWidth = m_UseFixedWidth;
        if(m_UseFixedWidth) {
            bfs.fixedWidth = m_FixedWidth;
        }
        
        bfs.useSecondaryUV = m_EnableSecondaryUV;
        
        m_StringTable.Add(bfs);
    }
    
    /// <summary>
    /// Solid color with the gradient off.
    /// </summary>
    public void DrawString(string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color color)
    {
        DrawString(s, position, size, hAlign, vAlign, color, color, BitmapFontGradient.None);
    }
    
    /// <summary>
    /// Uses the font-wide defaults set through size, hAlign, vAlign, color, SetColor and gradient.
    /// </summary>
    public void DrawString(string s, Vector3 position)
    {
        DrawString(s,position, m_CommonSize, m_CommonHAlign, m_CommonVAlign, m_CommonColor, m_SecondColor, m_CommonGradient);
    }
    
    public void DrawString(string s, Vector3 position, float size)
    {
        DrawString(s,position, size, m_CommonHAlign, m_CommonVAlign, m_CommonColor, m_SecondColor, m_CommonGradient);
    }
    
    public void DrawString(string s, Vector3 position, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign)
    {
        DrawString(s,position, m_CommonSize, hAlign, vAlign, m_CommonColor, m_SecondColor, m_CommonGradient);
    }
    
    public void DrawString(string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign)
    {
        DrawString(s,position, size, hAlign, vAlign, m_CommonColor, m_SecondColor, m_CommonGradient);
    }
    
    /// <summary>
    /// Default line height and a single color.
    /// </summary>
    public void DrawWrappedString(float width, string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color color)
    {
        DrawWrappedString(width, s, position, size, hAlign, vAlign, color, false, 0.0f);
    }
    
    /// <summary>
    /// Same wrapping and line placement as the colored overload, without color ranges; each line is
    /// queued with a single color.
    /// </summary>
    public void DrawWrappedString(float width, string s, Vector3 position, float size, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign, Color color, bool overrideLineHeight, float manualLineHeight)
    {
        float realFontSize = size*m_PixelPerfectScale;
        List<string> lines = new List<string>();
        
        // Get last space index and length of traversed string
        int lastSpace = 0;
        int lastSpaceIndex = -1;
        float sofar = 0.0f;
        
        // Go through the string, splitting it into chunks when it extends past the width
        for(int i = 0; i < s.Length; i++)
        {
            // The single-char overload gives the same width as the one-character string the
            // colored overload measures.
            sofar += GetStringWidth(s[i], realFontSize, false, 0.0f);
            
            if(s[i] == ' ') {
                lastSpaceIndex = i;
            }
            else if(sofar > width) {
                if(lastSpaceIndex == -1)
                {
                    string ss = s.Substring(lastSpace, i-lastSpace).Trim();
                    lines.Add(ss);
                    lastSpace = i;
                }
                else {
                    string ss = s.Substring(lastSpace, lastSpaceIndex-lastSpace).Trim();
                    lines.Add(ss);
                    lastSpace = lastSpaceIndex;
                    lastSpaceIndex = -1;
                    i = lastSpace;
                    for(; s[i] == ' '; i++);
                    lastSpace = i;
                }
                sofar = 0.0f;
            }
            else if(s[i] == '\n')
            {
                string ss = s.Substring(lastSpace, i-lastSpace).Trim();
                lines.Add(ss);
                lastSpace = i + 1;
                lastSpaceIndex = -1;
                sofar = 0.0f;
            }
        }
        
        // Add any left over letters not added to a line
        if(lastSpace < s.Length) {
            string ss = s.Substring(lastSpace).Trim();
            lines.Add(ss);
        }
        
        // Now draw each line
        float ratio = realFontSize/GetCharHeight(' ');
        float lineHeight = 0.0f;
        if(overrideLineHeight) {
            lineHeight = manualLineHeight;
        }
        else {
            lineHeight = ratio*(GetCharHeight(' '));
        }
        Vector3 newPosition = position;
        if(vAlign == BitmapFontVerticalAlignment.Top) {
            for (int i = 0; i < lines.Count; i++)
            {
                newPosition.y = position.y - i*lineHeight;
                DrawString(lines[i], newPosition, size, hAlign, vAlign, color);
            }
        }
        else if(vAlign == BitmapFontVerticalAlignment.Bottom) {
            for (int i = lines.Count-1; i >= 0; i--)
            {
                newPosition.y = position.y + (lines.Count-1-i)*lineHeight;
                DrawString(lines[i], newPosition, size, hAlign, vAlign, color);
            }
        }
        else if(vAlign == BitmapFontVerticalAlignment.Center) {
            float totalHeight = lines.Count*lineHeight;
            for (int i = 0; i < lines.Count; i++)
            {
                newPosition.y = position.y - lineHeight/2.0f + totalHeight/2.0f - i*lineHeight;
                DrawString(lines[i], newPosition, size, hAlign, vAlign, color);
            }
        }
    }
    
    /// <summary>
    /// Rebuilds the mesh from scratch: every queued character becomes a quad of four vertices and
    /// two triangles. Each quad is written at the running index byCharCount, which is shared across
    /// all strings so quads from different requests never overlap in the arrays.
    /// </summary>
    private void UpdateMesh()
    {
        // Clearing first lets the new, possibly shorter vertex arrays be assigned without the old
        // triangle indices pointing past them.
        m_Mesh.Clear();
        
        Vector3[] vertices = new Vector3[m_CharsToDraw*4];
        Vector2[] uv = new Vector2[vertices.Length];
        // uv2 stays zero for requests without secondary UVs.
        Vector2[] uv2 = new Vector2[vertices.Length];
        Color[] colors = new Color[vertices.Length];
        int[] triangles = new int[6*m_CharsToDraw];
        
        // Fill the mesh with data
        int byCharCount = 0;
        
        if(m_StringTable != null) {
            foreach(BitmapFontString bfs in m_StringTable)
            {
                float startx = 0.0f, starty = 0.0f, startz = 0.0f;
                float startsize = bfs.size;
                
                // startx is the left edge of the first glyph: Center shifts it left by half the
                // measured width, Right by the full width.
                switch(bfs.hAlign)
                {
                    case BitmapFontHorizontalAlignment.Left: startx = bfs.position.x; break;
                    case BitmapFontHorizontalAlignment.Center:
                    {
                        float width = GetStringWidth(bfs.str, startsize, bfs.useFixedWidth, bfs.fixedWidth);
                        startx = bfs.position.x - width/2.0f;
                    } break;
                    case BitmapFontHorizontalAlignment.Right:
                    {
                        float width = GetStringWidth(bfs.str, startsize, bfs.useFixedWidth, bfs.fixedWidth);
                        startx = bfs.position.x - width;
                    } break;
                    default: break;
                }
                // starty is the top edge of the glyphs, and each quad spans down by size from
                // there. Top puts the top at position.y, Center the middle and Bottom the bottom;
                // for example, size 32 at y 0 with Bottom spans from 32 down to 0.
                switch(bfs.vAlign)
                {
                    case BitmapFontVerticalAlignment.Top: starty = bfs.position.y; break;
                    case BitmapFontVerticalAlignment.Center: starty = bfs.position.y + startsize/2.0f; break;
                    case BitmapFontVerticalAlignment.Bottom: starty = bfs.position.y + startsize; break;
                    default: break;
                }
                startz = bfs.position.z;
                
                float letterOffset = 0.0f;
                float sizeRatio = 1;
                float widthAdjust = 0.0f;
                float charSize = 0.0f;
                char c = '\0';
                int firstVert, firstIndex;
                BitmapFontCharacter chr = null;
                for(int i = 0; i < bfs.str.Length; i++)
                {
                    c = bfs.str[i];
                    firstVert = 4*byCharCount;
                    firstIndex = 6*byCharCount;
                    chr = (BitmapFontCharacter)m_CharacterTable[c];
                    if(chr == null) chr = (BitmapFontCharacter)m_CharacterTable[' '];
                    // sizeRatio scales the glyph so its height equals the request size; charSize
                    // is the glyph's scaled width.
                    sizeRatio = bfs.size/chr.size.y;
                    charSize = sizeRatio*chr.size.x;
                    // With fixed width, widthAdjust is the gap between the cell and the glyph, and
                    // half of it goes before the glyph to center it. Example: ratio 640, glyph
                    // width 0.025 (16) and fixed width 0.04 (25.6) give an adjust of 9.6, a 4.8
                    // offset and an advance of 25.6.
                    widthAdjust = bfs.useFixedWidth ? (sizeRatio*bfs.fixedWidth) - charSize : 0.0f;
                    
                    // Build the vertices
                    vertices[firstVert] = new Vector3(startx+letterOffset+widthAdjust/2.0f, starty, startz);
                    // The vertices of each quad run top-left, bottom-left, top-right,
                    // bottom-right, paired with UV[0..3]; uv2 gives those corners (0,1), (0,0),
                    // (1,1), (1,0).
                    uv[firstVert] = chr.UV[0];
                    if(bfs.useSecondaryUV) {
                        uv2[firstVert] = Vector2.up;
                    }
                    
                    vertices[firstVert+1] = new Vector3(startx+letterOffset+widthAdjust/2.0f, starty-bfs.size, startz);
                    uv[firstVert+1] = chr.UV[1];
                    if(bfs.useSecondaryUV) {
                        uv2[firstVert+1] = Vector2.zero;
                    }
                    
                    vertices[firstVert+2] = new Vector3(startx+letterOffset+widthAdjust/2.0f + charSize, starty, startz);
                    uv[firstVert+2] = chr.UV[2];
                    if(bfs.useSecondaryUV) {
                        uv2[firstVert+2] = Vector2.one;
                    }

                    vertices[firstVert+3] = new Vector3(startx+letterOffset+widthAdjust/2.0f + charSize, starty-bfs.size, startz);
                    uv[firstVert+3] = chr.UV[3];
                    if(bfs.useSecondaryUV) {
                        uv2[firstVert+3] = Vector2.right;
                    }
                    
                    // Colors
                    if(bfs.gradient == BitmapFontGradient.None) {
                        // Without a gradient, each quad takes one color: from the color guide when
                        // one was accepted, else the request color.
                        if(bfs.ColorGuide != null) {
                            colors[firstVert] = bfs.ColorGuide[i];
                            colors[firstVert+1] = bfs.ColorGuide[i];
                            colors[firstVert+2] = bfs.ColorGuide[i];
                            colors[firstVert+3] = bfs.ColorGuide[i];
                        }
                        else {
                            colors[firstVert] = bfs.color;
                            colors[firstVert+1] = bfs.color;
                            colors[firstVert+2] = bfs.color;
                            colors[firstVert+3] = bfs.color;
                        }
                    }
                    else if(bfs.gradient == BitmapFontGradient.Vertical)
                    {
                        // Vertical: the top vertices take color, the bottom vertices color2.
                        colors[firstVert] = bfs.color;
                        colors[firstVert+1] = bfs.color2;
                        colors[firstVert+2] = bfs.color;
                        colors[firstVert+3] = bfs.color2;
                    }
                    else if(bfs.gradient == BitmapFontGradient.Horizontal)
                    {
                        // Horizontal: the left vertices take color, the right vertices color2.
                        colors[firstVert] = bfs.color;
                        colors[firstVert+1] = bfs.color;
                        colors[firstVert+2] = bfs.color2;
                        colors[firstVert+3] = bfs.color2;
                    }
                    
                    // Build the triangles
                    triangles[firstIndex] = firstVert;
                    // Triangles (0, 2, 1) and (2, 3, 1) of the quad run clockwise when viewed with
                    // x right and y up, the winding Unity renders as front-facing.
                    triangles[firstIndex+1] = firstVert+2;
                    triangles[firstIndex+2] = firstVert+1;
                    triangles[firstIndex+3] = firstVert+2;
                    triangles[firstIndex+4] = firstVert+3;
                    triangles[firstIndex+5] = firstVert+1;
                    
                    // Adjust position by character width
                    letterOffset += charSize+widthAdjust;
                    
                    // Increment characters drawn
                    byCharCount++;
                }
            }
        }
        // Set new mesh data
        m_Mesh.vertices = vertices;
        m_Mesh.uv = uv;
        m_Mesh.uv2 = uv2;
        m_Mesh.colors = colors;
        // Triangles are assigned last, after the vertex arrays they index are in place.
        m_Mesh.triangles = triangles;
    }
    
    /// <summary>
    /// Runs after all Update calls, so text queued in Update this frame is in the mesh; clearing
    /// afterwards means a string queued once shows for a single frame.
    /// </summary>
    void LateUpdate()
    {
        // Draw latest mesh
        UpdateMesh();
        // The queue and the count are reset together, so the next frame's arrays are sized only
        // for that frame's requests.
        m_StringTable.Clear();
        m_CharsToDraw = 0;
    }
}
