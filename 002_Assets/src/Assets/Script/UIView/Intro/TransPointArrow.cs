/*
 * Guides the player toward a scene exit with an arrow. OnStartArrow restarts a coroutine that runs
 * once per frame. Each pass projects the player and the exit into NGUI viewport space, moves this
 * transform 80% of the way toward a crossing point on the line between them, and rotates 旋转 to
 * face the exit. 箭头 stays hidden until it has been placed for the first time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Objects.Characters;
using Assets.Script.Loader;
using Assets.Script.Objects;
using Assets.Script.Tools;
using Assets.Script.Tools.Maths;

namespace Assets.Script.UIView.Intro
{
    public class TransPointArrow : MonoBehaviour
    {
        public Transform 旋转;
        public UIWidget 箭头;
        public void OnStartArrow(SceneTransPoint obj)
        {
            // Stopping earlier coroutines leaves one loop running for the new target. Hiding 箭头
            // keeps it from showing at its old spot until the next frame.
            this.StopAllCoroutines();
            箭头.gameObject.SetActive(false);
            StartCoroutine(DoUpdateArrow(obj));
        }

        IEnumerator DoUpdateArrow(SceneTransPoint obj)
        {
            if (null != 箭头)
            {
                Segment2D dirLine = new Segment2D();

                // Raising the start point by half of MoveBoxSize.y aims the arrow from the middle
                // of the player's box instead of its base.
                float helfHeight = LocalPlayer.Inst.MoveBoxSize.y * 0.5f;
                GameObject lpController = LocalPlayer.Inst.Controller;
                Vector3 startPos = Vector3.zero;
                // This position is read only once, so the arrow does not follow the exit if it
                // moves later.
                Vector3 endPos = obj.transform.localPosition;

                Vector3 uiStartPos = Vector3.zero;
                Vector3 uiEndPos = Vector3.zero;

                Vector3 rightDir = Vector3.right;

                Vector3 dir = Vector3.zero;
                float dist = 0f;
                float angle = 0f;
                Vector3 crossPoint = Vector3.zero;

                while (true)
                {
                    // Yielding first runs one pass per frame. The loop ends only when the
                    // coroutine is stopped.
                    yield return 0;

                    if (null != lpController)
                    {
                        startPos = lpController.transform.localPosition;
                        startPos.y += helfHeight;

                        uiStartPos = NGUIUtil.U3DWorldPos2NGUIViewPortPoint(startPos);
                        uiEndPos = NGUIUtil.U3DWorldPos2NGUIViewPortPoint(endPos);

                        dirLine.ChangeTo2P1(uiStartPos, uiEndPos);

                        dir = dirLine.Dir;
                        dist = dirLine.Length;

                        List<Vector2> crossPts = dirLine.IntersectSque1();

                        if (null != crossPts && crossPts.Count > 0)
                        {
                            // Example: a crossing point 100 units from uiStartPos puts the arrow
                            // 80 units along dir.
                            float crossLength = Vector2.Distance(crossPts[0], uiStartPos);
                            crossPoint = uiStartPos + dir * crossLength * 0.8f;
                        }
                        else
                        {
                            // With no crossing point, the full segment length is used, so the
                            // arrow sits 80% of the way to the exit.
                            float crossLength = dist;
                            crossPoint = uiStartPos + dir * crossLength * 0.8f;
                        }

                        transform.position = NGUIUtil.NGUIViewPortPos2NGUIWorldPoint(crossPoint);

                        // Acos only returns angles from 0 to 180 degrees, so the sign comes from
                        // dir.y. For example, dir (0,1) gives 90 and dir (0,-1) gives -90.
                        if (dir.y > 0)
                        {
                            angle = Mathf.Acos(Vector3.Dot(dir, rightDir)) * Mathf.Rad2Deg;
                        }
                        else
                        {
                            angle = -Mathf.Acos(Vector3.Dot(rightDir, dir)) * Mathf.Rad2Deg;
                        }

                        旋转.localRotation = Quaternion.Euler(0f, 0f, angle);

                        // 箭头 is shown only after the first full placement, and only activated
                        // once.
                        if (!箭头.gameObject.activeSelf)
                        {
                            箭头.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
