using UnityEngine;

public class comPartsBoxState : MonoBehaviour
{
    public comGetCharacter      manager;

    public UILabel[]            labelName;
    public UISprite[]           sprPart;
    public UILabel[]            labelPrice;
    public UIWidget             widgetDefault;
    public UIWidget             widgetWide;

    public GameObject           goHave;
    public GameObject           goHaveDefault;
    public GameObject           goHaveOnTap;
    public GameObject           goDontHave;
    public GameObject           goDontHaveCoin;
    public GameObject           goDontHaveCoinDefault;
    public GameObject           goDontHaveCoinOnTap;
    public GameObject           goDontHaveMission;
    public GameObject           goDontHaveMissionDefault;
    public GameObject           goDontHaveMissionOnTap;

    public int                  conditionType;
    public UILabel[]            arLabelStageNum;

    public CharacterSource      source;
    public int                  characterID;
    public int                  partsID;
    public int                  typeIndex;

    public comPartsBoxState     prevState;
    public comPartsBoxState     nextState;
    
    public bool                 bHave;
    
    Vector3                     vPosition = Vector3.zero;

    /// <summary>
    /// An owned box simply shows its default look. An unowned box shrinks back, so every following
    /// box slides left.
    /// </summary>
    public void UnEquipParts()
    {
        if (bHave)
        {
            HaveDefault();
        }
        else
        {
            DontHaveDefault();
            LeftPush();
        }
    }

    /// <summary>
    /// Per-part action runs only when the manager accepts the equip. An unowned box widens on tap,
    /// so later boxes slide right.
    /// </summary>
    public void EquipParts()
    {
        if (manager.ShopPartsEquip(this))
        {
            // Character IDs start at 10000, so for example 10003 maps to list index 3.
            int index   = characterID - 10000;          // ID가 1만 이상인 경우 인덱스로 보정
            
            SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(
                source, 
                DefineBuddy.DefineCharacter.m_listCharacter[index].listPartsTypes[typeIndex].name, 
                this.partsID, -1);
            
            if (bHave)
            {
                HaveTap();
            }
            else
            {
                DontHaveTap();
                RightPush();
            }
        }
    }

    /// <summary>
    /// Online, the coin purchase goes through the server and its callbacks. Offline, the price is
    /// parsed from the first price label and deducted locally before the same success path runs.
    /// </summary>
    public void BuyParts()
    {
        if (manager.ShopPartsBuyStart(this))
        {
			if (DefineBuddy.DefineNetwork.m_bServerMode)
			{
				StartCoroutine(
					DefineBuddy.DefineNetwork.RequestBuyItemMessage(
						BuddyRunPacket.Request.eBuyType.eBuyParts,
						this.partsID, 
						BuddyRunPacket.Request.ePayType.eCoin, 
						this.characterID, 
						ConnectedBuyParts, 
						CancelledBuyParts
					)
				);
			}
			else
			{
				// Throws if the label text is not a plain integer.
				int partsPrice = System.Convert.ToInt32(labelPrice[0].text);
				DefineBuddy.DefineNetwork.m_coins	-= partsPrice;
				
				ConnectedBuyParts( null );
			}
        }
    }
    
    void ConnectedBuyParts(BuddyRunPacket.Response.CResponeCommon respone)
    {
        manager.ShopPartsBuySuccess(this);
    }
    
    void CancelledBuyParts()
    {
        manager.ShopPartsBuyFailed();
    }

    /// <summary>
    /// Moves every box after this one, but not this one, left by the width difference between the
    /// wide and default widgets; for example 300 and 200 give a 100 shift.
    /// </summary>
    public void LeftPush()
    {
        float w         = widgetWide.width - widgetDefault.width;
        if (nextState != null)
        {
            nextState.LeftPush(w);
        }
    }
    
    /// <summary>
    /// Recurses along nextState to the end of the chain, shifting each box by w.
    /// </summary>
    public void LeftPush(float w)
    {
        if (nextState != null)
        {
            nextState.LeftPush(w);
        }
        
        Vector3 vPos    = transform.localPosition;
        vPosition.Set(vPos.x - w, vPos.y, vPos.z);
        transform.localPosition = vPosition;
    }
    
    /// <summary>
    /// Mirror of LeftPush: shifts the following boxes right by the same width difference.
    /// </summary>
    public void RightPush()
    {
        float w         = widgetWide.width - widgetDefault.width;
        if (nextState != null)
        {
            nextState.RightPush(w);
        }
    }
    
    public void RightPush(float w)
    {
        if (nextState != null)
        {
            nextState.RightPush(w);
        }
        
        Vector3 vPos    = transform.localPosition;
        vPosition.Set(vPos.x + w, vPos.y, vPos.z);
        transform.localPosition = vPosition;
    }
    
    public void DontHaveDefault()
    {
        goDontHave.SetActive(true);

        // conditionType 0 means coin purchase and 1 means mission unlock; any other value leaves
        // both sub-panels as they were.
        if ( conditionType == 0 )
        {
            // coin
            goDontHaveCoin.SetActive(true);
            goDontHaveMission.SetActive(false);
            
            goDontHaveCoinDefault.SetActive(true);
            goDontHaveCoinOnTap.SetActive(false);
        }
        else if ( conditionType == 1 )
        {   // mission
            goDontHaveCoin.SetActive(false);
            goDontHaveMission.SetActive(true);
            
            goDontHaveMissionDefault.SetActive(true);
            goDontHaveMissionOnTap.SetActive(false);
        }

        goHave.SetActive(false);
    }

    public void DontHaveTap()
    {
        goDontHave.SetActive(true);

        if ( conditionType == 0 )
        {
            // coin
            goDontHaveCoin.SetActive(true);
            goDontHaveMission.SetActive(false);
            
            goDontHaveCoinDefault.SetActive(false);
            goDontHaveCoinOnTap.SetActive(true);
        }
        else if ( conditionType == 1 )
        {   // mission
            goDontHaveCoin.SetActive(false);
            goDontHaveMission.SetActive(true);
            
            goDontHaveMissionDefault.SetActive(false);
            goDontHaveMissionOnTap.SetActive(true);
        }

        goHave.SetActive(false);
    }

    /// <summary>
    /// Marks the part as owned, so later unequips no longer slide neighbours.
    /// </summary>
    public void HaveDefault()
    {
        bHave               = true;
        
        goHave.SetActive(true);
        goHaveDefault.SetActive(true);
        goHaveOnTap.SetActive(false);

        goDontHave.SetActive(false);
    }
    
    public void HaveTap()
    {
        bHave               = true;
        
        goHave.SetActive(true);
        goHaveDefault.SetActive(false);
        goHaveOnTap.SetActive(true);

        goDontHave.SetActive(false);
    }
}
