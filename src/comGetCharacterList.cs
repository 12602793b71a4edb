using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DefineBuddy;
using Random = UnityEngine.Random;

/// <summary>
/// Drives the figure list, the info, shop and level-up dialogs, and the server requests behind
/// buying, equipping, selecting and levelling figures.
/// </summary>
public class comGetCharacterList : MonoBehaviour
{
    public UICamera			camUIMain;
    public UICamera			camUIDialog;
    public comFigureState[]	fsmCharacterList;
    public PlayMakerFSM		fsmDialogToyInfo;
    public PlayMakerFSM		fsmDialogToyShop;
    public PlayMakerFSM		fsmDialog;
    public PlayMakerFSM		fsmChangeDialog;
    public PlayMakerFSM		fsmDialogToyLevelup;
    public UISprite			sprToyInfoExpBackground;
    public UISprite			sprToyInfoExpGuageBar;
    public UISprite			sprToyInfoFuelBackground;
    public UISprite			sprToyInfoFuelGuageBar;
    public GameObject		resPartsBox;
    public UIGrid[]			rootParts;

    public ScrollingEquipParts[] arScollViewParts;

    public GameObject goActiveLevelUp;
    public GameObject goDeactiveLevelUp;
    public UILabel labelNeedsLevelUpPrice;

    public GameObject goActiveGainFuel;
    public GameObject goDeactiveGainFuel;
    public UILabel labelNeedsGainFuelPrice;

    private Dictionary<int, comFigureState>		dicCharacter		= new Dictionary<int, comFigureState>();
    private Dictionary<int, CharacterSource>	dicCharacterSources = new Dictionary<int, CharacterSource>();
    private Dictionary<int, CharacterSource>	dicCharacterSourcesShop = new Dictionary<int, CharacterSource>();
    private Dictionary<int, comPartsBoxState>	dicPartsState		= new Dictionary<int, comPartsBoxState>();

    private int selCharacterID = 0;
    private int levelUpKey = 0;

    private int[] selPartsID = new int[3];
    private int[] equipPartsID = new int[3];

    private bool bStarted = false;
    private Vector3 vPosScroll = Vector3.zero;

    #region System

    void SearchPlayMakerFSM()
    {
        PlayMakerFSM[] searchFSMs = GetComponentsInParent<PlayMakerFSM>();
        for (int i = 0; i < searchFSMs.Length; i++)
        {
            if (searchFSMs[i].FsmName.Equals("FSM_Dialog"))
            {
                fsmDialog = searchFSMs[i];
                break;
            }
        }
    }

    void InitCharacterList()
    {
        for (int i = 0; i < fsmCharacterList.Length; i++)
        {
            int characterID = fsmCharacterList[i].fsm.FsmVariables.GetFsmInt("characterID").Value;
            string characterName = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(characterID.ToString()).m_Name;

            fsmCharacterList[i].labelHaveToyName.text = characterName;
            fsmCharacterList[i].labelDimmedToyName.text = characterName;

            dicCharacter.Add(characterID, fsmCharacterList[i]);

            fsmCharacterList[i].fsm.SendEvent("Event_StateDimmed");
        }
    }

    void InitCharacterSprites()
    {
        for (int i = 0; i < SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterCount(); i++)
        {
            DT_Shop_Character_Info characterInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i);
            LoadCharacter(dicCharacterSources, characterInfo.m_ID.ToString(), characterInfo.m_DefaultPartsID1, characterInfo.m_DefaultPartsID2, characterInfo.m_DefaultPartsID3);
            LoadCharacter(dicCharacterSourcesShop, characterInfo.m_ID.ToString(), characterInfo.m_DefaultPartsID1, characterInfo.m_DefaultPartsID2, characterInfo.m_DefaultPartsID3);
        }
    }

    /// <summary>
    /// Order matters. The figure list and the sprite copies are built before any network reply
    /// arrives, and the inventory is loaded before the character list. bStarted is set only after
    /// both requests finish, so ResetFigureInfo does nothing until then.
    /// </summary>
    IEnumerator Start()
    {
        SearchPlayMakerFSM();
        InitCharacterList();
        InitCharacterSprites();

        yield return StartCoroutine(DefineNetwork.RequestGetInventoryMessage(ConnectedInventory, CancelledInventory));
        yield return StartCoroutine(DefineNetwork.RequestGetCharacterList(ConnectedCharacterList, CancelledCharacterList));

        bStarted = true;
    }

    void ConnectedInventory(BuddyRunPacket.Response.CResponeCommon respone)
    {
        for (int i = 0; i < DefineNetwork.m_listEarnIDs.Count; i++)
        {
            int key = DefineNetwork.m_listEarnIDs[i];
            // IDs 10000 to 19999 are figures and 50000 to 99999 are parts. The offset gives the
            // list index, so 10003 marks m_listCharacter[3] and 50012 marks m_listParts[12]. An ID
            // outside both ranges is ignored.
            if (key - 10000 < 10000 && key - 10000 >= 0)
                DefineCharacter.m_listCharacter[key - 10000].earned = true;
            else if (key - 50000 < 50000 && key - 50000 >= 0)
                DefineCharacter.m_listParts[key - 50000].earned = true;
        }
    }
    
    void CancelledInventory()
    {
    }

    void SetupFigureLevel(comFigureState state)
    {
        int level = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterLevelInfo(state.levelKey.ToString()).m_Level;
        // DefineNetwork.sb is a shared builder. It is emptied right after each use so the next
        // caller starts from nothing.
        DefineNetwork.sb.AppendFormat("LEVEL : {0}", level);
        state.labelLevel.text = DefineNetwork.sb.ToString();
        DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
    }

    void SetupFigureFuel(comFigureState state)
    {
        int curFuel = DefineCharacter.GetCurrentFuel(state.characterKey, state.fuels, state.fuelUpdateTime);
        int maxFuel = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(state.characterKey.ToString()).m_MaxFuel;
        DefineNetwork.sb.AppendFormat("{0} / {1}", curFuel, maxFuel);
        state.labelFuel.text = DefineNetwork.sb.ToString();
        DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
        
        // A full or overfull tank fills the whole background. This also keeps the ratio below from
        // ever going past 100%.
        if (maxFuel <= curFuel)
        {
            state.sprFuelGaugeBar.width = state.sprFuelBackground.width;
        }
        else
        {
            // With a 200-wide background and 3 of 10 fuel, f is 30 and w is 60. A bar 4 pixels
            // wide or less is hidden rather than drawn as a sliver.
            float f = (float)curFuel / (float)maxFuel * 100.0f;
            int w = (int)(state.sprFuelBackground.width * f / 100.0f);
            if (w > 4)
            {
                state.sprFuelGaugeBar.gameObject.SetActive(true);
                state.sprFuelGaugeBar.width = w;
            }
            else
            {
                state.sprFuelGaugeBar.gameObject.SetActive(false);
            }
        }
    }
    
    void ConnectedCharacterList(BuddyRunPacket.Response.CResponeCommon respone)
    {
        try
        {
            // The owned figures' FSMs are marked; SetCheckHaveFigure reads the mark.
            foreach (int key in DefineNetwork.m_dicCharacters.Keys)
            {
                comFigureState state;
                if (dicCharacter.TryGetValue(key, out state))
                    state.fsm.FsmVariables.GetFsmBool("bHave").Value = true;
            }
        }
        catch (System.Exception exception)
        {
            Debug.LogWarning(exception);
        }
    }

    void CancelledCharacterList()
    {
    }

    void SetHaveCharacter(DT_Shop_Character_Info characterInfo)
    {
    }

    /// <summary>
    /// Does nothing for an ID that is not in the figure list.
    /// </summary>
    void SetCheckHaveFigure(int id)
    {
        comFigureState state;
        if (dicCharacter.TryGetValue(id, out state))
        {
            bool bHave = state.fsm.FsmVariables.GetFsmBool("bHave").Value;
            if (bHave)
            {
                fsmDialogToyInfo.SendEvent("Event_Have");
            }
            else
            {
                fsmDialogToyInfo.SendEvent("Event_DontHave");
            }
        }
    }

    void SetCharacterInfo(int id)
    {
        selCharacterID = id;
        fsmDialogToyInfo.gameObject.SetActive(true);

        // Mark Have Figure
        SetCheckHaveFigure(id);
        
        // Set Text
        DT_Shop_Character_Info characterInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(id.ToString());
        fsmDialogToyInfo.FsmVariables.GetFsmString("name").Value = characterInfo.m_Name;
        fsmDialogToyInfo.FsmVariables.GetFsmString("type").Value = characterInfo.m_DescriptionType;
        fsmDialogToyInfo.FsmVariables.GetFsmString("special").Value = characterInfo.m_DescriptionSpecial;
        fsmDialogToyInfo.FsmVariables.GetFsmString("story").Value = characterInfo.m_Description;
        fsmDialogToyInfo.FsmVariables.GetFsmString("iconType").Value = characterInfo.m_TypeIconName;
        fsmDialogToyInfo.FsmVariables.GetFsmString("iconSpecial").Value = characterInfo.m_SpecialIconName;
        fsmDialogToyInfo.FsmVariables.GetFsmString("icon").Value = characterInfo.m_IconFileName;
        fsmDialogToyInfo.FsmVariables.GetFsmString("hearts").Value = characterInfo.m_Heart.ToString();

        SetHaveCharacter(characterInfo);

        // Set character source
        AttachCharacterSource(fsmDialogToyInfo, dicCharacterSources, id, 1.0f, 42, 100);

        // Set Exp bar
        fsmDialogToyInfo.SendEvent("Event_Setup");
        
        // Set Shop
        SetupToyShop(id);
    }

    /// <summary>
    /// Moves one pooled figure copy under the dialog's "sourceRoot". If that copy is already shown,
    /// it returns early so it is not re-parented again. Otherwise the copy shown before is hidden,
    /// so each dialog shows only one figure. An ID with no loaded copy leaves the dialog as it is.
    /// </summary>
    void AttachCharacterSource(PlayMakerFSM dialog, Dictionary<int, CharacterSource> dic, int id, float scale = 1.0f, float downPos = 10, int depth = 100)
    {
        CharacterSource character;
        if (dic.TryGetValue(id, out character))
        {
            GameObject root = dialog.FsmVariables.GetFsmGameObject("sourceRoot").Value;
            GameObject objOut = dialog.FsmVariables.GetFsmGameObject("source").Value;
            if (objOut != null)
            {
                if (objOut == character.gameObject && character.transform.parent == root.transform && objOut.activeSelf) return;
                objOut.SetActive(false);
            }

            dialog.FsmVariables.GetFsmGameObject("source").Value = character.gameObject;

            character.gameObject.SetActive(true);
            character.transform.parent = root.transform;
            character.transform.localScale = Vector3.one * scale;
            character.transform.localPosition = Vector3.zero + Vector3.down * downPos;
            character.SetUIDepth(depth);
            character.SetUILayer(root.layer);
            character.uiRootDummy.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only owned figures have their fuel redrawn.
    /// </summary>
    void ResetFigureInfo()
    {
        // Setup Player Fuel
        if (bStarted)
        {
            for (int i = 0; i < dicCharacter.Count; i++)
            {
                comFigureState figure = dicCharacter.ElementAt(i).Value;

                // Update Fuel Have Character
                if (figure.bHave)
                {
                    SetupFigureFuel(figure);
                }
            }
        }
    }

    /// <summary>
    /// The equip request is sent only when the chosen parts differ from the cached server state.
    /// Otherwise the boxes of the parts already equipped are just marked again.
    /// </summary>
    void ResetToyInfo()
    {
        BuddyRunPacket.Response.CharInfo character;
        if (DefineNetwork.m_dicCharacters.TryGetValue(selCharacterID, out character))
        {
            if (character.ItemKey[0] != equipPartsID[0] || character.ItemKey[1] != equipPartsID[1] || character.ItemKey[2] != equipPartsID[2])
            {
                // Send Network
                StartCoroutine(DefineNetwork.RequestEquipPartsMessage(selCharacterID, equipPartsID, ConnectedPartsEquip, CancelledPartsEquip));
            }
            else
            {
                for (int j = 0; j < character.ItemKey.Length; j++)
                {
                    comPartsBoxState state;
                    if (dicPartsState.TryGetValue(character.ItemKey[j], out state))
                    {
                        state.EquipParts();
                    }
                }
            }
        }

        ResetFigureInfo();
    }

    /// <summary>
    /// Once the server accepts, the local ItemKey cache is overwritten with the new parts. The next
    /// ResetToyInfo then sees no difference and does not send again.
    /// </summary>
    void ConnectedPartsEquip(BuddyRunPacket.Response.CResponeCommon respone)
    {
        try
        {
            for (int i = 0; i < equipPartsID.Length; i++)
            {
                if (equipPartsID[i] != selPartsID[i])
                {
                    comPartsBoxState state;
                    if (dicPartsState.TryGetValue(equipPartsID[i], out state))
                    {
                        state.EquipParts();
                    }
                }
            }

            CharacterSource character;
            if (dicCharacterSources.TryGetValue(selCharacterID, out character))
            {
                EquipParts(character, selCharacterID, equipPartsID[0], equipPartsID[1], equipPartsID[2]);
            }

            BuddyRunPacket.Response.CharInfo charInfo;
            if (DefineNetwork.m_dicCharacters.TryGetValue(selCharacterID, out charInfo))
            {
                for (int i = 0; i < charInfo.ItemKey.Length; i++)
                {
                    charInfo.ItemKey[i] = equipPartsID[i];
                }
            }
        }
        catch (System.Exception exception)
        {
            Debug.LogError(exception);
        }
    }

    void CancelledPartsEquip()
    {
        Debug.LogWarning("Network failed parts equip");
    }

    void SetupToyShop(int id)
    {
        DT_Shop_Character_Info characterInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(id.ToString());
        fsmDialogToyShop.FsmVariables.GetFsmInt("characterID").Value = id;
        fsmDialogToyShop.FsmVariables.GetFsmString("name").Value = characterInfo.m_Name;
        fsmDialogToyShop.FsmVariables.GetFsmString("coins").Value = DefineNetwork.m_coins.ToString();
        fsmDialogToyShop.FsmVariables.GetFsmString("gear1").Value = characterInfo.m_NamePartType1;
        fsmDialogToyShop.FsmVariables.GetFsmString("gear2").Value = characterInfo.m_NamePartType2;
        fsmDialogToyShop.FsmVariables.GetFsmString("gear3").Value = characterInfo.m_NamePartType3;

        // Set character source
        AttachCharacterSource(fsmDialogToyShop, dicCharacterSourcesShop, id, 1.0f, 42, 500);

        CreatePartsBox(id);
    }
    
    void EquipParts(CharacterSource charSource, int id, int p1, int p2, int p3)
    {
        // Figure IDs start at 10000, so ID 10002 is list index 2. The figure must have at least
        // three part types.
        int characterIndex = id - 10000;

        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[characterIndex].listPartsTypes[0].name, p1, -1);
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[characterIndex].listPartsTypes[1].name, p2, -1);
        SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[characterIndex].listPartsTypes[2].name, p3, -1);
    }

    /// <summary>
    /// Returns without adding anything when the manager has no resource for chId.
    /// AttachCharacterSource then shows nothing for that figure. Adding the same ID twice to one
    /// dictionary throws. The copy stays hidden until a dialog attaches it.
    /// </summary>
    public void LoadCharacter(Dictionary<int, CharacterSource> dic, string chId, int p1, int p2, int p3, float scale = 1.0f, float downPos = 10, int depth = 100)
    {
        if (!SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(chId))
            return;

        CharacterSourceMng.CharacterResourceInfo charResInfo = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[chId];

        CharacterSource chSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(chId);
        GameObject cloneObj = chSource.gameObject;
        // The copy is parked under this object until AttachCharacterSource moves it into a dialog.
        cloneObj.transform.parent = this.transform;
        cloneObj.transform.localScale = Vector3.one * scale;
        cloneObj.transform.localPosition = Vector3.zero + Vector3.down * downPos;
        chSource.SetUIDepth(depth);
        chSource.SetUILayer(this.gameObject.layer);

        // Set Parts
        int key = System.Convert.ToInt32(chId);
        EquipParts(chSource, key, p1, p2, p3);

        chSource.PlayAnimation(AniType.MoveUp_UI.ToString());

        dic.Add(key, chSource);

        chSource.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds one box for each part of each type, with one grid per type. rootParts must not have
    /// more entries than the figure has part types. A part ID repeated for a figure makes the Add
    /// below throw.
    /// </summary>
    void CreatePartsBox(int id)
    {
        int characterIndex = id - 10000;
        for (int i = 0; i < rootParts.Length; i++)
        {
            for (int j = 0; j < DefineCharacter.m_listCharacter[characterIndex].listPartsTypes[i].listParts.Count; j++)
            {
                PartsInfo parts = DefineCharacter.m_listCharacter[characterIndex].listPartsTypes[i].listParts[j];
                GameObject obj = Instantiate(resPartsBox) as GameObject;
                rootParts[i].AddChild(obj.transform);
                obj.name = resPartsBox.name;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;

                comPartsBoxState state = obj.GetComponent<comPartsBoxState>();
                state.characterID   = id;
                state.partsID       = parts.id;
                state.typeIndex     = i;

                // The box for the previous part was added to dicPartsState at the end of the last
                // pass, so the lookup finds it. This links the boxes of one type into a chain in
                // list order.
                if (j > 0)
                {
                    PartsInfo prevParts = DefineCharacter.m_listCharacter[characterIndex].listPartsTypes[i].listParts[j - 1];
                    state.prevState = dicPartsState[prevParts.id];
                    state.prevState.nextState = state;
                }

                // Set Text
                for (int k = 0; k < state.labelName.Length; k++)
                {
                    state.labelName[k].text = parts.name;
                }
                for (int k = 0; k < state.labelPrice.Length; k++)
                {
                    state.labelPrice[k].text = parts.coin.ToString();
                }

                // Set Sprite
                for (int k = 0; k < state.sprPart.Length; k++)
                {
                    CharacterSource source;
                    // Every box uses the shop copy's atlas, which is named after the copy plus
                    // "Parts".
                    if (dicCharacterSourcesShop.TryGetValue(id, out source))
                    {
                        string atlasName = source.name + "Parts";
                        state.source = source;
                        state.sprPart[k].atlas = PrefabsPoolMng.Instance.GetAtlas(atlasName);
                        state.sprPart[k].spriteName = parts.iconName;
                    }
                }

                // Mark Buddy Have Parts
                state.DontHaveDefault();
                int key = parts.id - 50000;
                if (DefineCharacter.m_listParts[key].earned)
                {
                    state.HaveDefault();
                }

                BuddyRunPacket.Response.CharInfo getCharacter;
                // A part the server lists as equipped starts tapped and becomes both the selected
                // and the equipped part of its type.
                if (DefineNetwork.m_dicCharacters.TryGetValue(id, out getCharacter) && getCharacter.ItemKey.Contains(parts.id))
                {
                    state.HaveTap();

                    selPartsID[i] = parts.id;
                    equipPartsID[i] = parts.id;
                }

                dicPartsState.Add(parts.id, state);
            }
        }
    }

    void DestroyPartsBox()
    {
        dicPartsState.Clear();
        for (int i = 0; i < rootParts.Length; i++)
        {
            // j++ and j-- cancel out, so j stays 0. Each pass removes the current first child
            // until the grid is empty, because removing a child shifts the rest down.
            for (int j = 0; j < rootParts[i].transform.childCount; j++, j--)
            {
                Transform obj = rootParts[i].transform.GetChild(j);
                rootParts[i].RemoveChild(obj);
                GameObject.DestroyImmediate(obj.gameObject);
            }
        }
    }

    void RepositionPartsBox()
    {
        for (int i = 0; i < rootParts.Length; i++)
        {
            rootParts[i].Reposition();
        }


        // Each scroll view scrolls to its type's equipped box. Types with no box found stay where
        // they are.
        for (int i = 0; i < arScollViewParts.Length; i++)
        {
            comPartsBoxState state;
            if (dicPartsState.TryGetValue(equipPartsID[i], out state))
            {
                arScollViewParts[i].StartScroll(-state.transform.localPosition);
            }
            
        }
    }

    /// <summary>
    /// Switching the dialog camera's mask to Default stops it from taking taps on UI_Dialog objects
    /// while a request is pending. Every path that locks must end in UnlockTouchEvent.
    /// </summary>
    void LockTouchEvent()
    {
        camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
    }

    void UnlockTouchEvent()
    {
        camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer("UI_Dialog");
    }


    #endregion


    #region Shop

    /// <summary>
    /// Choosing the part that is already selected changes nothing. Any part can be selected for
    /// preview, but only an owned part becomes the one sent to the server. Returns false when the
    /// old box is not found, yet the selection has already changed by then.
    /// </summary>
    public bool ShopPartsEquip(comPartsBoxState state)
    {
        int selPartsID = this.selPartsID[state.typeIndex];
        if (state.partsID == selPartsID)
        {
            return false;
        }

        this.selPartsID[state.typeIndex] = state.partsID;
        if (state.bHave)
        {
            this.equipPartsID[state.typeIndex] = state.partsID;
        }

        comPartsBoxState lastState;
        if (dicPartsState.TryGetValue(selPartsID, out lastState))
        {
            lastState.UnEquipParts();
        }
        else
        {
            return false;
        }
        return true;
    }

    public bool ShopPartsBuyStart(comPartsBoxState state)
    {
        // The price is read back from the box label, which CreatePartsBox filled with parts.coin.
        int price = System.Convert.ToInt32(state.labelPrice[0].text);
        if (DefineNetwork.m_coins < price)
        {
            return false;
        }

        // Touch stays locked until ShopPartsBuySuccess or ShopPartsBuyFailed is called.
        LockTouchEvent();



        return true;
    }

    public void ShopPartsBuySuccess(comPartsBoxState state)
    {
        // bHave is set here, so the check below always passes and a bought part is equipped at
        // once.
        state.bHave = true;

        // Mark User Data has Parts
        int key = state.partsID - 50000;
        DefineCharacter.m_listParts[key].earned = true;

        selPartsID[state.typeIndex] = state.partsID;
        if (state.bHave)
        {
            equipPartsID[state.typeIndex] = state.partsID;
        }

        // Marking Have Parts
        state.HaveTap();
        state.LeftPush();

        // Set Coin
        fsmDialogToyShop.FsmVariables.GetFsmString("coins").Value = DefineNetwork.m_coins.ToString();
        fsmDialogToyShop.SendEvent("Event_ResetCoin");

        UnlockTouchEvent();
    }

    public void ShopPartsBuyFailed()
    {
        UnlockTouchEvent();
    }

    public void SelectCharacter()
    {
        // Communicate
        LockTouchEvent();
        StartCoroutine(DefineNetwork.RequestEquipCharacterMessage(selCharacterID, ConnectedEquipCharacter, CancelledEquipCharacter));
    }

    void ConnectedEquipCharacter(BuddyRunPacket.Response.CResponeCommon respone)
    {
        // After Communicate

        // Select Character
        DefineNetwork.m_selCharacterID = selCharacterID;

        // Deactivate To Info
        fsmDialogToyInfo.SendEvent("Event_Selected");

        UnlockTouchEvent();
    }

    void CancelledEquipCharacter()
    {
        UnlockTouchEvent();
    }

    public void BuyCharacter()
    {
        // A figure is bought only when the player has at least its heart price, and the touch lock
        // is taken only then.
        if (DefineNetwork.m_hearts < SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(selCharacterID.ToString()).m_Heart)
        {
            return;
        }

        LockTouchEvent();

        BuddyRunPacket.Request.eBuyType buyType = BuddyRunPacket.Request.eBuyType.eBuyCharacter;
        BuddyRunPacket.Request.ePayType payType = BuddyRunPacket.Request.ePayType.eHeart;

        StartCoroutine(DefineNetwork.RequestBuyItemMessage(buyType, selCharacterID, payType, selCharacterID, ConnectedBuyCharacter, CancelledBuyCharacter));
    }

    void ConnectedBuyCharacter(BuddyRunPacket.Response.CResponeCommon respone)
    {
        // After a purchase the character list is fetched again. Touch unlocks only once that
        // second request ends, whether it succeeds or not.
        StartCoroutine(DefineNetwork.RequestGetCharacterList(ConnectedBuyCharacterResetList, CancelledBuyCharacterResetList));
    }

    void CancelledBuyCharacter()
    {
        UnlockTouchEvent();
    }

    void ConnectedBuyCharacterResetList(BuddyRunPacket.Response.CResponeCommon respone)
    {
        ConnectedCharacterList(respone);
        UnlockTouchEvent();
    }

    void CancelledBuyCharacterResetList()
    {
        UnlockTouchEvent();
    }
    #endregion


    #region Level
    void ActivateToyLevelUp(int levelKey)
    {
        levelUpKey = levelKey;
        goActiveLevelUp.SetActive(true);
        goDeactiveLevelUp.SetActive(false);

        // The cost shown here is what RequestToyLevelUp later parses and checks against the coins.
        labelNeedsLevelUpPrice.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterLevelInfo(levelKey.ToString()).m_LevelUpCostValue.ToString();
    }

    void DeactivateToyLevelUp()
    {
        goActiveLevelUp.SetActive(false);
        goDeactiveLevelUp.SetActive(true);
    }

    void ActivateGainFuel()
    {
        goActiveGainFuel.SetActive(true);
        goDeactiveGainFuel.SetActive(false);
    }

    void DeactivateGainFuel()
    {
        goActiveGainFuel.SetActive(false);
        goDeactiveGainFuel.SetActive(true);
    }

    void RequestToyLevelUp()
    {
        // Send Server Level Up
        int levelUpPrice = System.Convert.ToInt32(labelNeedsLevelUpPrice.text);
        // The server is asked only when the coins cover the price. Otherwise touch is never
        // locked.
        if (levelUpPrice <= DefineNetwork.m_coins)
        {
            LockTouchEvent();
            StartCoroutine(DefineNetwork.RequestToyLevelUp(selCharacterID, ConnectedToyLevelUp, CancelledToyLevelUp));
        }
    }

    /// <summary>
    /// The server took the price shown and raised the toy to its next level, the next row of the
    /// level table; the level-up dialog shows it and the button offers the level after.
    /// </summary>
    void ConnectedToyLevelUp(BuddyRunPacket.Response.CResponeCommon respone)
    {
        DefineNetwork.m_coins -= System.Convert.ToInt32(labelNeedsLevelUpPrice.text);
        fsmDialogToyShop.FsmVariables.GetFsmString("coins").Value = DefineNetwork.m_coins.ToString();
        fsmDialogToyShop.SendEvent("Event_ResetCoin");

        SetNOpenToyLevelUpInfo(levelUpKey + 1);
        ActivateToyLevelUp(levelUpKey + 1);
        UnlockTouchEvent();
    }

    void CancelledToyLevelUp()
    {
        UnlockTouchEvent();
    }

    /// <summary>
    /// Builds the "NAME IS NOW LEVEL n" text, moves the figure copy into the level-up dialog, and
    /// tells the dialog switcher to go from info to level-up.
    /// </summary>
    void SetNOpenToyLevelUpInfo(int levelKey)
    {
        DT_CharacterLevel_Info levelInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterLevelInfo(levelKey.ToString());
        DT_Shop_Character_Info characterInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(selCharacterID.ToString());

        string name = characterInfo.m_Name.ToUpper();
        string level = levelInfo.m_Level.ToString();

        DefineNetwork.sb.AppendFormat("{0} IS NOW LEVEL {1}", name, level);
        fsmDialogToyLevelup.FsmVariables.GetFsmString("level").Value = DefineNetwork.sb.ToString();
        DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

        AttachCharacterSource(fsmDialogToyLevelup, dicCharacterSources, selCharacterID, 1.0f, 42, 100);

        fsmChangeDialog.FsmVariables.GetFsmGameObject("curDialog").Value = fsmDialogToyInfo.gameObject;
        fsmChangeDialog.FsmVariables.GetFsmGameObject("nextDialog").Value = fsmDialogToyLevelup.gameObject;

        // Change Dialog
        fsmDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmDialogToyLevelup.gameObject;
        fsmChangeDialog.SendEvent("Event_Next");
    }

    void ResetToyLevelupToInfo()
    {
        // Reset Source Parent
        fsmDialogToyInfo.FsmVariables.GetFsmGameObject("source").Value = null;
        AttachCharacterSource(fsmDialogToyInfo, dicCharacterSources, selCharacterID, 1.0f, 42, 100);
    }
    #endregion
}
