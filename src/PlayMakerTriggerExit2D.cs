using UnityEngine;

public class PlayMakerTriggerExit2D : PlayMakerTrigger2D
{
    void OnTriggerExit2D(Collider2D coll)
    {
        collidedGameObject = coll.collider2D.gameObject;
        Vector3 pos = coll.collider2D != null ? coll.collider2D.transform.position : Vector3.zero;

        var fsm = GetComponent<PlayMakerFSM>();
        if (fsm != null)
        {
            // The FSM needs a Vector3 variable named "triggerExitPos". It is written before
            // SendEvent so the state that handles the event already sees this exit position.
            fsm.FsmVariables.GetFsmVector3("triggerExitPos").Value = pos;
            fsm.SendEvent("OnTriggerExit2D");
        }
    }
}
