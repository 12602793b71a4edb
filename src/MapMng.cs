using UnityEngine;

public partial class MapMng : SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>
{
    public enum Event
    {
        Initiated
        , HeroinePlayerMoved
        , ArrivedToGoal
		, ImpactedWithHeroine
    }
    public const string GROUP_NAME_CAM = "Group_0_Camera";
    public const string GROUP_NAME_OBSTACLE = "Group_1_Obstacle";
    public const string GROUP_NAME_BACKGROUND = "Group_2_Background";
    /// <summary>
    /// The STU n_ wai t_ time.
    /// </summary>
    public const float STUN_WAIT_TIME = 0.2f;
}
