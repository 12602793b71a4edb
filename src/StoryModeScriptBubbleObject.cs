using UnityEngine;

public class StoryModeScriptBubbleObject : MonoBehaviour 
{
    public UISprite spritePortrait;
    public UILabel labelScript;

    /// <summary>
    /// Null until Initiate runs, and cleared again in OnDestroy.
    /// </summary>
    public Transform trs { get; protected set; }
    public bool isShow { get; protected set; }

    /// <summary>
    /// Must be called before anything reads trs.
    /// </summary>
    public void Initiate(Vector3 p)
    {
        trs = transform;
        trs.localPosition = p;
    }

    /// <summary>
    /// isShow tracks the visibility set through ShowScriptBubble and Hide.
    /// </summary>
    public void ShowScriptBubble(string portraitSpriteName, string script)
    {
        spritePortrait.spriteName = portraitSpriteName;
        labelScript.text = script;
        gameObject.SetActive(true);
        isShow = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isShow = false;
    }

    private void OnDestroy()
    {
        trs = null;
    }
}
