using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Spawns an object through RandomItemMng on behalf of the item the target belongs to, then
    /// places it.
    /// </summary>
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Creates a item spawn object.")]
    public class CreateItemSpawnObject : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Index to create.")]
        public FsmInt spawnObjectIndex;
        public FsmOwnerDefault itemObject;

        [Tooltip("Optional Spawn Point.")]
        public FsmGameObject spawnPoint;

        [Tooltip("Position. If a Spawn Point is defined, this is used as a local offset from the Spawn Point position.")]
        public FsmVector3 position;

        [UIHint(UIHint.Variable)]
        [Tooltip("Optionally store the created object.")]
        public FsmGameObject storeObject;

        public bool offCollider;

        public override void Reset()
        {
            spawnObjectIndex = null;
            itemObject = null;
            spawnPoint = null;
            position = new FsmVector3 { UseVariable = true };
            storeObject = null;
            offCollider = false;
        }

        public override void OnEnter()
        {
            // Without an ItemObject on the target, the spawn call gets id -1 and no owner
            // character.
            GameObject go = Fsm.GetOwnerDefaultTarget(itemObject);
            Character owner = null;
            int itemId = -1;
            
            if (go != null) {
                ItemObject iObj = go.GetComponent<ItemObject>();
                if (iObj != null) {
                    owner = iObj.ownerCharacter;
                    itemId = iObj.id;
                }
            }

            int index = spawnObjectIndex.Value;
            GameObject obj = RandomItemMng.Instance.SpawnObject(itemId, index, owner);
            if (obj != null) {
                if (offCollider && obj.collider2D != null) {
                    obj.collider2D.enabled = false;
                }

                // The spawn point's world position plus the offset is written as localPosition.
                // The result is only a world position if the object has no parent.
                Vector3 localPosition = Vector3.zero;
                if (spawnPoint.Value != null) {
                    localPosition = spawnPoint.Value.transform.position;
                    if (!position.IsNone) {
                        localPosition += position.Value;
                    }
                } else if (!position.IsNone) {
                    localPosition = position.Value;
                }
                obj.transform.localPosition = localPosition;

                // Only reached when spawning succeeded, so a failed spawn leaves storeObject
                // untouched.
                storeObject.Value = obj;
            }

            Finish();
        }
    }
}
