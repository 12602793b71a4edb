using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Asks MapMng for a random position in the selected grid, kept inside the given x and y
    /// padding.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Generate random position in selected map grid.")]
    public class GenerateRandomMapGridPos : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmFloat xPadding;
        [UIHint(UIHint.Variable)]
        public FsmFloat yPadding;

        public override void Reset()
        {
            xPadding = null;
            yPadding = null;
        }

        public override void OnEnter()
        {
            GenerateRandomPosition();
            Finish();
        }

        public override void OnUpdate()
        {
            GenerateRandomPosition();
        }

        void GenerateRandomPosition()
        {
            // The result stays inside MapMng; this action stores nothing.
            MapMng.Instance.GenerateRandomPosition(xPadding.Value, yPadding.Value);
        }
    }
}
