// Stand-in for NGUI (not available for this build): the widgets, which keep their values (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
    public float alpha
    {
        get { return color.a; }
        set { var c = color; c.a = value; color = c; }
    }
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public int depth { get; set; }
    public Material material { get; set; }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>
    /// Does nothing here; NGUI sizes the widget to the pixel size of its sprite or texture.
    /// </summary>
    public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
    public Color effectColor { get; set; } = Color.black;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
    public Vector4 border { get; set; }
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public Material spriteMaterial { get; set; }

    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
    public void MarkAsChanged() { }
}

public class UISpriteData
{
    public string name;
}
