using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will serialize & deserialize color data
/// </summary>
public sealed class ColorData {
    #region Locals

    const int MAX_COLORS = 5;

    const float COLOR_MAX = 255f;

    /// <summary>
    /// Per-slot alpha used by FixedArrayFromString; needs at least MAX_COLORS entries. The middle
    /// slot is opaque and the outer slots are nearly transparent.
    /// </summary>
    static readonly float[] Alphas = {
		0.04f,
		0.71f,
		1.00f,
		0.71f,
		0.04f
	};

    #endregion

    #region Packing / Unpacking

    /// <summary>
    /// Converts an array of colors to a packed string
    /// pack_format: rrggbb|rrggbb|...
    /// </summary>
    public static string PackArray(Color[] cData) {
        // A null array gives an empty string, and so does an empty array.
        if (cData == null) {
            return string.Empty;
        }
        String pColors = String.Empty;
        for (int i = 0; i < cData.Length; i++) {
            pColors += Pack(cData[i]);
            // The bar goes only between entries, so two colors give "ff0000|00ff00" with no
            // trailing separator.
            if (i < (cData.Length - 1))
                pColors += "|";
        }
        return pColors;
    }

    /// <summary>
    /// This method returns a fixed array of five colors from packed data
    /// </summary>
    public static Color[] FixedArrayFromString(String s) {
        List<Color> cList = new List<Color>();
        List<Color> rList = null;
        // s must not be null. A segment that fails to parse becomes white.
        string[] pList = s.Split('|');
        foreach (string cData in pList) {
            cList.Add(Unpack(cData));
        }
        // Expand the data as needed
        if (cList.Count == 1) {  // Single color from the list - repeat that for every color
            rList = new List<Color>{
				cList[0],
				cList[0],
				cList[0],
				cList[0],
				cList[0]
			};
        }
        else if (cList.Count == 3) { // assume that a 3 color data indicates the wing and 2 band colors, add duplicates to fill out
            // Three colors fill the five slots as 0,0,1,2,2.
            rList = new List<Color>{
				cList[0],cList[0],cList[1],
				cList[2],cList[2]
			};
        }
        else if (cList.Count == 5) { // unexpanded color data with all 5 colors already set
            rList = new List<Color>(cList);
        }
        else { // some unknown case, output all whites
            rList = new List<Color>{
				Color.white,Color.white,Color.white,
				Color.white,Color.white
			};
        }
        // Set the alpha values for each color accordingly
        for (int i = 0; i < MAX_COLORS; i++) {
            Color c = rList[i];
            c.a = Alphas[i];
            rList[i] = c;
        }
        return rList.ToArray();
    }
	
	/// <summary>
    /// This method returns an array of colors from packed data
    /// </summary>
    public static Color[] DynArrayFromString(String s) {
        List<Color> cList = new List<Color>();
        string[] pList = s.Split('|');
        foreach (string cData in pList) {
            cList.Add(Unpack(cData));
        }
        return cList.ToArray();
    }

    /// <summary>
    /// Unpack a color using a hexidecimal string (eg:ffffff)
    /// </summary>
    /// <remarks>
    /// Correspondence of color code and color
    /// 
    /// 
    /// FF6600   255 102 0 
    /// 00FF00   0 255 0    
    /// FF22CC   255 34 204
    /// FFFFFF   255 255 255        
    /// 000000   0 0 0             
    /// E628A6   230 40 166
    /// </remarks>
    public static Color Unpack(String s) {
        int rgb = -1;
        try {
            // Parsing throws on empty or non-hex text or an int overflow, and the catch turns that
            // into white. For example, "ff6600" gives 0xFF6600.
            rgb = Convert.ToInt32(s, 16);
            Color c = Unpack(rgb);
            return c;
        }
        catch (Exception) { }
        return Color.white;
    }

    /// <summary>
    /// Unpack a color using an int
    /// </summary>
    public static Color Unpack(int rgb) {
        // Convert the color code to RGB form.
        byte r = (byte)((rgb & 0xff0000) >> 16); 
        byte g = (byte)((rgb & 0x00ff00) >> 8);
        byte b = (byte)(rgb & 0x0000ff);
        // 0xFF6600 gives r=255, g=102, b=0, which is (1, 0.4, 0). Bits above the low 24 are masked
        // off, and alpha is always 1.
        Color unPackedC = new Color(r / COLOR_MAX, g / COLOR_MAX, b / COLOR_MAX, 1f);

        return unPackedC;
    }

    /// <summary>
    /// Packs a color into a hexadecimal string
    /// </summary>
    public static string Pack(Color c) {
        // Clamping keeps out-of-range channels from wrapping in the byte cast. For example, 0.4 *
        // 255 = 102 gives "66".
        byte r = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255);
        byte g = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255);
        byte b = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255);
        // Output is always lowercase, so a round trip through Unpack loses any uppercase input.
        String s = string.Format("{0:x2}{1:x2}{2:x2}", r, g, b);

        return s;
    }

    #endregion

}
