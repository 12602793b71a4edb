using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Spawn item thief.")]
    public class SpawnItemThief : FsmStateAction
    {
        public FsmOwnerDefault ownerChar;
        public FsmGameObject targetChar;
        public int spawnObjIdx;

        public override void Reset()
        {
            ownerChar = null;
            targetChar = null;
            spawnObjIdx = 0;
        }

        public override void OnEnter()
        {
            Spawn();
            Finish();
        }

        public override void OnUpdate()
        {
            Spawn();
        }

        void Spawn()
        {
            GameObject ownerObject = Fsm.GetOwnerDefaultTarget(ownerChar);
            GameObject targetObject = targetChar.Value;
            if (ownerObject == null || targetObject == null)
                return;

            // ownerCharacter.
            var ownerCharacter = ownerObject.GetComponent<global::Character>();

            // targetCharacter
            var targetCharacter = targetObject.GetComponent<global::Character>();
            // Both game objects need a Character component, or nothing is spawned.
            if (ownerCharacter == null || targetCharacter == null)
                return;

            // spawn.
            var spawnedObject = global::SingletonSubjectMonoBehaviour<global::RandomItemMng, global::RandomItemMng.Event>.Instance.SpawnObject(-1, spawnObjIdx, ownerCharacter);
            if (spawnedObject == null)
                return;
            
            // check item thief.
            var itemThief = spawnedObject.GetComponent<CharItemThief>();
            // Spawned objects that are not thieves are left in the scene and are not registered.
            if (itemThief == null)
                return;

            // add thief.
            ownerCharacter.SpawnedThief(itemThief, targetCharacter);
        }
    }
}
