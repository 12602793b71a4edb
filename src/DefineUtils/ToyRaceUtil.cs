using UnityEngine;
using System;

namespace DefineUtils
{
    public static class ToyRaceUtil
    {
        // Number of random item kinds.
        public const int NUM_ITEM = 11;

        #region Reset Time
        public const int RESET_TIME_DAY = 0;
        public const int RESET_TIME_HOUR = 0;
        public const int RESET_TIME_MIN = 0;
        public const int RESET_TIME_SEC = 0;

        //주간 미션 초기시간 return
        public static DateTime GetBeforeResetTime(DateTime _time)
        {
            if (_time.Hour == 0 && _time.Minute == 0 && _time.Second == 0)
                _time = _time.AddSeconds(1);

            DateTime ret;

            //로컬시간이 월, 화, 수, 목, 금, 토 이면 이전주 초기화 시간 얻기
            if (_time.Date.DayOfWeek != DayOfWeek.Sunday)
                ret = _time.Date.AddDays(-(int)_time.DayOfWeek + (int)DayOfWeek.Monday).AddDays(RESET_TIME_DAY).AddHours(RESET_TIME_HOUR);
            else//:: 일요일이면 지난주 초기화 시간 얻기
                ret = _time.Date.AddDays(-(int)_time.DayOfWeek + (int)DayOfWeek.Monday).AddDays(-7).AddDays(RESET_TIME_DAY).AddHours(RESET_TIME_HOUR);

            return ret;
        }

        //주간 컨텐츠 다음 초기화 시간 return
        public static DateTime GetNextResetTime(DateTime _time)
        {
            CDT_SeasonUTCManager seasonUTCManager = CDataManagerNavigator.Instance.GetManager<CDT_SeasonUTCManager>();
            DT_SeasonUTC_Info SeasonTime = seasonUTCManager.GetInfo((int)EN_SeasonTimeType.en_SeasonTime_WeekMission);   //주간 미션 리셋 시간

            // A time exactly at the reset moment is pulled back one second so it counts as the
            // previous period and returns that reset time, not the next one.
            if (_time.Hour == SeasonTime.m_ResetHour && _time.Minute == SeasonTime.m_ResetMin && _time.Second == SeasonTime.m_ResetSec)
                _time = _time.AddSeconds(-1);                           //서버에서 넘어온 리셋 시간과 일치하는 경우 -1초를 빼준다(Ex. 다음주 수요일 오전 6시시 인 경우 6:00.01이 아닌 6:00시 로 반환)

            // The reset offset is subtracted once, so the week is measured from the reset moment.
            _time = _time.AddDays(-SeasonTime.m_ResetDay).AddHours(-SeasonTime.m_ResetHour).AddMinutes(-SeasonTime.m_ResetMin).AddSeconds(-SeasonTime.m_ResetSec);        //다음주 리셋시간으로 초기화
            Debug.Log("_time " + _time);
            DateTime nextResetTime;
            if (_time.Date.DayOfWeek != DayOfWeek.Sunday)           //일요일이 아닌경우 다음 리셋 요일까지 날짜 + 리셋 day,Hour,Min,Sec 더하여 return
            {
                // Monday of the shifted week plus seven days plus the reset offset. Example:
                // offset one day, six hours, shifted time Tuesday gives next Tuesday 06:00.
                nextResetTime = _time.Date.AddDays(-(int)_time.DayOfWeek + (int)DayOfWeek.Monday).AddDays(7).AddDays(SeasonTime.m_ResetDay).AddHours(SeasonTime.m_ResetHour).AddMinutes(SeasonTime.m_ResetMin).AddSeconds(SeasonTime.m_ResetSec);

                // Only this branch adds a second when the result lands on a whole minute; the
                // Sunday branch returns the exact reset moment.
                if (nextResetTime.Second == 0)
                { 
                    nextResetTime = nextResetTime.AddSeconds(1); 
                }
            }
            else                                                    //일요일인경우 이번주 리셋 요일까지 날짜 + 리셋 day,Hour,Min,Sec 더하여 return
                nextResetTime = _time.Date.AddDays(-(int)_time.DayOfWeek + (int)DayOfWeek.Monday).AddDays(SeasonTime.m_ResetDay).AddHours(SeasonTime.m_ResetHour).AddMinutes(SeasonTime.m_ResetMin).AddSeconds(SeasonTime.m_ResetSec);

            return nextResetTime;
        }
        #endregion Reset Time

        #region BgmAndEffectSoundOption // 배경음악 & 효과음 설졍

        private const string KEY_BGM_PLAYER = "ToyRaceBgmPlayer";
        private const string KEY_EFFECTSOUND_PLAYER = "ToyRaceEffectSoundPlayer";

        public static bool m_bBgmPlay = true;
        public static bool m_bEfSoundPlay = true;

        static bool playingBgm = false;

        /// <summary>
        /// A missing key leaves the default of playing; a stored 0 turns BGM off and any other
        /// value turns it on.
        /// </summary>
        public static void InitBgmPlay()
        {
            if (PlayerPrefs.HasKey(KEY_BGM_PLAYER) == true)
            {
                int value = PlayerPrefs.GetInt(KEY_BGM_PLAYER);
                if (value == 0)
                    m_bBgmPlay = false;
                else
                    m_bBgmPlay = true;
            }
        }

		/// <summary>
		/// Unlike InitBgmPlay, this also applies the stored choice to the NGUI volume right away.
		/// </summary>
		public static void InitEffectSound()
		{
			if (PlayerPrefs.HasKey(KEY_EFFECTSOUND_PLAYER) == true)
			{
				int value = PlayerPrefs.GetInt(KEY_EFFECTSOUND_PLAYER);
				if (value == 0)
				{
					m_bEfSoundPlay = false;
					UIEffectSoundStop();
				}
				else
				{
					m_bEfSoundPlay = true;
					UIEffectSoundPlay();
				}
			}

		}

        public static void UIBgmStop()
        {
            if (BgmUIPlayer.Instance != null)
            {
                BgmUIPlayer.Instance.multiSound.Stop();		//Disable BGM sound
                playingBgm = false;
            }

            m_bBgmPlay = false;
            PlayerPrefs.SetInt(KEY_BGM_PLAYER, 0);
        }

        public static void UIBgmPlay()
        {
            if (BgmUIPlayer.Instance != null)
            {
                // The BGM preference is still recorded as on while other music is playing, so it
                // can start later on resume.
                if (DeviceAgent.IsOtherMusicPlaying() == false)
                {
                    BgmUIPlayer.Instance.multiSound.Play(0);	//Enable BGM sound
                    playingBgm = true;
                }
            }

            m_bBgmPlay = true;
            PlayerPrefs.SetInt(KEY_BGM_PLAYER, 1);
        }

		/// <summary>
		/// On resume, BGM stops if other music began meanwhile, and starts if the user wants it and
		/// the device is silent.
		/// </summary>
		public static void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				bool bCurrentPlaying = DeviceAgent.IsOtherMusicPlaying();

				if( playingBgm && bCurrentPlaying )
				{
					ToyRaceUtil.UIBgmStop();
				}
				else if( !playingBgm && !bCurrentPlaying && m_bBgmPlay )
				{
					ToyRaceUtil.UIBgmPlay();
				}
			}
		}

        //효과음 OFF
        public static void UIEffectSoundStop()
        {
            NGUITools.soundVolume = 0;
            m_bEfSoundPlay = false;
            PlayerPrefs.SetInt(KEY_EFFECTSOUND_PLAYER, 0);
        }

        //효과음 ON
        public static void UIEffectSoundPlay()
        {
            NGUITools.soundVolume = 1;
            m_bEfSoundPlay = true;
            PlayerPrefs.SetInt(KEY_EFFECTSOUND_PLAYER, 1);
        }
        #endregion  BgmAndEffectSoundOption
    }
}
