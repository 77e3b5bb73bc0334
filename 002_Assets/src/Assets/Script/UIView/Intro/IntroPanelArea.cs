/*
 * Names the intro panel's areas, center, left, combo, notice and debug, then max.
 */
using UnityEngine;
using TELLALORMessage.MessageS2C;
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
