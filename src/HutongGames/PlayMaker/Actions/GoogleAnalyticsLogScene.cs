using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Sends a screen view with the fixed scene name to the analytics manager.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Log GoogleAnalytics Scene.")]
	public class GoogleAnalyticsLogScene : FsmStateAction 
    {
        public string sceneName;

        public override void Reset()
        {
            sceneName = null;
        }

        public override void OnEnter()
        {
            LogScene();
            Finish();
        }

        public override void OnUpdate()
        {
            LogScene();
        }

        private void LogScene()
        {
            // Skipped silently when the analytics manager has not been created.
            if (GoogleAnalyticsMng.Instance != null)
            {
                GoogleAnalyticsMng.Instance.LogScene(sceneName);
            }
        }
	}
}
