// Stand-in for iTween (the tweening script): the cosmetic rotations src/CharacterMove.cs asks for
// are inert.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void Stop(string type) { }

    public static void RotateTo(GameObject target, Vector3 rotation, float time) { }
}
