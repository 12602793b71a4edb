/*
 * Plays an effect sound from the sound manager, either by index alone or positioned at a target
 * object, with the volume depending on who owns the item on the owner object.
 */
namespace HutongGames.PlayMaker.Actions
{
	using UnityEngine;

	[ActionCategory("Custom")]
    [Tooltip("Play sound.")]
    public class BuddyRunPlaySound : FsmStateAction
    {
		public FsmOwnerDefault gameObject;

        public FsmGameObject targetObject;

        public int soundIndex;

        public override void Reset()
        {
            this.gameObject = null;
            // -1 keeps PlaySound silent until a non-negative index is assigned.
            this.soundIndex = -1;
        }

        public override void OnEnter()
        {
            this.PlaySound();

            base.Finish();
        }

        public override void OnUpdate()
        {
            this.PlaySound();
        }

        private void PlaySound()
        {
            GameObject go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);

            // Nothing plays without an owner object or with a negative index.
            if (go != null && this.soundIndex >= 0)
            {
                ItemObject iobj = go.GetComponent<ItemObject>();

                // With no target, the sound is played by index alone; with a target, its transform
                // positions it.
                if (targetObject.Value != null)
                {
                    if (iobj != null)
                    {
						// Items owned by the heroine play at full volume 1.0; any other owner's
						// items use the manager's otherPlayerItemVolumeRate.
						SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayEffectSound(this.soundIndex, targetObject.Value.transform, (SingletonSubjectMonoBehaviour<PlayMng, global::PlayMng.Event>.Instance.IsHeroine(iobj.ownerCharacter) ? 1.0f : SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.otherPlayerItemVolumeRate));
                    }
                    else
                    {
						SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayEffectSound(this.soundIndex, targetObject.Value.transform, 1.0f);
                    }
                }
                else
                {
					SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayEffectSound(this.soundIndex);
                }
            }
        }
    }
}
