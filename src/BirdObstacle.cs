using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Obstacle bird that starts following a character once it flies past, or falls with impact-based
/// force and spin when hit.
/// </summary>
public class BirdObstacle : ObstacleObject {

    public PlayMakerTriggerExit2D areaTriggerExit;

    public ObstacleObject missileColliderObj;

    public float birdMass = 10f;

    public float birdGravityScale = 10f;

    public float collisionPower = 300f;

    public float collisionRotPower = 100f;

    private bool waiting = true;

    private void OnPlayerExitArea()
    {
        // Runs at most once; a hit also clears this flag, so a struck bird never starts following.
        if (waiting == false)
            return;

        waiting = false;

        var col = areaTriggerExit.collidedGameObject.GetComponent<CharacterCollider>();
        if (col == null)
        {
            Debug.LogError("Failed to get CharacterCollider.");
            return;
        }
        var character = col.character;
        if (character == null)
        {
            Debug.LogError("Failed to get character in collider object: " + col.name);
            return;
        }


        //飛んでいる距離より手前で当たったら無視
        var fDist = character.GetFlightDistance();
        // Ignore exits where the character's flight distance has not passed the bird's x position.
        if (fDist <= trs.position.x)
            return;

        StartFollwing(character);
    }

    private void StartFollwing(Character character)
    {
        //ついてくる
        this.collider2D.enabled = false;
        areaTriggerExit.gameObject.SetActive(false);
        fsm.FsmVariables.GetFsmGameObject("follwingTarget").Value = character.gameObject;
        missileColliderObj.targetCharacter = character;
        fsm.SendEvent("StartFollowing");
    }

    void OnCollisionBird()
    {
        waiting = false;
        this.collider2D.enabled = false;
        areaTriggerExit.gameObject.SetActive(false);

        //鳥が落ちてくる
        this.gameObject.AddComponent<Rigidbody2D>();
        this.rigidbody2D.mass = this.birdMass;
        this.rigidbody2D.gravityScale = this.birdGravityScale;
        this.rigidbody2D.angularDrag = 0f;

        if (lastCollidedCharacter != null)
        {
            var hitCharacter = lastCollidedCharacter.GetComponent<Character>();
            if (hitCharacter != null)
            {
                //力と回転を与える
                var movedVec = hitCharacter.movedVector;
                // Keep the speed before normalizing; it scales the push below.
                var movedVecLength = movedVec.magnitude;

                movedVec.Normalize();

                var dVec = this.trs.position - hitCharacter.trs.position;
                dVec.z = 0f;
                dVec.Normalize();


                //力を加える
                var addVec = (movedVec + dVec).normalized;
                this.rigidbody2D.AddForce(addVec * movedVecLength * collisionPower);

                //回転を加える
                float angleToA = Mathf.Acos(Vector3.Dot(Vector3.right, movedVec));
                float angleToB = Mathf.Acos(Vector3.Dot(Vector3.right, dVec));

                this.rigidbody2D.AddTorque((angleToB - angleToA) * this.collisionRotPower);

                StartCoroutine(WaitForDeactive(5f));
            }
            else
            {
                Debug.LogWarning("Failed to get Character component from " + lastCollidedCharacter.name);
            }

            //SE
            PlayMng.Instance.OnCharacterCollision(hitCharacter, CollisionType.SpiderDrop);
        }
        else
        {
            Debug.LogWarning("Collided character is null");
        }
    }

    IEnumerator WaitForDeactive(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.gameObject.SetActive(false);
    }

    void OnCollisionBirdMissile()
    {
        this.gameObject.SetActive(false);
    }
    void OnOverTarget()
    {
    }
}
