using UnityEngine;
using System.Collections.Generic;
using DefineBuddy;
using Prime31;

/// <summary>
/// Ranking card showing rank, points, name and a 3D character with three equipped parts.
/// </summary>
public class RankCardState : MonoBehaviour
{
    public UISprite m_spriteRoot;
    public UILabel m_ranking;
    public UILabel m_textRanking;
    public UILabel m_point;
    public UILabel m_userName;
    public UILabel m_userLevel;
    public UITexture m_texPhoto;
    public UISprite m_selCharacter;
    public UITexture m_backImage;
    public UISprite m_poinImage;

    public Vector3 m_curPos;
    public Vector3 m_prePos;

    public PlayMakerFSM m_fsm;

    public List<Material> m_listMat = new List<Material>();
    public List<Vector3> m_listPosition = new List<Vector3>();

    public CharacterSource m_charSource;


    /// <summary>
    /// Write only; sets the number and its ordinal suffix. Anything above 3 gets "TH", including 21
    /// or 22.
    /// </summary>
    public int m_nRank
    {
        set
        {
            switch (value)
            {
                case 1:
                    {
                        m_textRanking.text = "ST";
                    }
                    break;
                case 2:
                    {
                        m_textRanking.text = "ND";
                    }
                    break;
                case 3:
                    {
                        m_textRanking.text = "RD";
                    }
                    break;
                default:
                    {
                        m_textRanking.text = "TH";
                    }
                    break;
            }
            m_ranking.text = value.ToString();
        }
    }

    public string m_characterId;
    public int parts1, parts2, parts3;
    public bool m_bLoaded;

	/// <summary>
	/// Copies this card's texts and photo to another card and gives it its own clone of this card's
	/// character.
	/// </summary>
	public void ToInstantiate(RankCardState state, int rank)
	{
        if (state == null)
        {
            DebugLog.w("Warning. RankCardState is null");
            return;
        }

        state.m_ranking.text = rank.ToString();
        state.m_point.text = this.m_point.text;
        state.m_userName.text = this.m_userName.text;
        state.m_texPhoto.mainTexture = this.m_texPhoto.mainTexture;
        state.m_nRank = rank;

        // Loads this card's character first if needed; an unknown m_characterId leaves
        // m_charSource null and the Instantiate below throws.
        if (m_charSource == null)
        {
            LoadCharacter(this.transform.parent);
        }

        GameObject obj = Instantiate(m_charSource.gameObject) as GameObject;
        state.m_charSource = obj.GetComponent<CharacterSource>();
        obj.transform.localRotation = state.transform.localRotation;
        obj.transform.parent = state.transform;
        obj.transform.localScale = Vector3.one * 1.0f;
        // Characters sit 50 units below the card centre in every loader.
        obj.transform.localPosition = Vector3.zero + Vector3.down * 50.0f;

        state.m_charSource.StopAnimation();
        state.m_charSource.aniObj.cullingType = AnimationCullingType.BasedOnRenderers;
        state.m_charSource.PlayAnimation(AniType.MoveUp_UI.ToString());
	}

    /// <summary>
    /// Marks loaded before checking the id, so an unknown id is never retried; the Transform
    /// overload sets the flag only after success.
    /// </summary>
    public void LoadCharacter()
    {
        if (m_bLoaded)
        {
            return;
        }

        m_bLoaded = true;

        m_listMat.Clear();
        m_listPosition.Clear();

        if (!SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(m_characterId))
        {
            return;
        }

        CharacterSourceMng.CharacterResourceInfo info = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[m_characterId];

        m_charSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(m_characterId);
        GameObject obj = m_charSource.gameObject;
        obj.transform.localRotation = this.transform.localRotation;
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one * 1.0f;
        obj.transform.localPosition = Vector3.zero + Vector3.down * 50.0f;

        // m_characterId must be a numeric key from 10000 upward; it indexes
        // DefineCharacter.m_listCharacter after subtracting 10000.
        int characterIndex = System.Convert.ToInt32(m_characterId);
        int nIndex = characterIndex - 10000;

        // Slots 0 to 2 of the character's part types take parts1 to parts3 in that order.
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[0].name, parts1, -1);
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[1].name, parts2, -1);
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[2].name, parts3, -1);

        m_charSource.PlayAnimation(AniType.MoveUp_UI.ToString());

        Material mat = Resources.Load("Materials/nguiCullOn", typeof(Material)) as Material;
        // Draws the character 1000 depth levels above the card root so it renders over the card
        // sprites.
        int nDepth = m_spriteRoot.depth + 1000;
        m_charSource.SetUIDepth(nDepth);
    }

    /// <summary>
    /// Replays the intro animation only when a hidden card is shown, not when an active card is
    /// shown again.
    /// </summary>
    public void Activate(bool flag)
    {
        if (flag == true && this.gameObject.activeSelf == false)
        {
            this.gameObject.SetActive(flag);
            if (m_charSource != null)
            {
                m_charSource.StopAnimation();
                m_charSource.PlayAnimation( AniType.MoveUp_UI.ToString() );
            }
        }
        else
        {
            this.gameObject.SetActive(flag);
        }
    }

    public void LoadCharacter(Transform parent)
    {
        if (m_bLoaded)
        {
            return;
        }

        m_listMat.Clear();
        m_listPosition.Clear();

        if (!SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(m_characterId))
        {
            return;
        }

        CharacterSourceMng.CharacterResourceInfo info = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[m_characterId];

        m_charSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(m_characterId);
        GameObject obj = m_charSource.gameObject;
        obj.transform.localRotation = this.transform.localRotation;
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one * 1.0f;
        obj.transform.localPosition = Vector3.zero + Vector3.down * 50.0f;

        int characterIndex = System.Convert.ToInt32(m_characterId);
        int nIndex = characterIndex - 10000;

        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[0].name, parts1, -1);
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[1].name, parts2, -1);
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[2].name, parts3, -1);

        m_charSource.PlayAnimation(AniType.MoveUp_UI.ToString());

        int nDepth = m_spriteRoot.depth + 1000;
        m_charSource.SetUIDepth(nDepth);
        m_bLoaded = true;
    }

    /// <summary>
    /// Clones an existing character object instead of looking one up by id; parts are not equipped
    /// here.
    /// </summary>
    public void LoadCharacter(GameObject goChar)
    {
        if (m_bLoaded)
        {
            return;
        }

        m_listMat.Clear();
        m_listPosition.Clear();

        GameObject obj = Instantiate(goChar) as GameObject;
        m_charSource = obj.GetComponent<CharacterSource>();
        obj.transform.localRotation = this.transform.localRotation;
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one * 1.0f;
        obj.transform.localPosition = Vector3.zero + Vector3.down * 50.0f;

        m_charSource.gameObject.SetActive(true);

        m_charSource.StopAnimation();
        // Animates only while renderers are visible, for the cloned UI character.
        m_charSource.aniObj.cullingType = AnimationCullingType.BasedOnRenderers;
        m_charSource.PlayAnimation(AniType.MoveUp_UI.ToString());

        int nDepth = m_spriteRoot.depth + 1000;
        m_charSource.SetUIDepth(nDepth);

        m_bLoaded = true;
    }

    void CreateUI2DSprite(SpriteRenderer spr, SpriteRootInfo info)
    {
    }

    void CharacterAnimation()
    {
        if (m_charSource != null)
        {
            m_charSource.StopAnimation();
            m_charSource.PlayAnimation( AniType.MoveUp_UI.ToString());
        }
    }
}
