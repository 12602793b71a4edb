using UnityEngine;
using DefineBuddy;

/// <summary>
/// Holds references for one part card in the popup; layout is set in the inspector.
/// </summary>
public class PartsCardState : MonoBehaviour
{
    public UILabel m_name;
    public Transform m_pointParts;
    public GameObject m_objParts = null;
    public UISprite m_spriteParts;
    public UISprite m_spriteEarnCard;
    public UISprite m_spriteBuyCard;
    public UISprite m_spriteEquipCard;
    public UISprite m_spriteBuyPanel;
    public UISprite m_spriteCoin;
    public UILabel m_labelCoins;
    public UILabel m_labelBuyCoins;
    public UISprite m_spriteBack;
    public UISprite m_spriteBuy;
    public Vector3 m_curPos;
    public Vector3 m_prePos;

    void Start()
    {
        // Names are shown in upper case whatever the label was set to.
        m_name.text = m_name.text.ToUpper();
    }

    void Update() 
    {
    }
}
