using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a fixed set of effect pools and drives their timeouts; Initiate must run before any Play,
/// and Update is skipped until then.
/// </summary>
public class EffectMng : SingletonMonoBehaviour<EffectMng>
{
    [System.Serializable]
    public class Effect
    {
        public GameObject obj;
        public int slotNum;
        /// <summary>
        /// Seconds an effect stays on before Update stops it; zero or less means it runs until
        /// stopped, and the timing lists are never allocated.
        /// </summary>
        public float time;  // 텀

        private uint curIdx;

        private GameObject[] arObj;
        private Transform[] arTrs;
        /// <summary>
        /// Set when a slot was attached to a caller's transform, so the next position-only Play
        /// moves it back under the manager first.
        /// </summary>
        private bool[] arChangedParent;   // 강제로 부모 변경을 하면 관리할 때 부모 반드시 되돌려 놓도록하자.

        // time 관련
        private float[] arCurTime;      // 시간 체크
        private float[] arTime;         // 몇초 후에 꺼지는가?
        /// <summary>
        /// Slot indices currently being timed; a slot appears at most once because Play removes it
        /// before adding it again.
        /// </summary>
        private List<uint> lstChkTime;
        /// <summary>
        /// Positions in lstChkTime to remove after the scan, kept so the list is not changed while
        /// it is being walked.
        /// </summary>
        private List<int> lstRemoveChkTime;

        private delegate void PlayFunc(GameObject go);
        private PlayFunc playFunc;
        private PlayFunc stopFunc;

        public void Initiate(Transform parent)
        {
            curIdx = 0;
            // With no slots or no template nothing is allocated, and any later Play on this pool
            // throws on the null arrays.
            if(slotNum > 0 && obj != null)
            {
                arObj = new GameObject[slotNum];
                arTrs = new Transform[slotNum];
                arChangedParent = new bool[slotNum];

                if(time > 0)
                {
                    lstChkTime = new List<uint>();
                    lstRemoveChkTime = new List<int>();
                    arCurTime = new float[slotNum];
                    arTime = new float[slotNum];
                }

                for (uint i = 0; i < slotNum; ++i)
                {
                    arObj[i] = BuddyUtil.CreateGameObject(obj.name, parent, false, obj);
                    arObj[i].SetActive(false);

                    arTrs[i] = arObj[i].transform;
                    // Parked far below the scene so a slot turned on before being placed is out of
                    // view.
                    arTrs[i].position = new Vector3(0f, -1000f);

                    arChangedParent[i] = false;
                }

                // 파티클 or 애니메이션 판별
                if (obj.animation != null)
                {
                    playFunc = PlayAnimation;
                    stopFunc = StopAnimation;
                }
                else if (obj.particleSystem != null)
                {
                    playFunc = PlayParticle;
                    stopFunc = StopParticle;
                }
                else
                {
                    UVAnimator UVAnim = obj.GetComponent<UVAnimator>();
                    if (UVAnim != null)
                    {
                        // Stops the template's animator so copies made from it later are not
                        // already running.
                        UVAnim.Stop();
                        playFunc = PlayUVAnimator;
                        stopFunc = StopUVAnimator;
                    }
                    else
                    {
                        PlayMakerFSM FSM = obj.GetComponent<PlayMakerFSM>();
                        if (FSM != null)
                        {
                            playFunc = PlayFSM;
                            // FSM effects are only turned off on stop; the FSM itself gets no stop
                            // event.
                            stopFunc = NothingStop;
                        }
                        else
                        {
                            playFunc = NothingPlay;
                            stopFunc = NothingStop;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// effect를 pos에서 재생한다.
        /// <br/> parent : mngTrs
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="mngTrs"></param>
        public void Play(Vector3 pos, Transform mngTrs)
        {
            // Returns a slot borrowed by a parented Play to the manager before placing it in world
            // space.
            if (arChangedParent[curIdx])
            {
                BuddyUtil.SetParent(mngTrs, arTrs[curIdx], false);
                arChangedParent[curIdx] = false;
            }

            arTrs[curIdx].position = pos;

            arObj[curIdx].SetActive(true);

            if (time > 0f)
            {
                // Restarts the timer of a reused slot instead of timing it twice.
                if (lstChkTime.Contains(curIdx))
                {
                    lstChkTime.Remove(curIdx);
                }
                
                arCurTime[curIdx] = 0;
                arTime[curIdx] = time;
                lstChkTime.Add(curIdx);
            }

            playFunc(arObj[curIdx]);

            // Wraps the round-robin cursor, e.g. with slotNum 3 the slots go 0, 1, 2, 0.
            ++curIdx;
            if (curIdx >= slotNum)
            {
                curIdx = 0;
            }
        }

        /// <summary>
        /// effect를 parent의 localPosition(0, 0, 0)에서 재생한다.
        /// <br/> parent : Transform parent
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="mngTrs"></param>
        public int Play(Transform parent, Transform mngTrs, float fsmTime)
        {
            if (parent == null)
            {
                parent = mngTrs;
                arChangedParent[curIdx] = false;
            }
            else
            {
                arChangedParent[curIdx] = true;
            }
            BuddyUtil.SetParent(parent, arTrs[curIdx], false);

            arObj[curIdx].SetActive(true);

            PlayMakerFSM FSM = arObj[curIdx].GetComponent<PlayMakerFSM>();
            if(FSM != null)
            {
                // Assumes the FSM has a float variable named fsmTime; the value is set before
                // PLAY_EFFECT is sent so the FSM sees it.
                FSM.FsmVariables.GetFsmFloat("fsmTime").Value = fsmTime;
            }

            playFunc(arObj[curIdx]);

            // Index taken before the cursor moves, so it names the slot just played and can be
            // passed to Stop.
            int nIdx = (int)curIdx;

            ++curIdx;
            if (curIdx >= slotNum)
            {
                curIdx = 0;
            }

            return nIdx;
        }

        public int Play(Transform parent, Transform mngTrs)
        {
            if (parent == null)
            {
                parent = mngTrs;
                arChangedParent[curIdx] = false;
            }
            else
            {
                arChangedParent[curIdx] = true;
            }
            BuddyUtil.SetParent(parent, arTrs[curIdx], false);
            
            arObj[curIdx].SetActive(true);

            if (time > 0f)
            {
                if (lstChkTime.Contains(curIdx))
                {
                    lstChkTime.Remove(curIdx);
                }

                arCurTime[curIdx] = 0;
                arTime[curIdx] = time;
                lstChkTime.Add(curIdx);
            }

            playFunc(arObj[curIdx]);

            int nIdx = (int)curIdx;

            ++curIdx;
            if (curIdx >= slotNum)
            {
                curIdx = 0;
            }

            return nIdx;
        }

        /// <summary>
        /// effect를 parent의 pos위치에서 재생한다.
        /// <br/> parent : parent
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="parent"></param>
        /// <param name="mngTrs"></param>
        public void Play(Vector3 pos, Transform parent, Transform mngTrs)
        {
            if (parent == null)
            {
                parent = mngTrs;
                arChangedParent[curIdx] = false;
            }
            else
            {
                arChangedParent[curIdx] = true;
            }
            BuddyUtil.SetParent(parent, arTrs[curIdx], false);

            // pos is local to parent here, unlike the world position in Play(pos, mngTrs).
            arTrs[curIdx].localPosition = pos;

            arObj[curIdx].SetActive(true);

            if (time > 0f)
            {
                if (lstChkTime.Contains(curIdx))
                {
                    lstChkTime.Remove(curIdx);
                }

                arCurTime[curIdx] = 0;
                arTime[curIdx] = time;
                lstChkTime.Add(curIdx);
            }

            playFunc(arObj[curIdx]);
            
            ++curIdx;
            if (curIdx >= slotNum)
            {
                curIdx = 0;
            }
        }

        /// <summary>
        /// idx must be a value returned by Play and in range; the slot may already have been reused
        /// by a later Play.
        /// </summary>
        public void Stop(int idx)
        {
            stopFunc(arObj[idx]);
        }

        public void Update()
        {
            if(time > 0f)
            {
                int nChkTimeCount = lstChkTime.Count;
                if(nChkTimeCount != 0)
                {
                    for(int i = 0; i < nChkTimeCount; ++i)
                    {
                        uint index = lstChkTime[i];

                        // The stop check comes before the increment, so an effect runs about one
                        // frame longer than time.
                        if (arCurTime[index] >= arTime[index])
                        {
                            lstRemoveChkTime.Add(i);

                            stopFunc(arObj[index]);
                            arCurTime[index] = 0;
                        }
                        else
                        {
                            arCurTime[index] += Time.deltaTime;
                        }
                    }

                    nChkTimeCount = lstRemoveChkTime.Count;
                    for(int i = 0; i < nChkTimeCount; ++i)
                    {
                        // Recorded positions rise in order, and each earlier removal shifts later
                        // ones down by one, e.g. saved positions 1 and 3 become RemoveAt(1) then
                        // RemoveAt(2).
                        lstChkTime.RemoveAt(lstRemoveChkTime[i] - i);
                    }

                    lstRemoveChkTime.Clear();
                }
            }
        }

        #region Private Start. Particle이나 Animation인지에 따른 처리?
        private void PlayParticle(GameObject go)
        {
            // Stopping first makes a reused slot start its particles from the beginning.
            go.particleSystem.Stop();
            go.particleSystem.Play();
        }
        private void StopParticle(GameObject go)
        {
            go.particleSystem.Stop();
            go.SetActive(false);
        }
        private void PlayAnimation(GameObject go)
        {
            go.animation.Stop();
            go.animation.Play();
        }
        private void StopAnimation(GameObject go)
        {
            go.animation.Stop();
            go.SetActive(false);
        }
        private void PlayUVAnimator(GameObject go)
        {
            UVAnimator UVAni = go.GetComponent<UVAnimator>();
            if (UVAni != null)
            {
                UVAni.Play();
            }
        }
        private void PlayFSM(GameObject go)
        {
            PlayMakerFSM FSM = go.GetComponent<PlayMakerFSM>();
            if(FSM != null)
            {
                FSM.SendEvent("PLAY_EFFECT");
            }
        }
        private void StopUVAnimator(GameObject go)
        {
            UVAnimator UVAni = go.GetComponent<UVAnimator>();
            if (UVAni != null)
            {
                UVAni.Stop();
            }
        }
        private void NothingPlay(GameObject go)
        {
        }
        private void NothingStop(GameObject go)
        {
            go.SetActive(false);
        }
        #endregion Private End. Particle이나 Animation인지에 따른 처리?


        /// <summary>
        /// Only drops references; the slot objects stay in the scene under the manager.
        /// </summary>
        public void Destroy()
        {
            if (arTrs != null)
            {
                for (uint i = 0; i < slotNum; ++i)
                {
                    arTrs[i] = null;
                    arObj[i] = null;
                }

                arObj = null;
                arTrs = null;
            }
            
            arChangedParent = null;
            arCurTime = null;
            arTime = null;
        }
    }


    public const string FILENAME = "EffectMng";

    public Effect[] effects;
    private Transform trs;


    public bool initiated
    {
        get;
        protected set;
    }

    protected override void Awake()
    {
        base.Awake();
        trs = transform;
    }

    /// <summary>
    /// Pools are filled once here because effects are not created mid-game.
    /// </summary>
    public void Initiate()
    {
        // Effect는 game 중간에 생성되지 않기 때문에 하나의 pool처럼 돌아야 하는 것들은 여기서 처리해준다.
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                Effect effect = effects[i];
                effect.Initiate(trs);
            }
        }

        initiated = true;
    }

    /// <summary>
    /// 해당 이펙트를 pos에서 Play시키라고 EffectMng에게 다시 알림.
    /// </summary>
    /// <param name="effectIdx"></param>
    /// <param name="pos"></param>
    public void PlayEffect(int effectIdx, Vector3 pos)
    {
        // Negative indices are not caught here and throw on the array access.
        if (effects == null || effectIdx >= effects.Length)
        {
            Debug.LogError("Overflow effect index: " + effectIdx + ", len: " + (effects != null ? effects.Length : 0));
            return;
        }

        Effect effect = effects[effectIdx];
        effect.Play(pos, trs);
    }

    public int PlayEffect(int effectIdx, Transform parent)
    {
        if (effects == null || effectIdx >= effects.Length)
        {
            Debug.LogError("Overflow effect index: " + effectIdx + ", len: " + (effects != null ? effects.Length : 0));
            return -1;
        }

        Effect effect = effects[effectIdx];
        return effect.Play(parent, trs);
    }

    /// <summary>
    /// effectIdx에 해당하는 이펙트를 parent에 파티클 컴포넌트 활성화
    /// 시키고 fsmTime 변수에 time을 입력한 후 play시킨다.
    /// OUT: 사용한 pal effect mng의 인덱스를 반환
    /// </summary>
    /// <param name="effectIdx">effect index</param>
    /// <param name="parent">Parent trasform</param>
    /// <param name="time">FSM time</param>
    /// <returns></returns>
    public int PlayEffect(int effectIdx, Transform parent, float time)
    {
        // FSM을 사용하는 이펙트일 때만 이 함수를 쓰도록 하자.
        if(effects == null || effectIdx >= effects.Length)
        {
            Debug.LogError("Overflow effect index: " + effectIdx + ", len: " + (effects != null ? effects.Length : 0));
            return -1;
        }

        Effect effect = effects[effectIdx];
        return effect.Play(parent, trs, time);
    }

    /// <summary>
    /// 해당 이펙트를 pos에서 Play시키라고 EffectMng에게 다시 알림.
    /// 단, parent를 설정해준다. 이 때 pos는 parent에 local한 포지션을 의미.
    /// </summary>
    /// <param name="effectIdx"></param>
    /// <param name="pos"></param>
    /// <param name="parent"></param>
    public void PlayEffect(int effectIdx, Vector3 pos, Transform parent)
    {
        if (effects == null || effectIdx >= effects.Length)
        {
            Debug.LogError("Overflow effect index: " + effectIdx + ", len: " + (effects != null ? effects.Length : 0));
            return;
        }

        Effect effect = effects[effectIdx];
        effect.Play(pos, parent, trs);
    }

    /// <summary>
    /// 해당 이펙트의 인덱스와 플레이된 배열의 인덱스를 받고
    /// 이펙트를 플레이했던 이펙트를 멈춘다.
    /// </summary>
    /// <param name="effectIdx">이펙트 인덱스</param>
    /// <param name="playedIdx">플레이된 배열 인덱스</param>
    public void StopEffect(int effectIdx, int playedIdx)
    {
        if (effects == null || effectIdx >= effects.Length)
        {
            Debug.LogError("Overflow effect index: " + effectIdx + ", len: " + (effects != null ? effects.Length : 0));
            return;
        }

        Effect effect = effects[effectIdx];
        effect.Stop(playedIdx);
    }


    void Update()
    {
        if (effects != null && initiated == true)
        {
            for(int i = 0; i < effects.Length; ++i)
            {
                Effect effect = effects[i];
                effect.Update();
            }
        }
    }

    public void EndGame()
    {
        trs = null;

        if(effects != null)
        {
            for(int i = 0; i < effects.Length; ++i)
            {
                Effect effect = effects[i];
                effect.Destroy();
            }
        }

        if (effects != null)
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                Effect effect = effects[i];
                // Runs after every pool is cleared; only the reference to the template is dropped.
                effect.obj = null;
            }

            effects = null;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
