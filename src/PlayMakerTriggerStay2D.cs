using UnityEngine;

public class PlayMakerTriggerStay2D : PlayMakerTrigger2D
{
    void OnTriggerStay2D(Collider2D coll)
    {
        this.collidedGameObject = coll.collider2D.gameObject;
        Vector3 pos = coll.collider2D != null ? coll.collider2D.transform.position : Vector3.zero;

        var fsm = GetComponent<PlayMakerFSM>();
        if (fsm != null)
        {
            // The stay position goes into "triggerEnterPos", the same variable the enter trigger
            // uses. States that read it cannot tell an enter position from a stay position.
            fsm.FsmVariables.GetFsmVector3("triggerEnterPos").Value = pos;
            fsm.SendEvent("OnTriggerStay2D");
        }
    }
}
