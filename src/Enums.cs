public enum GAME_STATE
{
    LOADING,
    READY,
    PLAYING,
    END,
    RESULT
}

/// <summary>
/// Indexes CarDataManager.randomProbByClass, so the order follows that table.
/// </summary>
public enum CAR_CLASS
{
    BRONZE,
    SILVER,
    GOLD,
    PLATINUM
}

public enum CAR_SKILL
{
    NONE,
    HEAL,
    DASH,
    TURN,
    TANK,
    JUMP,
    FUEL,
    THROW
}

public enum SEX
{
    MALE,
    FEMALE
}

public enum PERSON_WANT_TYPE
{
    TIME,
    DO_NOT_COLLISION,
    CORRENT_GETOFF
}

/// <summary>
/// In CheckMissionSuccess's order: GenerateNewMission casts 0 to 7 to this type.
/// </summary>
public enum MISSION_TYPE
{
    OVER_SCORE,
    OVER_COIN,
    OVER_PASSENGER,
    OVER_KILL,
    DO_NOT_KILL,
    DO_NOT_LOST_PASSENGER,
    OVER_COMBO,
    OVER_EAT_FUEL
}

public enum CAMERA_POS_TYPE
{
    NORMAL,
    LOW
}

/// <summary>
/// StringBag reads column cc + 1, so EN must be 0 and KR 1.
/// </summary>
public enum CountryCode
{
    EN = 0,
    KR = 1
}
