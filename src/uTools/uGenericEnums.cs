/*
 * Declares loop-style, play-direction and pointer-trigger enums.
 */
using UnityEngine;

namespace uTools
{
	public enum LoopStyle
	{
		Once,
        Loop,
        PingPong,
	}

	public enum PlayDirection
	{
		/// <summary>
		/// Negating the integer value swaps Reverse and Forward.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum Trigger
	{
		OnPointerEnter,
        OnPointerDown,
        OnPointerClick,
        OnPointerUp,
        OnPointerExit,
	}
}
