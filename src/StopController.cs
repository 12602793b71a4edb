using UnityEngine;

/// <summary> Controller for stop moving </summary>
public class StopController : Controller
{
    /// <summary> Do not move at all </summary>
    /// <param name="targetTrs"> Transform to move </param>
    /// <param name="isGoalin"> Is being in final destination? </param>
    public override void MoveProcess(Transform targetTrs, bool isGoalin) { }
}
