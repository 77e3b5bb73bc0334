/*
 * Preview controller for character creation that gives its player controller a level-1 Player of
 * the chosen job and loops through a fixed list of attack and skill animations. OnEnable builds
 * the actor and starts the DoPlayAnim coroutine; each run waits for the current clip, plays the
 * next animation and starts the coroutine again. OnDisable stops all coroutines and resets the
 * index, so enabling it again starts from the first animation.
 */
using System.Collections;
using Assets.Script.LuaSupport;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using UnityEngine;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Controllers
{
	public class CreateCharaController : H2DPlayerController
	{
		public LuaDataTable.职业类型 职业 = LuaDataTable.职业类型.max;

		AnimType[] mPlayAnims;

		int mNowIndex;

		void OnEnable()
		{

			BaseCharacterInfo stru = new BaseCharacterInfo();
			stru.actorId = "1";
			stru.Job = (int)职业;
			stru.Lv = 1;
			Actor = new Player(stru);

			mPlayAnims = new AnimType[] { 
			AnimType.攻击1,AnimType.攻击2,AnimType.攻击3,AnimType.空中攻击1,
			AnimType.技能1,AnimType.技能2,AnimType.技能3,
			};

			StartCoroutine(DoPlayAnim());
		}

		void OnDisable()
		{
			StopAllCoroutines();

			mPlayAnims = null;
			mNowIndex = 0;
			Actor = null;
		}

		IEnumerator DoPlayAnim()
		{
			while(mAnimController == null)
			{
				yield return 0;
			}
			// With exactly one clip, it waits that clip's length plus 0.2 s; otherwise a fixed 1
			// s.
			var info = ThisAnim[mAnimController.NowAnimType];
			if (info != null && info.clip.Length == 1)
			{
				yield return new WaitForSeconds(info.clip[0].length + 0.2f);
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}

			// Wraps after the seventh entry so the list loops without end.
			if (mNowIndex >= mPlayAnims.Length)
				mNowIndex = 0;
			ThisAnim.ChangeAnim(mPlayAnims[mNowIndex++], false);

			StartCoroutine(DoPlayAnim());
		}
	}
}
