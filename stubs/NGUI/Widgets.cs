// Stand-in for NGUI's widgets (global namespace, as in NGUI 3.x): UIRect, UIWidget, UIBasicSprite,
// UISprite, UITexture, UI2DSprite, UILabel, UIAtlas, UIFont. They keep what is set on them (text,
// color, alpha, sprite, atlas, texture, size, depth, fill); drawing and layout calls do nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>The nearest UIRect above this one in the hierarchy.</summary>
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                    return rect;
            }
            return null;
        }
    }

    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    private Color mColor = Color.white;
    private Texture mTexture;
    private int mWidth = 100;
    private int mHeight = 100;
    private int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }

    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public virtual Shader shader { get; set; }

    public virtual void MakePixelPerfect() { }
    public void CheckLayer() { }

    /// <summary>The widget's rectangle around its own centre (the drawn size is not measured).</summary>
    public Bounds CalculateBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(mWidth, mHeight, 0f));
    }
}

public abstract class UIBasicSprite : UIWidget
{
    private float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
}

public class UITexture : UIBasicSprite
{
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
    }

    private string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public UIFont bitmapFont { get; set; }
    public int fontSize { get; set; }
    public Effect effectStyle { get; set; }
    public Color effectColor { get; set; }
    public Vector2 effectDistance { get; set; }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
