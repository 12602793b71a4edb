/// <summary>
/// Kind of a recorded key. Binary records store it as a ushort and text records as an int, so
/// the values must not change once records exist. The _EXT kinds also carry position and speeds.
/// </summary>
public enum RECORD_TYPE
{
    POSITION = 0,
    RISE = 1,
    FALL = 2,
    RISE_EXT = 3,
    FALL_EXT = 4,
    IMPACT = 5,
    IMPACT_EXT = 6,
    IMPACT_SURF_EXT = 7,
    IMPACT_REFL_EXT = 8,
    IMPACT_FORCED_MOVE_VECTOR = 9,
    IMPACT_MAP_TOP = 10,
    IMPACT_MAP_TOP_EXT = 11,
    IMPACT_MAP_BOT = 12,
    IMPACT_MAP_BOT_EXT = 13,
    ENTERED_ENV = 14,
    ENTERED_ENV_EXT = 15,
    LEFT_ENV = 16,
    LEFT_ENV_EXT = 17,
    RECORD_MOVING = 18,
    BOOSTER_GAUGE = 19,
    GOAL = 20,
}
