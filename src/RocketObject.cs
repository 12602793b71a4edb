using UnityEngine;

public class RocketObject : ObserverComponent
{
    private bool regist;
    public int moveupSoundIdx = -1;

    /// <summary>
    /// Remembers registration so deregistering only runs when a manager existed at register time.
    /// </summary>
    protected override void RegistToObserver()
    {
        if (PlayMng.Instance != null)
        {
            regist = true;
            PlayMng.Instance.RegistObserver(this, OnHeroineSoundSetting, PlayMng.Event.HeroineSoundSetting);
        }
    }

    protected override void DeregistFromObserver()
    {
        if (regist && (PlayMng.Instance != null))
        {
            regist = false;
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineSoundSetting);
        }
    }

    /// <summary>
    /// Pushes this rocket's sound index to the manager when the sound-setting event fires; -1 is
    /// passed through as is.
    /// </summary>
    private void OnHeroineSoundSetting(object result)
    {
        PlayMng.Instance.heroineMoveUpSoundIdx = moveupSoundIdx;
    }
}
