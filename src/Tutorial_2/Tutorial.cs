/*
 * Enumerates the tutorial steps; each value's integer equals its declaration position, starting
 * from zero at START.
 */
namespace Tutorial_2 {

  public enum Tutorial {
    START,

    SWIPE_1,
    SWIPE_2,
    SWIPE_WAIT,
    SWIPE_EX,

    MAGIC_TIME_IN_SWIPE,
    MAGIC_TIME_SWIPE,
    MAGIC_TIME_EX,
    MAGIC_TIME_END,
    MAGIC_TIME_END_WAIT,

    TIME_EX,
    GAME_MODE_EX,
    SAVE_TUTORIAL_END,
    SAVE_TUTORIAL_END_WAIT,
    SAVE_TUTORIAL_END_WAIT_2,
    GIFT_EX,
  }
}
