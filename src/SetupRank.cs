/*
 * Builds and drives a horizontally scrolling leaderboard of ranking cards. Start requests the
 * ranking list, parses it, creates one card per entry from left to right, jumps the scroll view to
 * the player's card and then sends Event_Start to the camera state machine. Card animations run
 * through PlayMaker events. Each position or rotation pass counts its completions in countStartAni
 * and countingStartAni and then starts the next pass, and a refresh destroys every card and reruns
 * Start. Once m_bStarted is set, Update keeps only cards near the screen active and loaded, shows
 * or hides the button that returns to the player's card, and turns queued mail and league or stage
 * changes into dialogs. The map info, league, profile and slot panels are filled from the data
 * table and network replies through the shared DefineNetwork.sb builder, which every use here
 * clears afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using HutongGames.PlayMaker;
using DefineBuddy;
using DefineUtils;

/// <summary>
/// Cards are parented to this object's transform. transform.parent must have a collider: Start and
/// RefleshRankList switch it off and ActiveUIControl switches it back on.
/// </summary>
public class SetupRank : MonoBehaviour
{
    /// <summary>
    /// Because this is a struct, a value read from m_listRankCards or m_dicRankCards is a copy.
    /// Assigning its fields changes nothing that is stored, so every field is set before the card
    /// is added.
    /// </summary>
    public struct RankCardInfo
    {
        public UISprite sprite;
        public RankCardState state;
        public PlayMakerFSM fsm;
        public RankState data;
    }

    public UICamera 		m_camMain;
	public SetupUIBG		m_comSetupUIBG;

	/// <summary>
	/// Used by Search_Scroll_MyRankCard when the player is in the first three places: the scroll
	/// view then ends with localPosition.x equal to m_startX.
	/// </summary>
	public int 					m_startX = 6;
	/// <summary>
	/// Search_Name_MyRankCard compares this with each card's name label and stops at the first
	/// exact match.
	/// </summary>
	public	string 				m_userName = "player01";
	/// <summary>
	/// The player's 1-based rank, which Start and CreateBotNUserCard overwrite. m_userRanking - 1
	/// is the list index of the player's card, and a value outside the list skips every lookup that
	/// uses it.
	/// </summary>
	public	int 				m_userRanking = 14;
	public	int 				m_changeRanking = 16;
	public UIPanel				m_panel;
	public	UIPanel				m_panelScrollProfileToyBox;
	public	UIScrollView		m_scrollView;
	public	UIScrollView		m_scrollViewProfileToyBox;
	/// <summary>
	/// Start creates it. The Search_ methods disable it before they set the scroll position
	/// directly, so a running spring does not pull the view away again.
	/// </summary>
	public SpringPanel 			m_springPanel;
	/// <summary>
	/// Receives the flow events (Event_Start, Event_FinishLoad, Event_AniRotation and the dialog
	/// events) and holds the shared dialog variables such as toHeart, toCoin, toType and RankCard.
	/// </summary>
	public PlayMakerFSM 		m_fsmCam;
	
	public UILabel              m_labelLeague;
    public UISprite             m_spriteLeague;
	
    public PlayMakerFSM         m_fsmDialogGameCenter;
    public PlayMakerFSM         m_fsmDialogMapInfo;
    public PlayMakerFSM         m_fsmDialogDivision;
    public PlayMakerFSM         m_fsmDialogProfile;
    public PlayMakerFSM         m_fsmEffectHeart;
    public PlayMakerFSM         m_fsmEffectCoinAdd;
    public PlayMakerFSM         m_fsmEffectCoinEnd;
	public PlayMakerFSM         m_fsmTutorialFinger;
    public PlayMakerFSM         m_fsmTutorialToyBox;
    public UITexture            m_texProfilePhoto;
    public UISprite             m_sprProfileXPGuage;


	/// <summary>
	/// The player's own row is built from m_resMyrankCard and every other row from m_resRankCard.
	/// The profile strip uses m_resProfileToyBox.
	/// </summary>
	public Object				m_resRankCard;
	public Object				m_resMyrankCard;
	public Object				m_resProfileToyBox;

	/// <summary>
	/// Cards in ranking order, so index i is rank i + 1. Every layout calculation multiplies the
	/// index by card width plus m_interval.
	/// </summary>
	public List<RankCardInfo>	m_listRankCards = new List<RankCardInfo>();
	/// <summary>
	/// The same cards keyed by user id. When two entries share an id, only the first card is stored
	/// here, while the list keeps both.
	/// </summary>
	public Dictionary<double, RankCardInfo>	m_dicRankCards = new Dictionary<double, RankCardInfo>();
	public List<CharacterCardState> m_listProfileToyBox = new List<CharacterCardState>();

	/// <summary>
	/// Gap between neighbouring cards. With 200-wide cards and an interval of 20, card n sits 220 *
	/// n to the right of card 0.
	/// </summary>
	public int					m_interval;
	/// <summary>
	/// Only Search_Ranking_MyRankCard assigns this. While it is null, CheckMeButton does nothing.
	/// </summary>
	private RankCardState 		m_myRankCard;

	private bool				m_bScrolling;
	/// <summary>
	/// Local x of the card to focus. The scroll view is placed at its negation.
	/// </summary>
	private Vector3				m_vStartPosition = Vector3.zero;
	/// <summary>
	/// Scroll position when an animated scroll starts. UpdateScrollingMyRankCard interpolates from
	/// here to -m_vStartPosition.
	/// </summary>
	private Vector3				m_vMyPosition = Vector3.zero;
	/// <summary>
	/// Progress of the animated scroll from 0 to 1. It advances by three times the frame time, so a
	/// scroll takes about a third of a scaled second.
	/// </summary>
	private float				m_deltaScrolling;
	/// <summary>
	/// Set once a fade-out has been sent to the Me button, so CheckMeButton does not send it again
	/// every frame. Cleared when the button fades back in.
	/// </summary>
	private bool 				m_bFading;
	/// <summary>
	/// Gates all per-frame work in Update. The dialog branches of CheckNotification clear it, and
	/// ActiveUIControl or EnableStarted set it again.
	/// </summary>
	private bool				m_bStarted;
	/// <summary>
	/// 0-based index of the card the animations spread from. Start and CreateBotNUserCard set it to
	/// m_userRanking - 1.
	/// </summary>
	private int					m_centerCard;

	/// <summary>
	/// Base depth for the next new card. It starts at 2000, grows by one per card and is never
	/// reset, so cards rebuilt after a refresh continue from the last value.
	/// </summary>
	private int m_depthNumbering = 2000;

	private bool m_bReflesh;
	private float waitTime;

	/// <summary>
	/// countStartAni is how many cards were sent the current animation event, and countingStartAni
	/// is how many completion calls have arrived. Both return to zero when a pass completes.
	/// </summary>
	private int countStartAni;
	private int countingStartAni;
	private bool bStartAni;
	/// <summary>
	/// Set by RefleshRankList. It sends the next rotation and position completions into the
	/// teardown sequence instead of the first-load sequence.
	/// </summary>
	private bool m_bRefleshAni;

    //  temp UIButton
    public UIButton              m_btMe;
	
	/// <summary>
	/// Visibility bound compared with card world x positions: the longer screen side divided by the
	/// shorter, plus 20 percent. A 1920 by 1080 screen gives 1.778 * 1.2, about 2.13.
	/// </summary>
	private float					m_screenR;

    public UILabel              m_labelLeagueEndTime;
	public UILabel				m_labelLeagueLevelName;
    public UILabel              m_labelLeagueLevelPoint;

    public UILabel              m_labelMapID;
    public UILabel              m_labelTheme;

    /// <summary>
    /// False until CheckNotification has compared the stored league key once. Start resets it, so
    /// every run checks again.
    /// </summary>
    bool                        m_bCheckLeagueChanged;
    public UILabel              m_labelRewardCoins;
    public UILabel              m_labelLeagueLevel;
    public UISprite             m_spriteLeagueLevel;
    public GameObject           m_goSetNoti;
    /// <summary>
    /// Set when a race reward or toy reward dialog is shown. ReadMail consumes them and opens the
    /// toy box tutorial after the matching heart or coin effect.
    /// </summary>
    private bool                m_bRaceReward;
    private bool                m_bToyReward;

    /// <summary>
    /// True while ReadMail waits on the mail item request. Meanwhile CheckNotification returns at
    /// once, so the first mail is not raised twice.
    /// </summary>
    private bool m_bReadMailing;
    /// <summary>
    /// Makes InitSlotItems do its work once, even though Start reruns on every refresh.
    /// </summary>
    private bool m_bInitSlotItems;
    private string m_profileUserKey;

	/// <summary>
	/// Gives each widget under trsroot a depth starting at depthCount. Child i gets depthCount + i,
	/// and its own children start at depthCount + i + trsroot.childCount. With bRoot the last child
	/// is skipped. Example: a root with 3 children, bRoot true and base 2001 gives the first two
	/// children 2001 and 2002, and the first child's children start at 2004.
	/// </summary>
	private void UIWidgetDepthCount(Transform trsroot, int depthCount, bool bRoot)
	{
		int childCount;
		childCount = trsroot.childCount;
		if (bRoot == true) childCount--;

		for (int i = 0; i < childCount; i++)
		{
			Transform trsChild;
			trsChild = trsroot.GetChild(i);
			
			UIWidget comWidget;
			comWidget = trsChild.GetComponent<UIWidget>();
			if (comWidget != null)
			{
				comWidget.depth = depthCount + i;
			}
			
			UIWidgetDepthCount(trsChild, depthCount + i + trsroot.childCount, false);
		}
	}

	/// <summary>
	/// Instantiates one card from res, puts it in the next slot to the right, fills its labels and
	/// character data from rankState, and appends it to both collections. The card starts hidden
	/// and turned 180 degrees about y, and ActiveUIControl turns it to face front and shows it. It
	/// returns early without adding anything if the prefab lacks UISprite or RankCardState.
	/// </summary>
	private void CreateRankCard(Object res, RankState rankState)
	{

		UISprite spriteRankCard;
		spriteRankCard = ((GameObject)Instantiate(res)).GetComponent<UISprite>();
		if (spriteRankCard == null) return;
		
		spriteRankCard.gameObject.name = res.name;
		spriteRankCard.transform.parent = gameObject.transform;
		spriteRankCard.transform.localPosition = Vector3.zero;
		spriteRankCard.transform.localRotation = Quaternion.identity;
		spriteRankCard.transform.localScale = Vector3.one;
		spriteRankCard.gameObject.layer = gameObject.layer;

		float x, vx;
		Vector2 viewSize = m_panel.GetViewSize ();
		// x puts card 0's centre half a card in from the panel's left edge, and vx moves one slot
		// per existing card. With a 1280-wide view, 200-wide cards and an interval of 20, the
		// third card (Count 2) lands at -540 + 440 = -100.
		x = -(viewSize.x / 2f) + spriteRankCard.width / 2;
		vx = (spriteRankCard.width + m_interval) * m_listRankCards.Count;
		spriteRankCard.transform.localPosition = new Vector3(x + vx, 0, 0);
		spriteRankCard.transform.localRotation = Quaternion.Euler(0, -180, 0);
		spriteRankCard.depth = m_depthNumbering++;
		
		RankCardState state;
		state = spriteRankCard.GetComponent<RankCardState>();
		if (state == null) return;

		// A non-zero facebookId starts an asynchronous picture request. CallbackFacebookPhoto
		// assigns the picture to the card's photo texture when it arrives.
		if(rankState.facebookId != 0)
		{		
			SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Normal, rankState.facebookId.ToString(), state.m_texPhoto, CallbackFacebookPhoto);
		}
		state.m_fsm.FsmVariables.GetFsmString("userKey").Value = rankState.id.ToString();
		state.m_characterId = rankState.charKey.ToString ();
		state.m_ranking.text = rankState.ranking.ToString ();
		state.m_point.text = rankState.point.ToString ();
		state.m_userName.text = rankState.name;
		state.parts1 = rankState.parts1;
		state.parts2 = rankState.parts2;
		state.parts3 = rankState.parts3;
		
		// Records the card's home slot. StartAniPosition uses m_curPos as each card's animation
		// target.
		state.m_curPos.Set(x + vx, 0, 0);
		state.m_prePos = state.m_curPos;
		
		// Child widgets are renumbered from one above the card's depth. Then four named widgets
		// are raised by fixed offsets so they draw above the children. The same offsets are
		// applied again wherever a card's depth changes.
		UIWidgetDepthCount(spriteRankCard.transform, spriteRankCard.depth+1, true);
		
		state.m_textRanking.depth = spriteRankCard.depth + 1997;
		state.m_ranking.depth = spriteRankCard.depth + 1998;
		state.m_userName.depth = spriteRankCard.depth + 1999;
		state.m_backImage.depth = spriteRankCard.depth + 2000;
		
		state.m_nRank = rankState.ranking;	// 랭킹
		state.m_userLevel.text = DefineRank.GetExpToLevel(rankState.exp).ToString ();
		spriteRankCard.gameObject.SetActive(false);
		
		RankCardInfo rankCard;
		rankCard.sprite = spriteRankCard;
		rankCard.state = state;
		rankCard.fsm = spriteRankCard.gameObject.GetComponent<PlayMakerFSM> ();
		rankCard.data = rankState;
		m_listRankCards.Add(rankCard);
		// A duplicate id keeps the first card in the dictionary, and the later one is reachable
		// only through the list.
		if(m_dicRankCards.ContainsKey(rankState.id)) {}
		else
			m_dicRankCards.Add(rankState.id, rankCard);
	}

	/// <summary>
	/// Activates the cards within three places of m_centerCard, clamped to the list, and loads
	/// their characters, then starts the position pass. With m_centerCard 1 and 20 cards, indexes 0
	/// to 4 load. On an empty list eIndx is -1 and no card is touched.
	/// </summary>
	private void StartRankCardCharacterLoad()
	{
		int sIndx, eIndx;
		sIndx = m_centerCard - 3 < 0 ? 0 : m_centerCard - 3;
		eIndx = m_centerCard + 3 > m_listRankCards.Count - 1 ? m_listRankCards.Count - 1 : m_centerCard + 3;
		for(int i = sIndx; i <= eIndx; i++)
		{
			RankCardInfo rankCard = m_listRankCards[i];
			rankCard.state.gameObject.SetActive(true);
			rankCard.state.LoadCharacter(transform.parent);
		}

		StartAniPosition ();
	}
	
	/// <summary>
	/// Every card's targetPosition is reset to its home slot. The up to seven cards within three
	/// places of the centre are moved onto the centre card's slot and sent Event_AniPosition. Depth
	/// falls by 20 per step from 2999. The wait is 0.15 s per step beyond the first, plus 0.075 s
	/// for cards left of centre. Example: two places left gives depth 2959 and a wait of 0.225.
	/// countStartAni ends as the number of cards sent the event.
	/// </summary>
	private void StartAniPosition()
	{
		int cnt = 0;
		countStartAni = 0;
		foreach(RankCardInfo info in m_listRankCards)
		{
			RankCardState state = info.state;
			PlayMakerFSM fsm = info.fsm;
			UISprite sprite = info.sprite;

			FsmVector3 targetPos = fsm.FsmVariables.GetFsmVector3("targetPosition");
			targetPos.Value = state.m_curPos;
			if(cnt > m_centerCard - 4 && cnt < m_centerCard + 4)
			{
				int depth = 2999 - (Mathf.Abs(m_centerCard-cnt)*20);
				float wait = 0.15f * (Mathf.Abs(m_centerCard - cnt) - 1);
				if (m_centerCard - cnt > 0) 
				{
					wait += 0.075f;
				}
			
				sprite.depth = depth;
				UIWidgetDepthCount(sprite.transform, sprite.depth+1, true);
				state.m_textRanking.depth = sprite.depth + 1997;
				state.m_ranking.depth = sprite.depth + 1998;
				state.m_userName.depth = sprite.depth + 1999;
				state.m_backImage.depth = sprite.depth + 2000;

				float x, vx;
				Vector2 viewSize = m_panel.GetViewSize ();
				x = -(viewSize.x / 2f) + sprite.width / 2;
				vx = (sprite.width + m_interval) * m_centerCard;
                sprite.transform.localPosition = new Vector3(x + vx, 0, 0);
				
				fsm.FsmVariables.GetFsmFloat("wait").Value = wait;
				fsm.SendEvent("Event_AniPosition");
				countStartAni++;
			}
			cnt++;
		}
	}
	
	/// <summary>
	/// Sends Event_AniRotation to a window of cards around m_centerCard, with waits of 0.15 s per
	/// step plus 0.075 s on the left. Only active cards are counted in countStartAni, so hidden
	/// cards in the window are not waited for.
	/// </summary>
	private void StartAniRotation()
	{
		int cnt = 0;
		countStartAni = 0;
		foreach(RankCardInfo info in m_listRankCards)
		{
			UISprite sprite = info.sprite;
			PlayMakerFSM fsm = info.fsm;

			// With 20 cards, centre 10 covers cards 5 to 15. Centre 2 gives a start of -4, clamped
			// to -1, and an end of 12, so cards 0 to 11. Centre 16 gives a start of 6 and an end
			// of 22, clamped to 20, so cards 7 to 19. Both bounds are exclusive.
			int startIndx = m_centerCard > m_listRankCards.Count - 6 ? m_centerCard - 6 - (m_listRankCards.Count - m_centerCard) : m_centerCard - 6;
			int endIndx = m_centerCard < 6 ? m_centerCard + 6 + (6 - m_centerCard) : m_centerCard + 6;
			startIndx = startIndx < -1 ? -1 : startIndx;
			endIndx = endIndx > m_listRankCards.Count ? m_listRankCards.Count : endIndx;

			if(cnt > startIndx && cnt < endIndx)
			{
				float wait = 0.15f * Mathf.Abs(m_centerCard - cnt);
				if (m_centerCard - cnt > 0) 
				{
					wait += 0.075f;
				}
				
				fsm.FsmVariables.GetFsmFloat("wait").Value = wait;
				fsm.SendEvent("Event_AniRotation");

				if(info.state.gameObject.activeSelf)
				{
					countStartAni++;
				}
			}
			cnt++;
		}
	}

	/// <summary>
	/// Counts one completion per call. When the count reaches countStartAni, both counters reset
	/// and the sequence moves on. During a refresh it rebuilds the list; otherwise it sets
	/// bStartAni and starts the rotation pass. With countStartAni at 0, the first call already
	/// completes the pass.
	/// </summary>
	private void StartAniPositionCounting()
	{
		countingStartAni++;
		if(countingStartAni >= countStartAni)
		{	
			countingStartAni = 0;
			countStartAni = 0;

			if(m_bRefleshAni)
			{
				m_bRefleshAni = false;
				StartCoroutine(StartRefleshAniRotation());
			}
			else
			{
				bStartAni = true;
				StartAniRotation();
			}

		}
	}
	
	/// <summary>
	/// Completion counter for the rotation pass. During a refresh, at most 8 completions are
	/// awaited before the gathering position pass starts. Otherwise a call without bStartAni only
	/// resets the counters, and with bStartAni completion starts the scroll to the player's card.
	/// </summary>
	private void StartAniRotationCounting()
	{
		if(m_bRefleshAni)
		{
			if(countStartAni > 8)
				countStartAni = 8;
			countingStartAni++;

			if(countingStartAni >= countStartAni)
			{
				countingStartAni = 0;
				countStartAni = 0;
				StartRefleshAniPosition();
			}
			return;
		}

		if(!bStartAni)
		{
			countingStartAni = 0;
			countStartAni = 0;
			return;
		}
		countingStartAni++;

		if(countingStartAni >= countStartAni)
		{
			countingStartAni = 0;
			countStartAni = 0;
			Search_Scroll_MyRankCard ();
		}
	}

	/// <summary>
	/// Raises the centre card through StartAnimation. It then sends Event_AniPosition to active
	/// cards in the same window as StartAniRotation, with targetPosition set to the centre card's
	/// slot so they gather onto it. Only those active cards are counted.
	/// </summary>
	private void StartRefleshAniPosition()
	{
		int cnt = 0;
		countStartAni = 0;
		StartAnimation ();
		foreach(RankCardInfo info in m_listRankCards)
		{
			RankCardState state = info.state;
			PlayMakerFSM fsm = info.fsm;
			UISprite sprite = info.sprite;
			
			FsmVector3 targetPos = fsm.FsmVariables.GetFsmVector3("targetPosition");
			int startIndx = m_centerCard > m_listRankCards.Count - 6 ? m_centerCard - 6 - (m_listRankCards.Count - m_centerCard) : m_centerCard - 6;
			int endIndx = m_centerCard < 6 ? m_centerCard + 6 + (6 - m_centerCard) : m_centerCard + 6;
			startIndx = startIndx < -1 ? -1 : startIndx;
			endIndx = endIndx > m_listRankCards.Count ? m_listRankCards.Count : endIndx;

			if(cnt > startIndx && cnt < endIndx)
			{
				int depth = 2999 - (Mathf.Abs(m_centerCard-cnt)*20);
				float wait = 0.15f * (Mathf.Abs(m_centerCard - cnt) - 1);
				
				if (m_centerCard - cnt > 0) 
				{
					wait += 0.075f;
				}
				// Waits are reversed by subtracting from 0.9. A card two places right waits 0.9 -
				// 0.15 = 0.75 s, and a card one place left waits 0.9 - 0.075 = 0.825 s.
				wait = 0.9f - wait;
				
				if(info.state.gameObject.activeSelf)
				{
					sprite.depth = depth;
					UIWidgetDepthCount(sprite.transform, sprite.depth+1, true);
					state.m_textRanking.depth = sprite.depth + 1997;
					state.m_ranking.depth = sprite.depth + 1998;
					state.m_userName.depth = sprite.depth + 1999;
					state.m_backImage.depth = sprite.depth + 2000;

					float x, vx;
					Vector2 viewSize = m_panel.GetViewSize ();
					x = -(viewSize.x / 2f) + sprite.width / 2;
					vx = (sprite.width + m_interval) * m_centerCard;
                    targetPos.Value = new Vector3(x + vx, 0, 0);
					
					fsm.FsmVariables.GetFsmFloat("wait").Value = wait;
					fsm.SendEvent("Event_AniPosition");
					
					countStartAni++;
				}
			}
			cnt++;
		}
	}

	/// <summary>
	/// Clears the dictionary, destroys every card at once and clears the list, so the rerun of
	/// Start rebuilds from an empty state. It waits for the whole Start coroutine, which includes a
	/// new ranking request, before telling the camera to scroll again.
	/// </summary>
	private IEnumerator  StartRefleshAniRotation()
	{
		m_dicRankCards.Clear ();
		foreach(RankCardInfo card in m_listRankCards)
		{
			DestroyImmediate(card.sprite.gameObject);
		}
		m_listRankCards.Clear ();
		yield return StartCoroutine(Start ());
		m_fsmCam.SendEvent ("Event_RefleshScroll");
	}

	/// <summary>
	/// Jumps the scroll view to the first card whose name label equals m_userName. If no card
	/// matches, nothing moves.
	/// </summary>
	private void Search_Name_MyRankCard()
	{
		int cnt = 0;
		foreach(RankCardInfo info in m_listRankCards)
		{
			UISprite rankCard = info.sprite;
			RankCardState state = info.state;
			if(state != null && state.m_userName.text == m_userName)
			{
				float x, vx;
				Vector2 viewSize = m_panel.GetViewSize ();
				x = -(viewSize.x / 2f) + rankCard.width / 2;
				vx = (rankCard.width + m_interval) * cnt;
				m_vStartPosition.Set(x + vx, 0, 0);
				m_scrollView.transform.localPosition = -m_vStartPosition;
				break;
			}
			cnt++;
		}
	}

	/// <summary>
	/// Jumps the scroll view straight to the centre card's slot with no animation. The check skips
	/// the move when m_centerCard is outside the list.
	/// </summary>
	private void Search_Center_RankCard()
	{
		if (m_springPanel != null) 
		{
			m_springPanel.enabled = false;
		}

		if(m_listRankCards.Count > m_centerCard && m_centerCard >= 0)
		{
			UISprite centerCard = m_listRankCards[m_centerCard].sprite;
			float x, vx;
			Vector2 viewSize = m_panel.GetViewSize ();
			x = -(viewSize.x / 2f) + centerCard.width / 2;
			vx = (centerCard.width + m_interval) * m_centerCard;
			m_vStartPosition.Set(x + vx, 0, 0);
			m_scrollView.transform.localPosition = -m_vStartPosition;
		}
	}
	
	/// <summary>
	/// Jumps to the player's card by rank and stores its state in m_myRankCard for CheckMeButton.
	/// In Start both this and Search_Center_RankCard use m_userRanking - 1, so the second jump
	/// lands on the same card.
	/// </summary>
	private void Search_Ranking_MyRankCard()
	{
		if (m_springPanel != null) 
		{
			m_springPanel.enabled = false;
		}

		int userRanking = m_userRanking - 1;
		if(m_listRankCards.Count > userRanking && userRanking >= 0)
		{
			UISprite myRankCard = m_listRankCards[userRanking].sprite;
			float x, vx;
			Vector2 viewSize = m_panel.GetViewSize ();
			x = -(viewSize.x / 2f) + myRankCard.width / 2;
			vx = (myRankCard.width + m_interval) * userRanking;
			m_vStartPosition.Set(x + vx, 0, 0);
			m_scrollView.transform.localPosition = -m_vStartPosition;
			m_myRankCard = m_listRankCards[userRanking].state;
		}
	}

	/// <summary>
	/// Sets up an animated scroll to the player's card, which UpdateScrollingMyRankCard then plays.
	/// Spring panels are destroyed and dragging and restriction are switched off, so nothing moves
	/// the view during the interpolation. On the first-load path it sends Event_ViewMayCard once.
	/// </summary>
	private void Search_Scroll_MyRankCard()
	{
		// SpringPanel delete.
		SpringPanel[] sP = GetComponents<SpringPanel>();
		if(sP.Length > 0){
			foreach(SpringPanel sp in sP){
				DestroyImmediate(sp);
			}
		}

		m_scrollView.dragEffect = UIScrollView.DragEffect.None;
		m_scrollView.restrictWithinPanel = false;


		int userRanking = m_userRanking - 1;

		if(m_listRankCards.Count > userRanking && userRanking >= 0)
		{

			UISprite rankCard = m_listRankCards[userRanking].sprite;
			float x, vx;
			Vector2 viewSize = m_panel.GetViewSize ();
			x = -(viewSize.x / 2f) + rankCard.width / 2;
			vx = (rankCard.width + m_interval) * userRanking;
		
			// Near either end the target is adjusted so the list edge meets the panel edge. For
			// ranks 1 to 3, x + vx becomes -m_startX: with a 1280 view, a 200-wide card and
			// m_startX 6, x = -540 and vx = 640 - 100 - 6 = 534.
			if(userRanking < 3)
			{
				vx = (viewSize.x / 2f) - (rankCard.width / 2) - m_startX;
			}
			else if(userRanking > m_listRankCards.Count - 4)
			{
				// In the last three places the target becomes (width + interval) * (Count - 1) -
				// viewWidth + width, which puts the last card's right edge on the panel's right
				// edge.
				vx = (rankCard.width + m_interval) * (m_listRankCards.Count - 1) - (viewSize.x / 2f) + (rankCard.width / 2);
			}

			m_vStartPosition.Set(x + vx, 0, 0);
			// Outside the list, the previous target and start position are reused, but scrolling
			// still begins below.
			m_vMyPosition = m_scrollView.transform.localPosition;
		}
		m_bScrolling = true;
        m_btMe.collider.enabled = false;
		m_bFading = false;
		if(bStartAni)
		{
			bStartAni = false;
			m_fsmCam.SendEvent("Event_ViewMayCard");
		}
	}
	
	/// <summary>
	/// Plays the scroll set up by Search_Scroll_MyRankCard. Each frame it lerps the scroll view and
	/// keeps only cards inside a bound that widens with the distance covered. On the frame after
	/// progress reaches 1, it snaps to the target, turns restriction back on and, during a refresh,
	/// starts the rotation pass.
	/// </summary>
	private void UpdateScrollingMyRankCard()
	{
		if (m_bScrolling == true) 
		{
			if(m_deltaScrolling >= 1.0f)
			{
				m_scrollView.transform.localPosition = -m_vStartPosition;
				m_deltaScrolling = 0;
				m_bScrolling = false;
				m_scrollView.restrictWithinPanel = true;
				if(m_bReflesh)
				{
					m_bReflesh = false; 
					m_fsmCam.SendEvent("Event_AniRotation");
					StartAniRotation ();
				}
			}
			else
			{
				// Time.deltaTime is scaled, so at the 2.3 time scale the scroll finishes in about
				// 0.14 real seconds instead of 0.33.
				m_deltaScrolling+=Time.deltaTime * 3f;
				if(m_deltaScrolling >= 1.0f)
				{
					m_deltaScrolling = 1.0f;
				}
				// The scroll distance covered so far, divided by screen height. Scrolling 2160
				// units on a 1080-high screen widens the bound by 1 at the halfway point.
				float effect = Vector3.Distance (m_vMyPosition, -m_vStartPosition) * 
					m_deltaScrolling / Screen.height;

                foreach (RankCardInfo info in m_listRankCards)
				{
					if (info.state.transform.position.x > -m_screenR - effect) 
					{
						if (info.state.transform.position.x < m_screenR + effect) 
						{
							info.state.gameObject.SetActive(true);
							continue;
						}
					}
					info.state.gameObject.SetActive(false);
				}
				m_scrollView.transform.localPosition = Vector3.Lerp (m_vMyPosition, -m_vStartPosition, m_deltaScrolling);
			}
		}
	}
	
	/// <summary>
	/// Shows and fades in the Me button when the player's card is outside ±m_screenR in world x,
	/// and sends one fade-out when the card comes back inside. Nothing happens before cards exist
	/// or m_myRankCard is set.
	/// </summary>
	private void CheckMeButton()
	{
		if(m_listRankCards.Count <= 0)
			return;
		
		if(m_myRankCard == null)
		{
            return;
		}

		if (m_myRankCard.transform.position.x < -m_screenR || m_myRankCard.transform.position.x > m_screenR) 
		{
			if(m_btMe.gameObject.activeSelf == false)
			{
				m_btMe.gameObject.SetActive(true);
				m_btMe.GetComponent<PlayMakerFSM>().SendEvent("Event_FadeIn");
                m_btMe.collider.enabled = true;
				m_bFading = false;
			}
		}
		else 
		{
			if(m_bFading == false && m_btMe.gameObject.activeSelf == true)
			{
				m_bFading = true;
				m_btMe.GetComponent<PlayMakerFSM>().SendEvent("Event_FadeOut");
			}
		}
		
	}

    /// <summary>
    /// While the list moves by momentum or by the animated scroll, it activates cards near the
    /// visible area and loads any such card's character that is not yet loaded. Restriction is on
    /// only while the first or last card is active. At rest, with no animated scroll, it only turns
    /// restriction on.
    /// </summary>
    private void CheckLoadCharacter()
	{
		if(m_listRankCards.Count <= 0) 
		{
			return;
		}
		
		if (m_scrollView.currentMomentum == Vector3.zero && !m_bScrolling) 
		{ 
			m_scrollView.restrictWithinPanel = true; 
			return; 
		}

		if (m_listRankCards[m_listRankCards.Count - 1].state.gameObject.activeSelf ||
		    m_listRankCards[0].state.gameObject.activeSelf) 
		{ 
			m_scrollView.restrictWithinPanel = true; 
		} 
		else 
		{ 
			m_scrollView.restrictWithinPanel = false; 
		}
		
        foreach (RankCardInfo info in m_listRankCards)
		{
			// The margin is two card widths over screen height. A 200-wide card on a 1080-high
			// screen adds about 0.37 to m_screenR on each side.
			float effect = (info.sprite.width * 2f) / Screen.height;
			if (info.state.transform.position.x > -m_screenR - effect &&
			    info.state.transform.position.x < m_screenR + effect) 
			{
				info.state.Activate(true);
			}
			else
			{
				info.state.Activate (false);
			}
			
			// Character Parts Setting & Model loading
			if (!info.state.m_bLoaded)
			{
				if(info.state.transform.position.x > -m_screenR - effect) 
				{
					if (info.state.transform.position.x < m_screenR + effect) 
					{
						info.state.LoadCharacter(transform.parent);
					}
				}
			}
        }
    }

	/// <summary>
	/// Gives the centre card depth 3000, above the 2999 highest depth of the other cards, and hands
	/// its GameObject to the camera FSM as RankCard.
	/// </summary>
	private void StartAnimation()
	{
        if (m_listRankCards.Count > m_centerCard && m_centerCard >= 0)
        {

            UISprite centerCard = m_listRankCards[m_centerCard].sprite;
            RankCardState centerState = m_listRankCards[m_centerCard].state;
            FsmGameObject fsmRankCard = m_fsmCam.FsmVariables.GetFsmGameObject("RankCard");
            fsmRankCard.Value = centerCard.gameObject;

            centerCard.depth = 3000;
            UIWidgetDepthCount(centerCard.transform, centerCard.depth + 1, true);

            centerState.m_textRanking.depth = centerCard.depth + 1997;
            centerState.m_ranking.depth = centerCard.depth + 1998;
            centerState.m_userName.depth = centerCard.depth + 1999;
            centerState.m_backImage.depth = centerCard.depth + 2000;
        }

	}

	/// <summary>
	/// Loads every card's character with no visibility check, unlike CheckLoadCharacter.
	/// </summary>
	private void LoadCharacters()
	{
		foreach(RankCardInfo info in m_listRankCards)
		{
			info.state.LoadCharacter();
		}
	}

	/// <summary>
	/// Ends the intro. It restores dragging and normal time, shows every card facing front, turns
	/// input back on and sets m_bStarted so Update runs. If the ToyRaceTutorialFingerStart
	/// preference is absent, it shows the tutorial finger and returns, which skips the mail
	/// request, reward effects and stage preselection below.
	/// </summary>
	private void ActiveUIControl()
	{
		m_scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
		// Start and RefleshRankList run the intro at 2.3 times speed, and this sets it back to
		// normal.
		Time.timeScale = 1.0f;
		foreach(RankCardInfo info in m_listRankCards)
		{
			if(info.sprite.gameObject.activeSelf == false)
			{
				info.sprite.gameObject.SetActive(true);
			}
			info.sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
		transform.parent.collider.enabled = true;
		m_bStarted = true;
		m_fsmCam.SendEvent("Event_FinishLoad");

        if (!PlayerPrefs.HasKey("ToyRaceTutorialFingerStart"))
        {
            m_fsmTutorialFinger.gameObject.SetActive(true);
            return;
        }

		if (DefineRank.m_mailCount > 0)
		{
			StartCoroutine(DefineNetwork.RequestGetMailListMessage(null, null));
		}

        // A server coin count above the local one plays the coin effect with the server value and
        // clears the pending count.
        if (DefineNetwork.m_responeCoins > DefineNetwork.m_coins)
        {
            m_fsmEffectCoinAdd.gameObject.SetActive(true);
            m_fsmEffectCoinAdd.FsmVariables.GetFsmInt("responeCoins").Value = DefineNetwork.m_responeCoins;
            m_fsmEffectCoinAdd.SendEvent("Event_Start");

            DefineNetwork.m_responeCoins = 0;
        }

        if (DefineNetwork.m_responeHearts > DefineNetwork.m_hearts)
        {
            m_fsmEffectHeart.gameObject.SetActive(true);
            DefineNetwork.m_hearts = DefineNetwork.m_responeHearts;
            DefineNetwork.m_responeHearts = 0;

        }

        if (PlayerPrefs.HasKey("ToyRaceMapID"))
        {
            // The stored map id minus 60000 becomes the stage index, and an index at or beyond the
            // map count falls back to 0. A stored 60003 opens stage 3.
            int key = PlayerPrefs.GetInt("ToyRaceMapID") - 60000;
            if (key < SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount())
            {
                m_fsmDialogMapInfo.FsmVariables.GetFsmInt("openStage").Value = key;
            }
            else
            {
                m_fsmDialogMapInfo.FsmVariables.GetFsmInt("openStage").Value = 0;
            }
        }
	}

	/// <summary>
	/// Applies the server heart count locally and zeroes the pending value, so the comparisons in
	/// ActiveUIControl and ReadMail no longer see a gain.
	/// </summary>
	private void EarnHearts()
	{
		DefineNetwork.m_hearts = DefineNetwork.m_responeHearts;
		DefineNetwork.m_responeHearts = 0;
	}

	/// <summary>
	/// Starts a refresh: it sets both refresh flags, raises time to 2.3 and turns input off. The
	/// flags steer UpdateScrollingMyRankCard and the two counting methods into the teardown and
	/// rebuild sequence.
	/// </summary>
	private void RefleshRankList()
	{
		m_changeRanking = DefineRank.m_myRanking;
		m_bReflesh = true;
		m_bRefleshAni = true;
		Time.timeScale = 2.3f;
		transform.parent.collider.enabled = false;
	}


    /// <summary>
    /// Start reads DefineNetwork.m_jsonRankUserList only after this finishes.
    /// </summary>
    private IEnumerator RequestServerGetRankingList()
    {
        // send
        yield return StartCoroutine(DefineNetwork.RequestRankingMessage());
    }

    /// <summary>
    /// Writes each league level's minimum point with a plus sign, and the level's name, into the
    /// division dialog variables level{i}_point and level{i}_name from level 1 up. Level 2 with a
    /// minimum of 500 sets level2_point to 500+.
    /// </summary>
    private void SetLeagueDataTable()
    {
		for (int i = 1; i < SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevelCount(); i++)
        {
            DefineNetwork.sb.AppendFormat("level{0}_point", i);
            m_fsmDialogDivision.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(i).m_MinPoint.ToString() + "+";
            DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

            DefineNetwork.sb.AppendFormat("level{0}_name", i);
            m_fsmDialogDivision.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(i).m_LevelName;
            DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
        }
    }

    /// <summary>
    /// Shows the time left until ToyRaceUtil's next reset, with both times in UTC. Under one hour
    /// it shows minutes and seconds, so 12 minutes 5 seconds reads 12 MINUTES 5 SECONDS. Otherwise
    /// it shows days and hours and drops the minutes, so 1 day 3 hours 40 minutes reads 1 DAYS 3
    /// HOURS. The bracketed codes are NGUI colour tags around each number.
    /// </summary>
    private void SetLeagueEndCountTime()
    {
            // UTC
        System.DateTime now = System.DateTime.UtcNow;
        System.DateTime target= ToyRaceUtil.GetNextResetTime(now);

        System.TimeSpan remainTimes = target.Subtract(now);

        if (remainTimes.Days == 0 && remainTimes.Hours == 0)
        {
            DefineNetwork.sb.AppendFormat("SEASON ENDS IN : [ffd400]{0}[-] MINUTES [ffd400]{1}[-] SECONDS", remainTimes.Minutes, remainTimes.Seconds);
            m_labelLeagueEndTime.text = DefineNetwork.sb.ToString();
            DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
        }
        else
        {
            DefineNetwork.sb.AppendFormat("SEASON ENDS IN : [ffd400]{0}[-] DAYS [ffd400]{1}[-] HOURS", remainTimes.Days, remainTimes.Hours);
            m_labelLeagueEndTime.text = DefineNetwork.sb.ToString();
            DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
        }
    }

    private void SetLeagueRewardPoint()
    {
		m_labelLeagueLevelName.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineRank.m_keyLeague).m_LevelName;
    }

	/// <summary>
	/// Fills the map info dialog and starts the round record request before Start runs.
	/// </summary>
	private void Awake()
	{
		InputDialogMapInfo ();
        ToyRaceUtil.InitEffectSound();
	}





	/// <summary>
	/// The body runs only on the first call. It shows as many slots as the level table row at
	/// m_myLevel - 1 allows and hides every item icon and count. Then it waits for the slot
	/// request, whose success handler fills the used slots. Example: 2 allowed slots out of 4 shows
	/// slots 0 and 1, both empty.
	/// </summary>
	IEnumerator InitSlotItems()
	{
		if (!m_bInitSlotItems) {
			m_bInitSlotItems = true;

			int cntBooster = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo (DefineRank.m_myLevel - 1).m_SlotCount;
			for (int i = 0; i < m_arSlots.Length; i++) {
				if (i < cntBooster) {
					m_arSlots [i].Slot.SetActive (true);
				} else {
					m_arSlots [i].Slot.SetActive (false);
				}
				m_arSlots [i].item.gameObject.SetActive (false);
				m_arSlots [i].count.gameObject.SetActive (false);
			}
			
			yield return StartCoroutine (DefineNetwork.RequestGetSlotInfoMessage (ConnectedGetSlotInfo, CancelledGetSlotInfo));
		}
		yield return null;
	}

	/// <summary>
	/// Hides the three effect objects whenever the component is enabled. ActiveUIControl and
	/// ReadMail activate the heart and coin-add effects again when rewards arrive.
	/// </summary>
	private void OnEnable()
	{
		m_fsmEffectHeart.gameObject.SetActive(false);
		m_fsmEffectCoinAdd.gameObject.SetActive(false);
		m_fsmEffectCoinEnd.gameObject.SetActive(false);
	}

    /// <summary>
    /// The coroutine entry point, which StartRefleshAniRotation also reruns. m_bStarted is left
    /// false, so Update does nothing until ActiveUIControl or EnableStarted runs.
    /// </summary>
    IEnumerator Start()
	{
		Time.timeScale = 2.3f;
	
		if (DefineNetwork.m_idFaceBook == 0) 
		{
			m_goSetNoti.gameObject.SetActive(true);
		}
		else
		{
			m_goSetNoti.gameObject.SetActive(false);
		}
		if (Screen.height <= Screen.width) 
		{		
			m_screenR = Screen.width / (float)Screen.height; 
		} 
		else 
		{		
			m_screenR = Screen.height / (float)Screen.width; 
		}
		// The extra 20 percent lets cards just past the screen edge stay active and loaded.
		m_screenR = m_screenR + (m_screenR * 0.2f);
        
        if (PlayerPrefs.HasKey("KeyMapID"))
        {
            m_labelMapID.text = PlayerPrefs.GetString("KeyMapID");
        }
        else
        {
            m_labelMapID.text = "0";
        }

        if (PlayerPrefs.HasKey("KeyTheme"))
        {
            m_labelTheme.text = PlayerPrefs.GetString("KeyTheme");
        }

        // The old ranking is kept in m_listPrevRanking before the current list and the nearby bots
        // are cleared for the new response.
        DefineRank.m_listPrevRanking.Clear();
        DefineRank.m_listPrevRanking.AddRange(DefineRank.m_listCurrRanking);
        DefineRank.m_listCurrRanking.Clear();
        DefineRank.m_listNearBot.Clear();
        yield return StartCoroutine(RequestServerGetRankingList());
        DefineRank.RankParser(DefineNetwork.m_jsonRankUserList);

		yield return StartCoroutine(InitSlotItems());

        // The player's rank is read only after parsing, and m_centerCard follows it so every
        // animation centres on the player's card.
        m_userRanking = DefineRank.m_myRanking;
        m_centerCard = m_userRanking - 1;

		m_labelLeague.text = DefineRank.m_nameLeague;
		m_labelLeague.MakePixelPerfect();
		m_spriteLeague.spriteName = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineRank.m_keyLeague).m_LevelIconName;
		int i = 0;
		foreach (RankState state in DefineRank.m_listCurrRanking) 
		{
			// Only the entry at the player's index uses the player's prefab. If m_userRanking is 0
			// or beyond the list, every row uses the common prefab.
			Object resource = i == m_userRanking - 1 ? m_resMyrankCard : m_resRankCard;
			CreateRankCard(resource, state);
			i++;
		}

		// A new SpringPanel is added on every run.
		m_springPanel = gameObject.AddComponent<SpringPanel> ();
		
		Search_Ranking_MyRankCard ();
		Search_Center_RankCard ();
		StartAnimation ();

		transform.parent.collider.enabled = false;
        m_bCheckLeagueChanged = false;
        m_bStarted = false;
		m_bFading = false;
        m_btMe.gameObject.SetActive(false);

		m_comSetupUIBG.SetupBackgroundMain (null);
		m_fsmCam.SendEvent("Event_Start");
    }

	// Update is called once per frame
	void Update () 
	{
		// Idle until ActiveUIControl or EnableStarted sets the flag. CheckNotification clears it
		// when it opens a dialog, so only one dialog is raised before the flag is set again.
		if(m_bStarted)
		{		
			CheckMeButton();
			UpdateScrollingMyRankCard ();
			CheckLoadCharacter ();
			CheckNotification();
		}
	}

	/// <summary>
	/// Resumes the per-frame checks that CheckNotification's dialogs pause.
	/// </summary>
	public void EnableStarted()
	{
		m_bStarted = true;
	}
	
	public void DisableStarted()
	{
		m_bStarted = false;
	}

    /// <summary>
    /// Claims the first queued mail and waits for its item request. It then plays the heart effect
    /// or, if hearts did not rise, the coin effect, and opens the toy box tutorial when the
    /// matching reward flag is set. Finally it removes that mail and releases the guard. One mail
    /// is handled per call.
    /// </summary>
    IEnumerator ReadMail()
    {
		if(!m_bReadMailing)
        if (DefineNetwork.m_listMail.Count > 0)
        {
			m_bReadMailing = true;

				yield return StartCoroutine(DefineNetwork.RequestGetMailItemMessage(DefineNetwork.m_listMail[0].Index, 0));
			
				if (DefineNetwork.m_responeHearts > DefineNetwork.m_hearts)
				{
					m_fsmEffectHeart.gameObject.SetActive(true);
					DefineNetwork.m_hearts = DefineNetwork.m_responeHearts;
					DefineNetwork.m_responeHearts = 0;

                    if (m_bRaceReward)
                    {
                        m_bRaceReward = false;
                        m_fsmTutorialToyBox.gameObject.SetActive(true);
                    }
				}
				else if (DefineNetwork.m_responeCoins > DefineNetwork.m_coins)
				{
					m_fsmEffectCoinAdd.gameObject.SetActive(true);
					m_fsmEffectCoinAdd.FsmVariables.GetFsmInt("responeCoins").Value = DefineNetwork.m_responeCoins;
					m_fsmEffectCoinAdd.SendEvent("Event_Start");

					DefineNetwork.m_responeCoins = 0;

                    //Toybox 보상을 받을때 toybox focus.
                    if (m_bToyReward)
                    {
                        m_bToyReward = false;
                        m_fsmTutorialToyBox.gameObject.SetActive(true);
                        DefineCharacter.m_bTutorialToyShop = true;
                    }
				}

				DefineNetwork.m_listMail.RemoveAt(0);
				m_bReadMailing = false;
        }
        yield return null;
    }

    /// <summary>
    /// Picks at most one dialog per call. Queued mail comes first: it zeroes the mail count, shows
    /// the dialog for the first mail's type and pauses Update, leaving the mail queued for
    /// ReadMail. An unknown type logs and falls through to the round reward check. Next come a
    /// pending round reward, then a league-change check once per Start, and on later calls a stage
    /// change that waits until the mail count is zero.
    /// </summary>
    private void CheckNotification()
    {
        //Mail알림 메세지제이기전에 우편함확인부터해야하고 하나씩 확인하고 다음메세지 체크
        if(m_bReadMailing)
            return;

        if (DefineNetwork.m_listMail != null && DefineNetwork.m_listMail.Count > 0)
        {
            // Zeroing the count here lets the stage-change branch run once the mail queue has been
            // worked through.
            DefineRank.m_mailCount = 0;
            switch (DefineNetwork.m_listMail[0].MsgType)
            {
                case (int)DefineNetwork.MAIL_TYPE.EMAIL_TOP_RANK:
                    {
                        m_bStarted = false;
                        m_labelRewardCoins.text = DefineNetwork.m_listMail[0].ItemCount.ToString();
                        if (!string.IsNullOrEmpty(DefineNetwork.m_listMail[0].Description))
                        {
							m_labelLeagueLevel.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineNetwork.m_listMail[0].Description).m_LevelName.ToUpper();
							m_spriteLeagueLevel.spriteName = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineNetwork.m_listMail[0].Description).m_LevelIconName;
                        }
                        else
                        {
                            DebugLog.e("Error. not received League Key from sever.");
                        }
                        m_fsmCam.SendEvent("Event_ViewDialogSeasonReward");
                    }
                    return;

                case (int)DefineNetwork.MAIL_TYPE.EMAIL_TOP_RANK_DAY:
                    {
                        m_bStarted = false;
                        m_fsmCam.FsmVariables.GetFsmString("toHeart").Value = DefineNetwork.m_listMail[0].ItemCount.ToString();
                        m_fsmCam.SendEvent("Event_ViewDialogRoundReward");
                    }
                    return;

                case (int)DefineNetwork.MAIL_TYPE.EMAIL_GAME_EVENT:
                    {
                        m_bStarted = false;

						m_fsmCam.FsmVariables.GetFsmString("toHeart").Value = DefineNetwork.m_listMail[0].ItemCount.ToString();

                        m_fsmCam.SendEvent("Event_ViewDialogRaceReward");
                        m_bRaceReward = true;
                    }
                    return;
                    //끝나고 토이박스 포커스 ㄱㄱ
                case (int)DefineNetwork.MAIL_TYPE.EMAIL_TOY_BUY:
                    {
                        m_bStarted = false;
						m_fsmCam.FsmVariables.GetFsmString("toCoin").Value = DefineNetwork.m_listMail[0].ItemCount.ToString();

                        m_fsmCam.SendEvent("Event_ViewDialogToyReward");
                        m_bToyReward = true;
                    }
                    return;

                case (int)DefineNetwork.MAIL_TYPE.EMAIL_LEVELUP:
                    {
                        m_bStarted = false;

                        // toType becomes 0, 1 or 2 for the three keys below. Any other ItemKey
                        // leaves toType at whatever the FSM last held, and only the level is
                        // written.
                        if (DefineNetwork.m_listMail[0].ItemKey == 1001)    //보상타입 코인
                        {
                            m_fsmCam.FsmVariables.GetFsmInt("toType").Value = 0;
                            m_fsmCam.FsmVariables.GetFsmString("toCoin").Value = DefineNetwork.m_listMail[0].ItemCount.ToString();
                        }
                        else if (DefineNetwork.m_listMail[0].ItemKey == 1000)    //보상타입 하트
                        {
							m_fsmCam.FsmVariables.GetFsmInt("toType").Value = 1;							
							m_fsmCam.FsmVariables.GetFsmString("toHeart").Value = DefineNetwork.m_listMail[0].ItemCount.ToString();
                        }
                        else if (DefineNetwork.m_listMail[0].ItemKey == 1002)    //보상타입 슬롯
                        {
                            m_fsmCam.FsmVariables.GetFsmInt("toType").Value = 2;							
                        }

						m_fsmCam.FsmVariables.GetFsmString("toLevel").Value = DefineRank.m_myLevel.ToString();
                        m_fsmCam.SendEvent("Event_ViewDialogLevelReward");
                    }
                    return;

                default:
                    {
                        DebugLog.e("Error. Not find mail type");
                    }
                    break;
            }
        }

        if (DefineNetwork.m_bRoundReward)
        {
            m_bStarted = false;
            DefineNetwork.m_bRoundReward = false;
            m_fsmCam.SendEvent("Event_ViewDialogRoundReward");
			return;
        }

        //리더보드 변경이 있었는지 체크
        if (!m_bCheckLeagueChanged)
        {
            m_bCheckLeagueChanged = true;
            // The stored pair is [user key, league key]. The dialog appears only when the same
            // user's league differs from the stored one. The pair is then overwritten with the
            // current values in every case, so each change is announced once.
            if (PlayerPrefs.HasKey("ToyRaceLeagueKey"))
            {
                string[] checkKey;
                checkKey = PlayerPrefsX.GetStringArray("ToyRaceLeagueKey");
                if (checkKey[0] == DefineNetwork.m_ukey)
                {
                    if (DefineRank.m_keyLeague != checkKey[1])
                    {
                        m_bStarted = false;
                        m_fsmCam.SendEvent("Event_ViewDialogDivision");
                    }
                }
            }
            string[] strKey = new string[2];
            strKey[0] = DefineNetwork.m_ukey;
            strKey[1] = DefineRank.m_keyLeague;
            PlayerPrefsX.SetStringArray("ToyRaceLeagueKey", strKey);
        }
        else
        {
            //경기가 끝났는지 확인
            if (DefineNetwork.m_bChangeStage && DefineRank.m_mailCount == 0)
            {
                m_bStarted = false;
                DefineNetwork.m_bChangeStage = false;

                // Opens the map info dialog, preselecting the stage from ToyRaceMapID with the
                // same offset and fallback as ActiveUIControl, then fades it in.
                m_fsmDialogMapInfo.gameObject.SetActive(true);

                if (PlayerPrefs.HasKey("ToyRaceMapID"))
                {
                    int key = PlayerPrefs.GetInt("ToyRaceMapID") - 60000;
                    if (key < SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount())
                    {
                        m_fsmDialogMapInfo.FsmVariables.GetFsmInt("openStage").Value = key;
                    }
                    else
                    {
                        m_fsmDialogMapInfo.FsmVariables.GetFsmInt("openStage").Value = 0;
                    }
                }

                m_fsmDialogMapInfo.SendEvent("Event_FadeOn");
            }
        }
    }

    /// <summary>
    /// Reads map data entries 0, 5 and 10 for the three theme names and writes each stage name into
    /// Stage{n}Name, with n counted from 1. It then starts the round record request, whose success
    /// handler fills Stage{n}Star.
    /// </summary>
    private void InputDialogMapInfo()
    {
		m_fsmDialogMapInfo.FsmVariables.GetFsmString("themeAName").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(0).m_ThemeName;
		m_fsmDialogMapInfo.FsmVariables.GetFsmString("themeBName").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(5).m_ThemeName;
		m_fsmDialogMapInfo.FsmVariables.GetFsmString("themeCName").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(10).m_ThemeName;

		for (int i = 0; i < SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount(); i++)
		{
			DefineNetwork.sb.AppendFormat("Stage{0}Name", i + 1);
			m_fsmDialogMapInfo.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(i).m_StageName;
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
		}

        StartCoroutine(DefineNetwork.RequestRoundRecordMessage(1, RoundRecordConnected, RoundRecordCancled));
    }

    /// <summary>
    /// Pads the current ranking to 20 entries with bots whose points are drawn from the player's
    /// league range. It then sorts every entry by points, renumbers ranks from 1, and finds the
    /// player by matching id to DefineNetwork.m_ukey to reset m_userRanking and m_centerCard.
    /// Finally it collects nearby bots. With 20 or more entries, no bot is added.
    /// </summary>
    private void CreateBotNUserCard()
    {
		DT_Ranking_Level_Info dtLevel = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineRank.m_keyLeague);
        int countCreateBot = 20 - DefineRank.m_listCurrRanking.Count;
        var listBotPoint = new List<int>();
        for (int i = 0; i < countCreateBot; i++)
        {
            // Integer Random.Range excludes the maximum, so a range of 100 to 200 gives 100 to
            // 199.
            int point = Random.Range(dtLevel.m_MinPoint, dtLevel.m_MaxPoint);
            listBotPoint.Add(point);
        }

        int cnt = DefineRank.m_listCurrRanking.Count;
        foreach (int point in listBotPoint)
        {
            RankState st = new RankState();
			// Bots take name table rows from the current list length upward. With 13 real entries,
			// the first bot uses row 13 and gets rank 14 before sorting.
			st.id = SingletonMonoBehaviour<DataTableManager>.Instance.GetBotName(cnt).m_ID;
			st.bMine = false;
			st.strDivision = string.Empty;
			st.ranking = (cnt + 1);
			st.name = SingletonMonoBehaviour<DataTableManager>.Instance.GetBotName(cnt).m_BotName;
			// Random.Range(0, 3) picks 0, 1 or 2, so charKey is 10000 to 10002, and the default
			// parts come from that character's row.
			st.selCharacter = (CHARACTERS)(Random.Range(0, 3));
			st.charKey = 10000 + (int)st.selCharacter;
			st.point = point; 
			st.parts1 = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(st.charKey.ToString()).m_DefaultPartsID1; 
			st.parts2 = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(st.charKey.ToString()).m_DefaultPartsID2;
			st.parts3 = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(st.charKey.ToString()).m_DefaultPartsID3;
			DefineRank.m_listCurrRanking.Add(st);
            cnt++;
        }

        // Higher points come first. Equal points compare as 0, and List.Sort is unstable, so tied
        // entries may end in either order.
        DefineRank.m_listCurrRanking.Sort((st1, st2) =>
        {
            if (st1.point == st2.point)
                return 0;
            if (st1.point > st2.point)
                return -1;
            else
                return 1;
        });

        cnt = 0;
        // The sorted entries are copied out and added back so each gets ranking = position + 1. If
        // no id matches m_ukey, m_userRanking and m_centerCard keep their earlier values.
        RankState[] sta = DefineRank.m_listCurrRanking.ToArray();
        DefineRank.m_listCurrRanking.Clear();
        foreach (RankState st in sta)
        {
            RankState st1 = st;
            st1.ranking = cnt + 1;
            if (st1.id.ToString() == DefineNetwork.m_ukey)
            {
                DebugLog.m("Find User State");
                m_userRanking = DefineRank.m_myRanking = st1.ranking;
                m_centerCard = m_userRanking - 1;
            }
            DefineRank.m_listCurrRanking.Add(st1);
            cnt++;
        }
        NearByBot();
    }

    /// <summary>
    /// Adds the closest bot ranked above the player and up to two closest bots ranked below. A bot
    /// is an id from 90000 up to, but not including, 90000 plus the bot name count. Example: the
    /// player at index 5 with bots at 3, 7, 8 and 9 adds 3, 7 and 8.
    /// </summary>
    private void NearByBot()
    {

        for (int i = m_centerCard - 1; i >= 0; i--)
        {
            int botFirstKey = 90000;
            int botLastKey = 90000 + SingletonMonoBehaviour<DataTableManager>.Instance.GetBotNamesCount();
            if (DefineRank.m_listCurrRanking[i].id >= botFirstKey && DefineRank.m_listCurrRanking[i].id < botLastKey)
            {
                DefineRank.m_listNearBot.Add(DefineRank.m_listCurrRanking[i]);
                break;
            }
        }
        int cnt = 0;
        for (int i = m_centerCard + 1; i < DefineRank.m_listCurrRanking.Count; i++)
        {
            int botFirstKey = 90000;
            int botLastKey = 90000 + SingletonMonoBehaviour<DataTableManager>.Instance.GetBotNamesCount();
            if (DefineRank.m_listCurrRanking[i].id >= botFirstKey && DefineRank.m_listCurrRanking[i].id < botLastKey)
            {
                DefineRank.m_listNearBot.Add(DefineRank.m_listCurrRanking[i]);
                cnt++;
                if (cnt >= 2)
                    break;
            }
        }
    }

	// bgm & Sound

	private void BgmUIPlay()
	{
		ToyRaceUtil.UIBgmPlay ();
	}

	private void BgmUIStop()
	{
		ToyRaceUtil.UIBgmStop ();
	}

	private void EffectSoundPlay()
	{
		ToyRaceUtil.UIEffectSoundPlay ();
	}

	private void EffectSoundStop()
	{
		ToyRaceUtil.UIEffectSoundStop ();
	}

	// Profile

	private void SetUserKey(string userKey)
	{
		// Stores the key for the next OpenProfile request and clears the photo and XP gauge from
		// the previous profile before the new one loads.
		DebugLog.m ("Profile set userKey");
		DebugLog.m (userKey);
		m_profileUserKey = userKey;
		m_texProfilePhoto.mainTexture = null;

        m_sprProfileXPGuage.gameObject.SetActive(false);
	}

	private void OpenProfile(Vector3 pos)
	{
		DebugLog.m ("Open Profile ");
		// Limits the main camera's input to the Default layer while the profile request runs.
		// ConnectedProfile and ErrorProfile both restore the UI layer.
		m_camMain.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		
		// The dialog opens from the tapped card's position in panel space, lifted by 120.
		m_fsmDialogProfile.FsmVariables.FindFsmVector3("startPos").Value = m_scrollView.transform.localPosition + pos + Vector3.up * 120;
		StartCoroutine(DefineNetwork.RequestProfileMessage(m_profileUserKey, ConnectedProfile, ErrorProfile));
	}

	private void ConnectedProfile(BuddyRunPacket.Response.CResponseGetProfile profile)
	{
		DebugLog.m (" Connected Success Profile");
		m_camMain.eventReceiverMask = 1 << LayerMask.NameToLayer("UI");
		m_fsmDialogProfile.gameObject.SetActive (true);

		if(profile.FacebookID != 0)
		{		
			SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, profile.FacebookID.ToString(), m_texProfilePhoto, CallbackFacebookPhoto);
		}
		
		int level = DefineRank.GetExpToLevel(profile.Exp);
		m_fsmDialogProfile.FsmVariables.GetFsmString ("profile_nickname").Value = profile.NickName;
		m_fsmDialogProfile.FsmVariables.GetFsmString ("profile_level").Value = level.ToString ();
        // The # ##0 pattern puts a literal space before the last three digits, so 1234 shows as 1
        // 234.
        m_fsmDialogProfile.FsmVariables.GetFsmString("profile_record1st").Value = string.Format("{0:# ##0}", profile.Record_1st);
        m_fsmDialogProfile.FsmVariables.GetFsmString("profile_record2nd").Value = string.Format("{0:# ##0}", profile.Record_2nd);
        m_fsmDialogProfile.FsmVariables.GetFsmString("profile_record3rd").Value = string.Format("{0:# ##0}", profile.Record_3rd);
        m_fsmDialogProfile.FsmVariables.GetFsmString("profile_record4th").Value = string.Format("{0:# ##0}", profile.Record_4th);
        m_fsmDialogProfile.FsmVariables.GetFsmString("profile_recordRetired").Value = string.Format("{0:# ##0}", profile.Record_Retired);
        m_fsmDialogProfile.FsmVariables.GetFsmString("profile_recordTotal").Value = string.Format("{0:# ##0}", profile.Record_1st + profile.Record_2nd + profile.Record_3rd + profile.Record_4th + profile.Record_Retired);
		m_fsmDialogProfile.FsmVariables.GetFsmString ("profile_toyCount").Value = profile.CharcterKey.Length.ToString ();

		// At the top level the text reads MAX and the gauge is full at 302 wide.
		if (level == SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelCount())
		{
			m_fsmDialogProfile.FsmVariables.GetFsmString("profile_exp").Value = "MAX";
			m_sprProfileXPGuage.gameObject.SetActive(true);
			m_sprProfileXPGuage.width = 302;
		}
		else
		{
			// Progress within the current level. With row minimums of 200 at index level - 1 and
			// 500 at index level, an exp of 350 gives 150 / 300, 50 percent, a gauge 151 wide.
			int current = profile.Exp - SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(level - 1).m_MinExp;
			int max = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(level).m_MinExp - SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(level - 1).m_MinExp;

			DefineNetwork.sb.AppendFormat("{0} / {1}", current.ToString(), max.ToString());
			m_fsmDialogProfile.FsmVariables.GetFsmString("profile_exp").Value = DefineNetwork.sb.ToString();
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

			float expRate = (float)current / (float)max * 100f;
			int gaugeW = (int)(302 * expRate / 100f);
			// A zero width leaves the gauge hidden, as SetUserKey left it.
			if (gaugeW > 0)
			{
				m_sprProfileXPGuage.gameObject.SetActive(true);
				m_sprProfileXPGuage.width = gaugeW;
			}
		}


		// The toy box coroutine runs on its own, and the strip position is reset straight away
		// below without waiting for it.
		StartCoroutine (LoadProfileToyBox (profile));
		
		SpringPanel[] sP = m_panelScrollProfileToyBox.GetComponents<SpringPanel>();
		if(sP.Length > 0){
			foreach(SpringPanel sp in sP){
				DestroyImmediate(sp);
			}
		}
		
		// Dragging and restriction are switched off while the strip is moved back to zero, then
		// restored.
		m_scrollViewProfileToyBox.dragEffect = UIScrollView.DragEffect.None;
		m_scrollViewProfileToyBox.restrictWithinPanel = false;
		m_panelScrollProfileToyBox.transform.localPosition = Vector3.zero;
		m_scrollViewProfileToyBox.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
		m_scrollViewProfileToyBox.restrictWithinPanel = true;

		m_fsmCam.SendEvent ("Event_ViewDialogProfile");
	}

	/// <summary>
	/// Rebuilds the profile's toy box strip. It clears the list, destroys every child of the strip,
	/// creates one card per character key and passes the strip length to the dialog. It waits 0.35
	/// scaled seconds before loading the characters.
	/// </summary>
	IEnumerator LoadProfileToyBox(BuddyRunPacket.Response.CResponseGetProfile profile)
	{
		m_listProfileToyBox.Clear();
		for(int i=0; i<m_panelScrollProfileToyBox.transform.childCount; i++)
		{
			// DestroyImmediate removes the child at once, so stepping i back destroys child 0
			// again until none remain.
			DestroyImmediate(m_panelScrollProfileToyBox.transform.GetChild(i).gameObject);
			i--;
		}
		
		for(int i=0; i<profile.CharcterKey.Length; i++)
		{
			CreateProfileToyBox(m_resProfileToyBox, null, i); 
		}
		
		m_fsmDialogProfile.FsmVariables.GetFsmFloat("scrollBarLength").Value = m_profileToyBoxScrollView;
		
		yield return new WaitForSeconds(0.35f);
		
		CreateProfileToyBoxLoadCharacter();
		
		yield return null;
	}
	
	private float m_profileToyBoxScrollView;

	/// <summary>
	/// Places card indx in a strip starting at local x -318 plus half a card, with cards one width
	/// apart and no gap. It copies the character id and the first three item keys, and sets the
	/// strip length to the end of this card. With 120-wide cards, card 2 is centred at -318 + 60 +
	/// 240 = -18 and the length becomes 360.
	/// </summary>
	private void CreateProfileToyBox (Object res, BuddyRunPacket.Response.CharInfo ch, int indx)
	{
		if (res == null || ch == null) 
		{ 
			DebugLog.e ("Error. null"); return; 
		}
		
		UISprite spritePartsCard;
		spritePartsCard = ((GameObject)Instantiate(res)).GetComponent<UISprite>();
		if (spritePartsCard == null) 
		{ 
			DebugLog.e ("Error not RankCard resource"); return; 
		}
		
		spritePartsCard.gameObject.name = res.name;
		spritePartsCard.transform.parent = m_panelScrollProfileToyBox.transform;
		spritePartsCard.transform.localPosition = Vector3.zero;
		spritePartsCard.transform.localRotation = Quaternion.identity;
		spritePartsCard.transform.localScale = Vector3.one;
		spritePartsCard.gameObject.layer = m_panelScrollProfileToyBox.gameObject.layer;
		
		float x;
		x = -318 + spritePartsCard.width / 2;

		float vx = spritePartsCard.width * indx;
		spritePartsCard.transform.localPosition = new Vector3(x + vx, 0, 0);
		
		CharacterCardState rankState = spritePartsCard.GetComponent<CharacterCardState>();
		if (rankState == null) return;

		rankState.m_background = spritePartsCard.transform;

		rankState.m_characterId = ch.CharKey.ToString ();
		// ItemKey must hold at least three entries.
		rankState.parts1 = ch.ItemKey [0];
		rankState.parts2 = ch.ItemKey [1];
		rankState.parts3 = ch.ItemKey [2];
		
		m_listProfileToyBox.Add(rankState);

		m_profileToyBoxScrollView = vx + spritePartsCard.width;
	}

	private void CreateProfileToyBoxLoadCharacter()
	{
		for(int i = 0; i < m_listProfileToyBox.Count; i++)
		{
			m_listProfileToyBox[i].LoadCharacter(0.7f,20f,100); 
		}
	}

	private void ErrorProfile()
	{
		DebugLog.m(" Error. Failed Get Profile");
		// Only the input mask is restored, and the profile dialog stays closed.
		m_camMain.eventReceiverMask = 1 << LayerMask.NameToLayer("UI");
	}

	// Callback
	
	public	void		CallbackFacebookPhoto (Texture2D picture, UITexture source)
	{
		// Shared by card photos and the profile photo: the texture goes to whichever UITexture the
		// request named.
		DebugLog.m ("Call back Facebook Photo");
		DebugLog.m (source.ToString ());
		source.mainTexture = picture;
	}

    private void RoundRecordConnected(BuddyRunPacket.Response.CResponseStageRecord record)
    {
        for (int i = 0; i < record.RecordData.Length; i++)
        {
            // Turns each MapID into the same 1-based stage number InputDialogMapInfo uses. MapID
            // 60004 sets Stage5Star to that record's reward.
            int stage = record.RecordData[i].MapID - 60000 + 1;
            DefineNetwork.sb.AppendFormat("Stage{0}Star", stage);
            m_fsmDialogMapInfo.FsmVariables.GetFsmInt(DefineNetwork.sb.ToString()).Value = record.RecordData[i].ResultReward;
            DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
        }
    }

    private void RoundRecordCancled()
    {

    }

	#region SlotItems
	
	/// <summary>
	/// Indexed in step with DefineNetwork.m_arrSlotIDs and m_arrSlotCounts.
	/// </summary>
	public SlotActives[] m_arSlots;
	
	public SetupSlotItem m_seuptSlotItem;
	
	/// <summary>
	/// Shows slot indx with its icon and count. The icon row is id minus 240000, so id 240003 reads
	/// row 3. Any exception, such as an index outside m_arSlots, is logged, and the slot may be
	/// left partly set.
	/// </summary>
	public void SetSlotItems(int indx, int id, string count){
		try{
			m_arSlots[indx].item.gameObject.SetActive(true);
			m_arSlots[indx].count.gameObject.SetActive(true);
			
			m_arSlots[indx].item.spriteName = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(id - 240000).m_IconImageFileName;
			m_arSlots[indx].count.text = count;
		}catch(System.Exception e){
			Debug.LogError(e.ToString());
		}
	}
	
	//빈슬롯 액션
	public void SetEmptySlotItems(int indx){
		// Hides only the item icon, and the count label keeps its state.
		try{
			m_arSlots[indx].item.gameObject.SetActive(false);
		}catch(System.Exception e){
			Debug.LogError(e.ToString());
		}
	}
	
	#endregion
	
	private void ConnectedGetSlotInfo(BuddyRunPacket.Response.CResponeCommon respone)
	{
		
		// Fills slot i for every non-zero id from DefineNetwork's static arrays. A zero id leaves
		// the slot empty, as InitSlotItems set it.
		for(int i = 0 ; i < DefineNetwork.m_arrSlotIDs.Length ; i++)
		{
			if(DefineNetwork.m_arrSlotIDs[i] != 0)
			{
				SetSlotItems(i, DefineNetwork.m_arrSlotIDs[i], DefineNetwork.m_arrSlotCounts[i].ToString());
			}
		}
	}
	
	private void CancelledGetSlotInfo(){
		DebugLog.w("Cancelled Get Slot Info");
	}
}
