/// <summary>
/// Implicit values start at zero, so inserting a member renumbers every later one.
/// </summary>
public enum API_TYPE {
  GET_RANKING,
  SET_SCORE,
  SEND_GIFT,
  GET_ANIMAL_FOR_PUZZLE,
  GET_ANIMAL_FOR_TUTORIAL,
  CHECK_CONTINUE,
  EXEC_CONTINUE,
  GET_UNIT_LIST,
  SET_LEADER,
  SAVE_TUTORIAL_END,
}

public enum GAME_MODE {
  NORMAL,
  MANIAC,
}

public enum PLANE {
  TOP,
  BOTTOM,
  FRONT,
  BACK,
  LEFT,
  RIGHT
}

public enum SKILL_TYPE {
  /// <summary>
  /// NONE is zero, so an unassigned field reads as NONE.
  /// </summary>
  NONE,
  ANIMAL_DONE,
  MAGIC_TIME,
  ADD_TIME,
}

public enum SETTING_TYPE {
  BGM_OFF,
  SE_OFF,
  LOCK_CUBE,
  PUSH_OFF,
}

public enum ACTIVE_BONUS_TYPE {
  NONE,
  TIME,
  SCORE,
  COIN,
}

public enum ADCVideoZoneType {
	None,
	Interstitial,
	V4VC,
}

/// <summary>
/// Line numbers of a reply; line 0 is the result code.
/// </summary>
public enum ResParam {
  RES,
}

/// <summary>
/// Lines of the get_kuma_list.php reply.
/// </summary>
public enum MyPageParam {
  RES,
  KUMA_LIST = 3,
}

/// <summary>
/// Lines of the get_mission_list.php reply.
/// </summary>
public enum MissionParam {
  KUMA_LIST = 1,
  DB1,
  DB2,
  DB3,
  TOTAL_DB1,
  TOTAL_DB2,
  TOTAL_DB3,
  TOTAL_DB4,
  CHECK1,
  CHECK2,
  CHECK3,
  TOTAL_CHECK1,
  TOTAL_CHECK2,
  TOTAL_CHECK3,
  TOTAL_CHECK4,
}

/// <summary>
/// The reward_type values of a reward.
/// </summary>
public enum RewardParam {
  ITEM_GIFT = 1,
  KUMA,
}
