using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Destroy Manager Object.")]
    public class DestroyManagerObject : FsmStateAction
    {
        /// <summary>
        /// 0 removes PlayMng, 1 removes CharacterSourceMng and its data, 2 removes PoolManager. Any
        /// other value, including the default -1, does nothing.
        /// </summary>
        public int flag;

        public override void Reset()
        {
            flag = -1;
        }

        public override void OnEnter()
        {
            DestroyMng();
            Finish();
        }

        public override void OnUpdate()
        {
            DestroyMng();
        }

        void DestroyMng()
        {
			switch (flag) {
			case 0:
                // The manager object is destroyed first, then its pooled assets are unloaded
                // through PoolManager.
                Object.DestroyImmediate(PlayMng.Instance.gameObject);
				PoolManager.Instance.Unload("PlayMng");
				break;
			case 1:
				Object.DestroyImmediate(CharacterSourceMng.Instance.gameObject);
				PoolManager.Instance.Unload("CharacterSourceMng");
				PoolManager.Instance.Unload("Datas");
				break;
			case 2:
				Object.DestroyImmediate(PoolManager.Instance.gameObject);
				break;
			default:
				break;
			}
		}
	}
}
