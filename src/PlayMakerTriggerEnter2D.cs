using UnityEngine;

public class PlayMakerTriggerEnter2D : PlayMakerTrigger2D
{
    /// <summary>
    /// Records the entering object, stores its position in triggerEnterPos and sends
    /// OnTriggerEnter2D.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        collidedGameObject = coll.collider2D.gameObject;
        var pos = (coll.collider2D != null) ? coll.collider2D.transform.position : Vector3.zero;
        var fsm = GetComponent<PlayMakerFSM>();
        if (fsm != null)
        {
            // The FSM needs a Vector3 variable named triggerEnterPos.
            fsm.FsmVariables.GetFsmVector3("triggerEnterPos").Value = pos;
            fsm.SendEvent("OnTriggerEnter2D");
        }
    }
}
