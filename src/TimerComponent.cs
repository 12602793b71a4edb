using System.Collections.Generic;
using UnityEngine;

public class TimerComponent : ObserverComponent
{
    public delegate void onTimer(object parameter);

    /// <summary>
    /// 등록된 타이머 목록
    /// </summary>
    protected List<Timer> lstTimer = new List<Timer>();

    /// <summary>
    /// Advances every timer by one fixed step of about 0.02 s regardless of real frame time.
    /// </summary>
    public virtual void ForcedFixedUpdate()
    {
        lock (this)
        {
            if (lstTimer.Count > 0)
            {
                for (int i = 0; i < lstTimer.Count; ++i)
                {
                    Timer timer = lstTimer[i];
                    // A 1 s timer fires on the 50th call, since 50 x 0.0200001 passes 1.
                    timer.curTime += 0.0200001f;

                    if (timer.curTime >= timer.time)
                    {
                        // The callback runs before removal; a timer it adds is appended and
                        // checked in this same pass.
                        timer.onTimerDelegate(timer.parameter);

                        lstTimer.RemoveAt(i);
                        // Steps the index back so the element shifted into slot i is not skipped.
                        i--;
                    }
                    else
                    {
                        // Timer is a struct, so the updated copy must be written back.
                        lstTimer[i] = timer;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 타이머 추가. time만큼 지난 후 timerDelegate 함수 실행
    /// </summary>
    protected void StartTimer(float time, GameObject _go, onTimer timerDelegate, object parameter = null)
    {
        // Timers with zero or negative time fire on the next update.
        lock (this)
        {
            lstTimer.Add(new Timer(time, _go, timerDelegate, parameter));
        }
    }

    /// <summary>
    /// 타이머 모두 정지
    /// </summary>
    protected void KillAllTimer()
    {
        lock (this)
        {
            lstTimer.Clear();
        }
    }

    /// <summary>
    /// 타이머 구조체
    /// </summary>
    protected struct Timer
    {
        public float time; // 설정 시간
        public float curTime; // 경과 시간
        public GameObject go;
        public onTimer onTimerDelegate; // 타이머 완료 시 호출될 함수 포인터
        public object parameter; // 델리게이트로 호출될 함수의 파라미터

        /// <summary>
        /// 생성자
        /// </summary>
        public Timer(float _time, GameObject _go, onTimer _delegate, object _param = null)
        {
            time = _time;
            go = _go;
            onTimerDelegate = _delegate;
            curTime = 0.0f;
            parameter = _param;
        }
    }
}
