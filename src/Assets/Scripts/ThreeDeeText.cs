/*
 * Shows a string through a TextMesh loaded from one of three font prefabs chosen by m_FontType.
 * The mesh is parented under this object with an identity local transform and a centered anchor.
 * Start builds the mesh when none is assigned and then writes the text; when m_Localize is set the
 * text is cleared instead of showing m_String. The last* fields record the font, string and
 * localize values that were last applied.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ThreeDeeText : MonoBehaviour
{
    public enum FontType
    {
        BIG_BIMBO,
        KITSU,
        SINGLE_SLEEVE
    };
    public FontType m_FontType = FontType.BIG_BIMBO;
    public bool m_Localize = false;

    [HideInInspector]
    public TextMesh m_TextMesh;
    public string m_String = string.Empty;

    string lastString;
    FontType lastFontType;
    bool lastLocalize;

    void Start()
    {
        // Recorded before Build runs, so Build loads a mesh only because m_TextMesh is null, not
        // because the font changed.
        lastFontType = m_FontType;

        if (m_TextMesh == null)
        {
            Build();
        }

        lastString = m_String;
        TrySetText();
    }

    void Build()
    {
        if (lastFontType != m_FontType || m_TextMesh == null)
        {
            if (m_TextMesh != null)
            {
                // The old mesh object is destroyed so that switching fonts does not leave a second
                // text mesh behind.
                Destroy(m_TextMesh.gameObject);
                m_TextMesh = null;
            }

            GameObject meshObj = null;

            switch (m_FontType)
            {
                case FontType.BIG_BIMBO:
                    RuntimeLoad.AsGameObject(GlobalDefines.BIG_BIMBO_MESH, out meshObj, true);
                    break;
                case FontType.KITSU:
                    RuntimeLoad.AsGameObject(GlobalDefines.KITSU_MESH, out meshObj, true);
                    break;
                case FontType.SINGLE_SLEEVE:
                    RuntimeLoad.AsGameObject(GlobalDefines.SINGLE_SLEEVE_MESH, out meshObj, true);
                    break;
            }

            if (meshObj != null)
            {
                m_TextMesh = meshObj.GetComponent<TextMesh>();
                m_TextMesh.transform.parent = transform;
                m_TextMesh.transform.localPosition = Vector3.zero;
                m_TextMesh.transform.localRotation = Quaternion.identity;
                m_TextMesh.transform.localScale = Vector3.one;
                m_TextMesh.anchor = TextAnchor.MiddleCenter;
            }
            
            lastFontType = m_FontType;
        }
    }

    public void TrySetText()
    {
        if (m_Localize)
        {
            // With localization on, the text is left empty here and m_String is ignored.
            m_TextMesh.text = string.Empty;
        }
        else
        {
            m_TextMesh.text = m_String;
        }

        lastLocalize = m_Localize;
        lastString = m_String;
    }
}
