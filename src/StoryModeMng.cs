using UnityEngine;

using Pd = PlayerData;

/// <summary>
/// Story-mode override of PlayMng. While bonusStage is set, every override defers to the base class
/// unchanged; otherwise racers are bound to the scene's scripted AI objects and race events are
/// passed to the story scene's state machine.
/// </summary>
public class StoryModeMng : PlayMng
{
    /// <summary> 보너스 스테이지 여부 </summary>
    public static bool bonusStage = false;

    /// <summary> 테스트 모드 </summary>
    public bool testMode = false;

    /// <summary> 스토리모드 플레이 씬 </summary>
    public StoryModeScene storyScene { get; set; }

    /// <summary> 스토리모드 초기화 </summary>
    static public StoryModeMng GetInstance()
    {
        // The singleton is typed as PlayMng, so this returns null when the active manager is not a
        // StoryModeMng.
        return SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance as StoryModeMng;
    }

    /// <summary> 게임 초기화 </summary>
    public override bool InitiateGame(StartGameInfo game)
    {
        bool result = base.InitiateGame(game);
        return result;
    }

    /// <summary> Recorder 한테 설정한 Booster 로 툴팁 위치 Setting 하라고 알려줌. </summary>
    public override void InitiateRecorder()
    {
        if (players != null)
        {
            for (int i = 0; i < players.Length; ++i)
            {
                players[i].source.boosterObject.Initiate();
            }
        }
    }

    /// <summary> 히로인 캐릭터 생성 </summary>
    protected override Character CreateHeroine(PlayerData data, CharacterSource character, int playerIdx, long snsId)
    {
        // Falls back to the normal heroine setup in a bonus stage or when the scene has no heroine
        // AI object, so storyScene must be set before this runs outside bonus stages.
        if ( bonusStage ||
             null == storyScene.heroineAI ) {
            return base.CreateHeroine(data, character, playerIdx, snsId);
        }

        CharacterData ch = character.data;
        GameObject root = BuddyUtil.CreateGameObject("Root_Player1", transform, true, null, -1, null, false);
        character.rootObj.transform.parent = root.transform;
        character.rootObj.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        character.rootObj.transform.localScale = Vector3.one;

        // Create Audio Listener.
        character.rootObj.AddComponent<AudioListener>();

        // GetComponents returns an empty array rather than null when nothing matches, so this
        // check does not catch a missing Controller; controllers[0] below then throws on an empty
        // array.
        Controller[] controllers = storyScene.heroineAI.GetComponents<Controller>();
        if ( controllers == null )
        {
            Debug.LogError("Failed to get components from heroine AI game object.");
            return null;
        }

        // The heroine's root object is reparented under the scene's heroine AI object, so it
        // follows that object's transform instead of Root_Player1.
        BuddyUtil.SetParent(character.rootObj.transform, storyScene.heroineAI.transform, true);

        Character newCharacter = character.gameObject.AddComponent<Character>();
        for (int i = 0; i < controllers.Length; ++i)
            controllers[i].Initiate(newCharacter, ch, 0.0f);

        heroinePlayer = newCharacter;
        // The first Controller on the AI object becomes the character's main controller, so
        // component order on that object matters.
        newCharacter.Initiate(data, character, controllers[0], null, snsId);

        return newCharacter;
    }

    /// <summary> 녹화된 캐릭터 생성 </summary>
    protected override Character CreateRecordedPlayer(EventBinaryRecorderData recordData, CharacterSource character, int playerIdx, long ukey, long snsId)
    {
        if ( bonusStage ) {
            return base.CreateRecordedPlayer(recordData, character, playerIdx, ukey, snsId);
        }

        CharacterData ch = recordData.characterData;
        character.data = ch;
        GameObject root = BuddyUtil.CreateGameObject("Root_Player" + (playerIdx + 1), transform, true, null, -1, null, false);
        character.rootObj.transform.parent = root.transform;
        character.rootObj.transform.localScale = Vector3.one;
        
        // Recorded racers start at playerIdx 1, so slot 0 of etcCharacterAIs serves player index
        // 1; the array needs at least playerIdx entries.
        GameObject etcObj = storyScene.etcCharacterAIs[playerIdx-1];
        Controller[] contrs = etcObj.GetComponents<Controller>();
        if( null == contrs ) {
            Debug.LogError("Failed to get components from heroine AI game object.");
            return null;
        }

        BuddyUtil.SetParent(character.rootObj.transform, etcObj.transform, true);

        Character newCharacter = character.gameObject.AddComponent<Character>();
        newCharacter.UKey = ukey;

        EventBinaryRecordedController recordContr = null;
        for (int i = 0; i < contrs.Length; ++i) {
            contrs[i].Initiate(newCharacter, ch, 0.0f);
            // Only the last EventBinaryRecordedController found receives the recorded data; racers
            // without one get no replay import.
            if (contrs[i] is EventBinaryRecordedController)
                recordContr = contrs[i] as EventBinaryRecordedController;
        }

        // The record is imported only after every controller has been initiated against the new
        // character.
        if (recordContr != null)
            recordContr.ImportRecordedData(recordData);

        newCharacter.Initiate(recordData.player, character, contrs[0], null, snsId);
        newCharacter.name = "_recorded_obj_" + playerIdx;
        return newCharacter;
    }

    /// <summary> 레이서들 정렬 </summary>
    public override void ArrangeLane()
    {
        // Bonus Stage 는 기존의 배치를 그대로 사용.
        if ( bonusStage ) {
            // Outside bonus stages lanes are left as they are, since racers are already positioned
            // by their AI objects.
            base.ArrangeLane();
            return;
        }
    }

    /// <summary> 새롭게 게임 시작 </summary>
    public override void StartGame()
    {
        // Bonus Stage 는 기존의 코드를 그대로 사용.
        if ( bonusStage ) {
            base.StartGame();
            return;
        }

        goalinCnt = 0;
        startedRetire = false;
        isHeroineGoalin = false;
        curRetireTime = 0f;
        nCurRetireTime = 0;

        int count = players != null ? players.Length : 0;
        // Every racer except index 0 is hidden and has its colour rate halved, so the player in
        // slot 0 keeps full colour.
        for (int i = 1; i < count; ++i)
        {
            players[i].gameObject.SetActive(false);
            players[i].source.MultiplyRateColor(0.5f);
        }

        if (arAIController != null)
        {
            for (int i = 0; i < arAIController.Length; ++i)
                arAIController[i].InitiateAI(i);
        }

        // 카메라 초기 설정
        SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.InitiateEtc(heroinePlayer);
        SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.SetCameraDistance(cameraDistance);

        // 스타트 준비
        startReady = true;
        ResponseToObserver((object)PlayMng.Event.StartReady, null);
        // All racers are reactivated only after StartReady has gone to observers.
        for (int index = 0; index < count; ++index) {
            players[index].gameObject.SetActive(true);
            players[index].InitiateSpecialItem();
            players[index].CheckAnimation();
            players[index].GetController().FirstFall();
        }
        // Forces a full collection before the race begins, so a pause there is not taken mid-race.
        System.GC.Collect();
        if ((Object)SingletonMonoBehaviour<FlurryMng>.Instance != (Object)null)
            SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent("Race_StartRace");
        if ((Object)SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance != (Object)null)
            SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent("In Game", "Race_StartRace", "Race_StartRace", 5);

        if ((Object)heroinePlayer != (Object)null)
        {
            RocketObject component = heroinePlayer.GetComponentInChildren<RocketObject>();
            if ((Object)component != (Object)null)
                heroineMoveUpSoundIdx = component.moveupSoundIdx;
        }

        // 상황극을 시작한다.
        storyScene.StartLogic();

        // 선수 분 정렬.
        StartRace();
    }

    /// <summary> MapTrigger 에 캐릭터들이 들어온 순간 호출 됨. </summary>
    public void OnMapTriggerEnter( int triggerIdx )
    {
        storyScene.SendFsmEvent("EVT_TriggerEnter", "triggerIndex", triggerIdx );
    }

    /// <summary> 착지 마무리 </summary>
    public void EndedLanding()
    {
        storyScene.SendFsmEvent("EVT_EndedLanding");

    }

    /// <summary> 게임 중 호출 되는 함수 </summary>
    protected override void FixedUpdate()
    {
        if ( bonusStage ) {
            base.FixedUpdate();
            return;
        }

        if (isPause || players == null)
            return;
        
        if (lstGoalInPlayer.Count != 0)
        {
            // Ranking for racers that finished this step: the list is ordered by goal time, with
            // the heroine first on a tie, and equal times share a rank. For example, with
            // goalinCnt 5 and three new finishers at times 10, 10 and 12, they get ranks 3, 3 and
            // 4.
            int heroineRanking = goalinCnt - lstGoalInPlayer.Count;
            for (int i = 0; i < lstGoalInPlayer.Count - 1; ++i)
            {
                for (int j = i + 1; j < lstGoalInPlayer.Count; ++j)
                {
                    if (lstGoalInPlayer[i].goalTime > lstGoalInPlayer[j].goalTime || lstGoalInPlayer[i].goalTime == lstGoalInPlayer[j].goalTime && IsHeroine(lstGoalInPlayer[j]))
                    {
                        Character character = lstGoalInPlayer[i];
                        lstGoalInPlayer[i] = lstGoalInPlayer[j];
                        lstGoalInPlayer[j] = character;
                    }
                }
            }

            int rank = goalinCnt - lstGoalInPlayer.Count + 1;
            float time = lstGoalInPlayer[0].goalTime;
            for (int index = 0; index < lstGoalInPlayer.Count; ++index)
            {
                if (lstGoalInPlayer[index].goalTime > (double)time)
                {
                    ++rank;
                    time = lstGoalInPlayer[index].goalTime;
                }
                lstGoalInPlayer[index].ranking = rank;
                if (IsHeroine(lstGoalInPlayer[index]) && !lstGoalInPlayer[index].isRetire)
                {
                    // A replay upload and a goal event to the state machine happen only for a
                    // heroine who actually finished, not one who was retired.
                    UploadReplay(lstGoalInPlayer[index].playerData, lstGoalInPlayer[index].coin, rank);
                    storyScene.SendFsmEvent("EVT_HeroineGoalIn", "heroineRanking", rank );
                }
            }
            // Cleared after every pass, so each finisher is ranked only once.
            lstGoalInPlayer.Clear();
        }
        ResponseToObserver((object)PlayMng.Event.FixedUpdated, (object)null);
        for (int index = 0; index < players.Length; ++index)
        {
            // Racers are updated by hand each fixed step, and their flight distances are stored in
            // step with players before any sorting.
            players[index].ForcedFixedUpdate();
            arFlightDist[index] = players[index].GetFlightDistance();
        }
        if (!startedGame)
            return;
        playTime += Time.fixedDeltaTime;
        // players itself is re-sorted by flight distance, farthest first, so after the race starts
        // index 0 is the leader rather than a fixed racer.
        for (int index1 = 0; index1 < players.Length - 1; ++index1)
        {
            for (int index2 = index1 + 1; index2 < players.Length; ++index2)
            {
                if (arFlightDist[index1] < arFlightDist[index2])
                {
                    float num = arFlightDist[index1];
                    arFlightDist[index1] = arFlightDist[index2];
                    arFlightDist[index2] = num;
                    Character player = players[index1];
                    players[index1] = players[index2];
                    players[index2] = player;
                }
            }
        }
        // Racers still running are ranked after all finishers; racers with equal distance share a
        // rank. For example, with goalinCnt 2 and distances 50, 50 and 30, the ranks are 3, 3 and
        // 4.
        int ranking = goalinCnt;
        float num1 = float.MaxValue;
        for (int index = 0; index < players.Length; ++index)
        {
            if (!players[index].isGoalin)
            {
                if (arFlightDist[index] < num1)
                {
                    num1 = arFlightDist[index];
                    ++ranking;
                }
                if (players[index].ranking != ranking)
                {
                    players[index].ranking = ranking;
                    if (IsHeroine(players[index]))
                        ResponseToObserver((object)PlayMng.Event.HeroineRankingChanged, (object)ranking);
                }
            }
        }
        // Vertical camera follow starts once, when the heroine, or the leading racer if there is
        // no heroine, passes camFollowDistance.
        if (!overFollowDist)
        {
            float flightDistance = 0;
            if ((Object)heroinePlayer != (Object)null)
                flightDistance = heroinePlayer.GetFlightDistance();
            else
                flightDistance = players[0].GetFlightDistance();
            if (flightDistance >= camFollowDistance)
            {
                overFollowDist = true;
                SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.StartCameraVerticalFollow(camFollowSpeed);
            }
        }
        if (startedRetire)
        {
            if (curRetireTime >= retireTime)
            {
                for (int index = 0; index < players.Length; ++index)
                {
                    // When time runs out, every racer still running is retired and counted as
                    // finished, so the next step ranks them with the other finishers.
                    if (!players[index].isGoalin)
                    {
                        players[index].Retire();
                        ++goalinCnt;
                        lstGoalInPlayer.Add(players[index]);
                        overFollowDist = true;
                        SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.EndCameraVerticalFollow();
                    }
                }
                if (!isHeroineGoalin && (Object)heroinePlayer != (Object)null)
                {
                    ResponseToObserver((object)PlayMng.Event.RetireHeroine, null);
                    if ((Object)SingletonMonoBehaviour<FlurryMng>.Instance != (Object)null)
                        SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent("Race_Retired");
                    if ((Object)SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance != (Object)null)
                        SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent("In Game", "Race_Retired", "Race_Retired", 5);
                    SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound(SoundMng.GamePlaySound.Retired);
                }
                ResponseToObserver((object)PlayMng.Event.RetireCount, (object)0);
                startedRetire = false;
            }
            else
            {
                // Counts up by a fixed amount per step rather than by Time.fixedDeltaTime. It
                // gives the real time only while the fixed step is about 0.02 s.
                curRetireTime += 0.0200001f;
                // The remaining whole seconds are sent only when they change. For example, with
                // retireTime 10 and curRetireTime 3.5, second is 7.
                int second = retireTime - (int)curRetireTime;
                if (second != nCurRetireTime)
                {
                    nCurRetireTime = second;
                    if (!isHeroineGoalin && (Object)heroinePlayer != (Object)null)
                        SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound(SoundMng.GamePlaySound.RetireCountdown);
                    ResponseToObserver((object)PlayMng.Event.RetireCount, (object)nCurRetireTime);
                }
            }
        }
    }

    /// <summary> 리플레이 업로드 </summary>
    public override void UploadReplay(PlayerData playerData, int coin, int ranking, byte[] replayData = null)
    {
        base.UploadReplay(playerData, coin, ranking, replayData);
    }

    /// <summary> 스토리모드에 사용되는 씬 데이터 </summary>
    public class SceneData
    {
        /// <summary> 사용되는 맵의 이름 </summary>
        public string mapName;
    }
}
