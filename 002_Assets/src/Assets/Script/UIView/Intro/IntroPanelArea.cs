/*
 * Names the intro panel's areas, center, left, combo, notice and debug, then max.
 */
using UnityEngine;
namespace Assets.Script.UIView.Intro
{
	public enum IntroPanelArea
	{
		center,
		left,
		combo,
		notice,
		debug,
		max,
	}
}
