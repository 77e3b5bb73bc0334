/*
 * Turns the object to face the direction it travels and mirrors its position offset when it moves
 * left. Start stores the starting local position. The first Update applies 位置偏移 and records the
 * world position and scale. Later updates act only once the object has moved more than 最小检测距离 from
 * the last recorded point. They then restore the scale, pick a rotation from the sign of the
 * travel direction's x, reapply the offset and record the new point.
 */
using Assets.Script.Shared;
using System;
using UnityEngine;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Popup;
using Assets.Script.Logic;
using Assets.Script.LuaSupport;
using Assets.Script.Loader;
using Assets.Script.Controllers;

namespace Assets.Script.Effect
{
	public class FlyingTrackAutoTurned : MonoBehaviour
	{
		public bool 镜像变为旋转=false;
		
		public float 最小检测距离 = 0.02f;
		public Vector3 位置偏移 = Vector3.zero;

		private Transform mCacheTrans;
		private bool mFirstUpdate = true;
		private Vector3 mStartPos = Vector3.zero;
		private Vector3 mLastWorldPos = Vector3.zero;
		//上一帧偏移
		private Vector3 mLastOffsetPos = Vector3.zero;
		//初始化的Scale
		private Vector3 mScale = Vector3.one;

		void Start()
		{
			mCacheTrans = this.transform;
			mStartPos = mCacheTrans.localPosition;
			mLastOffsetPos = 位置偏移;
		}

		void Update()
		{
			if (mFirstUpdate)
			{
				mCacheTrans.localPosition = mStartPos + mLastOffsetPos;
				mLastWorldPos = mCacheTrans.position;
				mScale = mCacheTrans.localScale;
				mFirstUpdate = false;
			}
			else
			{
				// Movement is measured from the last point that passed the check, not from the
				// last frame, so slow motion adds up: at 0.015 per frame with 最小检测距离 0.02, the
				// turn happens every second frame, after 0.03 of travel.
				var diff = mCacheTrans.position - mLastWorldPos;
				var len = diff.magnitude;
				if (len > 最小检测距离)
				{
					// The offset is reset here, so a z flip from an earlier leftward move is
					// undone once the object moves right.
					mLastOffsetPos = 位置偏移;

					diff.Normalize();
					mCacheTrans.localScale = mScale;
					if (diff.x > 0)
						mCacheTrans.localRotation = SharedGlobalParams.LookRotationLeft * Quaternion.LookRotation(diff);
					else {
						if (!镜像变为旋转)
						{
							// Unless 镜像变为旋转 is set, leftward travel mirrors the offset on z
							// instead of relying on rotation alone.
							mLastOffsetPos.z = -位置偏移.z;
						}
                        // With 镜像变为旋转 set, a negative world z scale already mirrors the object, so
                        // it keeps the rightward rotation basis.
                        if (镜像变为旋转 && this.mCacheTrans.lossyScale.z < 0)
                        {
                        	this.mCacheTrans.localRotation = SharedGlobalParams.LookRotationLeft * Quaternion.LookRotation(diff);
                        }
						else
						this.mCacheTrans.localRotation = SharedGlobalParams.LookRotationRight * Quaternion.LookRotation(diff);
					}

					mCacheTrans.localPosition = mStartPos + mLastOffsetPos;
					mLastWorldPos = mCacheTrans.position;
				}
			}
		}
	}
}
