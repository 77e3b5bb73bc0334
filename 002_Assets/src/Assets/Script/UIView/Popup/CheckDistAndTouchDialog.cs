/*
 * A touch-wait dialog that closes itself once two objects move apart. SetParam starts a coroutine
 * that measures their distance in the XY plane every frame. The coroutine closes the dialog when
 * that distance reaches 最大距离 or when either object is destroyed.
 */
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.UIView.Skill;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class CheckDistAndTouchDialog : TouchWaitTouchedDialog
    {
        public const float 最大距离 = 5f;

        public GameObject 源对象;
        public GameObject 目标对象;

        protected override void SetParam(params object[] ps)
        {
            base.StartCoroutine(this.DoCheckDist());
        }

        private IEnumerator DoCheckDist()
        {
            var srcPos = 源对象.transform.position;
            var dscPos = 目标对象.transform.position;

            // Z is dropped so only the x and y separation counts. Points (0,0,9) and (3,4,0) are 5
            // apart, which already meets 最大距离 and closes the dialog at once.
            srcPos.z = dscPos.z = 0f;

            var dist = (srcPos - dscPos).magnitude;

            while (dist < 最大距离)
            {
                // Waits one frame before measuring again.
                yield return 0;

                // Unity treats destroyed objects as null here, so losing either object ends the
                // loop and closes the dialog.
                if (null != 源对象 && null != 目标对象)
                {
                    srcPos = 源对象.transform.position;
                    dscPos = 目标对象.transform.position;

                    srcPos.z = dscPos.z = 0f;

                    dist = (srcPos - dscPos).magnitude;
                }
                else
                {
                    break;
                }
            }

            this.OnClose();
        }
    }
}
