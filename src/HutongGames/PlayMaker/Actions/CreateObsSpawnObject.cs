using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Like CreateItemSpawnObject, but the owner and id come from an ObstacleObject, and a rotation
    /// is also applied.
    /// </summary>
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Creates a item spawn object.")]
    public class CreateObsSpawnObject : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Index to create.")]
        public FsmInt spawnObjectIndex;
        public FsmOwnerDefault itemObject;

        [Tooltip("Optional Spawn Point.")]
        public FsmGameObject spawnPoint;

        [Tooltip("Position. If a Spawn Point is defined, this is used as a local offset from the Spawn Point position.")]
        public FsmVector3 position;

        [Tooltip("Rotation. NOTE: Overrides the rotation of the Spawn Point.")]
        public FsmVector3 rotation;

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
            rotation = new FsmVector3 { UseVariable = true };
            storeObject = null;
            offCollider = false;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(itemObject);
            Character owner = null;
            int itemId = -1;

            if (go != null) {
                ObstacleObject iObj = go.GetComponent<ObstacleObject>();
                if (iObj != null) {
                    owner = iObj.ownerCharacter;
                    itemId = iObj.itemId;
                }
            }

            int index = spawnObjectIndex.Value;
            GameObject obj = RandomItemMng.Instance.SpawnObject(itemId, index, owner);

            if (offCollider && obj != null && obj.collider2D != null) {
                obj.collider2D.enabled = false;
            }

            if (obj != null) {
                Vector3 localPosition = Vector3.zero;
                // Used as Euler degrees when neither a spawn point nor a rotation is given.
                Vector3 eulerAngles = Vector3.up;

                if (spawnPoint.Value != null) {
                    localPosition = spawnPoint.Value.transform.position;
                    if (!position.IsNone) {
                        localPosition += position.Value;
                    }
                    // A set rotation replaces the spawn point's rotation entirely; it is not added
                    // to it.
                    eulerAngles = (!rotation.IsNone) ? rotation.Value : spawnPoint.Value.transform.eulerAngles;
                } else {
                    if (!position.IsNone) {
                        localPosition = position.Value;
                    }
                    if (!rotation.IsNone) {
                        eulerAngles = rotation.Value;
                    }
                }
                // Position and rotation are written as local values even though they come from
                // world-space spawn point values.
                obj.transform.localPosition = localPosition;
                obj.transform.localRotation = Quaternion.Euler(eulerAngles);

                storeObject.Value = obj;
            }

            Finish();
        }
    }
}
