/*
 * Resolves ground contact for a 2D character against static ground segments. Those segments are
 * built once from the owner's GroundList rectangles and shared by every instance, with a separate
 * set for other-scene colliders. Init or InitOtherScene must run first: it sizes the owner's
 * ground segment and fills the shared set. Each GroundMoveTest call sweeps between the previous
 * and current ground segment, snaps the position onto the first qualifying hit, and otherwise
 * projects along the move direction to estimate the distance to ground. It then stores the
 * position as the next call's previous segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Assets.Script.Tools.Maths;
using Assets.Script.Effect;

namespace Assets.Script.Controllers
{
    public class H2DColliderController
    {
        /// <summary>
        /// Previous and current ground segments of the owner, both GroundColliderWidth long; each
        /// test sweeps the area between them.
        /// </summary>
        private Segment2D mPreGroundSegment;
        private Segment2D mNowGroundSegment;
        private float mGroundSegmentLength;
        /// <summary>
        /// Shared by all instances. It is filled by the first InitOtherScene call whose GroundList
        /// is non-empty and is not rebuilt here.
        /// </summary>
        static public Segment2D[] OtherSceneStaticSegments = null;

        private Segment2D mMoveToGroundSegment;
        /// <summary>
        /// How far along movedDir the look-ahead test projects when estimating the distance to
        /// ground.
        /// </summary>
        private float mToGroundTestMaxDist = 1.0f;
        private Vector2 mMoveToGroundHitPos = Vector2.zero;        
        static public Segment2D[] StaticSegments = null;
        private bool mDisabled = false;
        private IH2DCCollider<H2DColliderController> mH2DCCollider = null;

        public H2DColliderController(IH2DCCollider<H2DColliderController> instance)
        {
            this.mH2DCCollider = instance;
        }

        public bool Disabled
        {
            get
            {
                return mDisabled;
            }
            set
            {
                this.mDisabled = value;
            }
        }

        /// <summary>
        /// Moves the previous segment to pos, so the next GroundMoveTest sweeps from there rather
        /// than from the last tested position.
        /// </summary>
        public void ResetTest(Vector3 pos)
        {
            this.mPreGroundSegment.ChangeToLength(pos, this.mGroundSegmentLength);
        }

        public bool Init(Vector3 pos)
        {
            this.mGroundSegmentLength = this.mH2DCCollider.GroundColliderWidth;
            this.mPreGroundSegment = new Segment2D(pos, this.mGroundSegmentLength);
            this.mPreGroundSegment.CopyTo(ref this.mNowGroundSegment);

            // Built only once; later instances reuse these segments even if their own GroundList
            // differs.
            if (null == StaticSegments)
            {
                Rect[] sceneRectSegments = this.mH2DCCollider.GroundList;
                if (null != sceneRectSegments && sceneRectSegments.Length > 0)
                {
                    StaticSegments = new Segment2D[sceneRectSegments.Length];
                    for (int i = 0; i < sceneRectSegments.Length; ++i)
                    {
                        StaticSegments[i] = new Segment2D(sceneRectSegments[i]);
                    }
                }
            }
            this.mMoveToGroundSegment = new Segment2D();
            return true;
        }

        public void InitOtherScene(Vector3 pos)
        {
            this.mGroundSegmentLength = this.mH2DCCollider.GroundColliderWidth;
            this.mPreGroundSegment = new Segment2D(pos, this.mGroundSegmentLength);
            this.mPreGroundSegment.CopyTo(ref this.mNowGroundSegment);

            if (null == OtherSceneStaticSegments)
            {
                Rect[] sceneRectSegments = this.mH2DCCollider.GroundList;
                if (null != sceneRectSegments && sceneRectSegments.Length > 0)
                {
                    OtherSceneStaticSegments = new Segment2D[sceneRectSegments.Length];
                    for (int i = 0; i < sceneRectSegments.Length; ++i)
                    {
                        OtherSceneStaticSegments[i] = new Segment2D(sceneRectSegments[i]);
                    }
                }
            }
            this.mMoveToGroundSegment = new Segment2D();
        }

        /// <summary>
        /// 检测地面碰撞
        /// </summary>
        /// <param name="droping">移动方向有下落操作</param>
        /// <param name="alreadyGround">原本位置正在落地面</param>
        /// <param name="movedDir">准备移动的方向向量</param>
        /// <param name="pos">真实的修正位置</param>
        /// <param name="toGroundDist">该位置到地面的距离</param>
        /// <returns>该位置是否已经落地</returns>
        public bool GroundMoveTest(bool droping, bool alreadyGround, Vector3 movedDir, Rect edge,ref Vector3 pos, ref float toGroundDist)
        {
            // While disabled the owner is reported airborne, and pos and toGroundDist are left
            // untouched.
            if (this.Disabled)
            {
                return false;
            }

            Segment2D[] staticSegments = null;
            if (this.mH2DCCollider is IOtherScceneColliderController)
            {
                staticSegments = H2DColliderController.OtherSceneStaticSegments;
            }
            else
            {
                staticSegments = H2DColliderController.StaticSegments;
            }
            
            // With no ground segments the owner is treated as grounded and pos is returned
            // unclamped.
            if (null == staticSegments)
            {
                return true;
            }

            // edge.x and edge.width act as the minimum and maximum x. For example, with x = 2 and
            // width = 50, a pos.x of 60 becomes 50.
            if (pos.x < edge.x)
            {
                pos.x = edge.x;
            }
            if (pos.x > edge.width)
            {
                pos.x = edge.width;
            }

            bool hitThisPos = false;
            this.mNowGroundSegment.ChangeToLength(pos, this.mGroundSegmentLength);
            // If the position did not move, the previous grounded state is returned and the
            // previous segment is not updated.
            if (this.mNowGroundSegment.SameTo(this.mPreGroundSegment))
            {
                return alreadyGround;
            }
            // While rising, no ground test runs. pos.x may already have been clamped, but the
            // previous segment keeps its old position.
            if (movedDir.y > 0.001f)//正在上升，步检测到地面
            {
                return alreadyGround;
            }

            // The sentinel stands for "no projected hit". If nothing is hit, the conversion below
            // gives pos.y + 100000.
            toGroundDist = -100000.0f;
            float preHighestY = pos.y;
            for (int s = 0; s < staticSegments.Length; ++s)
            {
                Segment2D segment = staticSegments[s];
                Vector2 hitPoint = pos;
                // Only a hit at or above pos.y counts; it replaces pos (keeping z) and ends the
                // loop, so the first such segment wins. Lower hits are ignored and the scan
                // continues.
                if (this.mNowGroundSegment.QuadrangleAndIntersect(this.mPreGroundSegment, segment, ref hitPoint))
                {
                    if (hitPoint.x < edge.x)
                    {
                        hitPoint.x = edge.x;
                    }
                    if (hitPoint.x > edge.width)
                    {
                        hitPoint.x = edge.width;
                    }
                    //与地面相交,计算交点，表示还在该地面上，计算结果可能是多对一
                    if (hitPoint.y >= preHighestY)
                    {
                        float z = pos.z;
                        pos = hitPoint;
                        pos.z = z;
                        preHighestY = pos.y;
                        hitThisPos = true;
                        toGroundDist = 0;
                        break;
                    }
                }
                else
                {
                    //如果准备跳跃，假装预测一下下一秒会在哪儿
                    Vector3 toGroundTestPos = pos + movedDir * (this.mToGroundTestMaxDist);
                    if (toGroundTestPos.x < edge.x)
                    {
                        toGroundTestPos.x = edge.x;
                    }
                    if (toGroundTestPos.x > edge.width)
                    {
                        toGroundTestPos.x = edge.width;
                    }
                    //与地面零距离
                    this.mMoveToGroundSegment.ChangeToLength(toGroundTestPos, this.mGroundSegmentLength);
                    if (this.mMoveToGroundSegment.QuadrangleAndIntersect(this.mNowGroundSegment, segment, ref this.mMoveToGroundHitPos))
                    {
                        if (this.mMoveToGroundHitPos.y >= toGroundDist)
                        {
                            toGroundDist = this.mMoveToGroundHitPos.y;
                        }
                    }
                }
            }
            // Turns the highest projected hit y into a height above it. For example, pos.y = 5 and
            // a hit at 3 give 2; a hit at or above pos.y gives 0.
            if (toGroundDist < pos.y)
            {
                toGroundDist = Mathf.Abs(pos.y - toGroundDist);
            }
            else
            {
                toGroundDist = 0;
            }
            // Stores the resolved position as the start of the next call's sweep.
            this.mPreGroundSegment.ChangeToLength(pos, this.mGroundSegmentLength);
            return hitThisPos;
        }
    }
}
