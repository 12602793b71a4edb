using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Spawns the indexed object at every position from the selected map grid, on behalf of the
    /// owning item.
    /// </summary>
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Creates spawn objects by positions.")]
    public class CreateSpawnObjectByPositions : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Index to create.")]
        public FsmInt spawnObjectIndex;
        public FsmOwnerDefault itemObject;

        public override void Reset()
        {
            spawnObjectIndex = null;
            itemObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(itemObject);
            Character owner = null;
            ItemObject iObj = null;
            int itemId = -1;

            // With no ItemObject, the spawn call gets id -1, no owner and a null item.
            if (go != null) {
                iObj = go.GetComponent<ItemObject>();
                if (iObj != null) {
                    owner = iObj.ownerCharacter;
                    itemId = iObj.id;
                }
            }

            int index = spawnObjectIndex.Value;
            RandomItemMng.Instance.SpawnObjectsByPositions(itemId, index, owner, iObj, MapMng.Instance.GetSelectedGridGenPositions());

            Finish();
        }
    }
}
