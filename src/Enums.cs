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
