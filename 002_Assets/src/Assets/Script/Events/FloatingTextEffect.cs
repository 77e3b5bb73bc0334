/*
 * Floating text effect that shows either an image-number or a static text component, scaled and
 * turned toward the side its owner faces. Start and ReStart set the text to double scale before
 * running the base logic. DoCheckFollowDir halves the effect scale, then mirrors position, anchor
 * and rotation by the sign of the owner's z scale, once, or every frame while following. SetText
 * is started as a coroutine by the factory: it waits for a text component, applies the style from
 * the table row for the event type, and fills in text from the arguments.
 */
using System.Collections;
using UnityEngine;
using Assets.Script.Loader;
using Assets.Script.Effect;
using Assets.Script.Logic.Models;
using Assets.Script.Objects.Movables;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.U3DGUI;
using Assets.Script.Text;
using Assets.Script.Shared;

namespace Assets.Script.Events
{
    public class FloatingTextEffect : EffectEvent
    {
        /// <summary>
        /// Numeric and prefixed texts are written here; names and fixed strings go to 静态字.
        /// </summary>
        public U3DImageNumber 图片字;
        public U3DText 静态字;
        private Transform mTextTrans;

        /// <summary>
        /// Cached on first use; 图片字 wins when both are set, and while neither is set the cache
        /// stays null and is retried on the next call.
        /// </summary>
        public Transform TextTrans
        {
            get
            {
                if (null == mTextTrans)
                {
                    if (null != 图片字) { mTextTrans = 图片字.transform; }
                    else if (null != 静态字) { mTextTrans = 静态字.transform; }
                }
                return mTextTrans;
            }
        }

        protected override void Start()
        {
            if (null != TextTrans)
            {
                // The text is reset to double size on start, and ReStart does the same when a
                // pooled instance is reused.
                TextTrans.localScale = new Vector3(2f, 2f, 2f);
            }
 	        base.Start();
        }

        public override void ReStart()
        {
            if (null != TextTrans)
            {
                TextTrans.localScale = new Vector3(2f, 2f, 2f);
            }
            base.ReStart();
        }

        protected override IEnumerator DoCheckFollowDir(GameObject ownerObj, float offsetX, bool follow, params object[] ps)
        {
            // The effect scale is halved first; in the following branch, this halved value is the
            // one applied again every frame.
            Vector3 tmpScale = CachedTrans.localScale;
            tmpScale.x *= 0.5f;
            tmpScale.y *= 0.5f;
            tmpScale.z *= 0.5f;
            CachedTrans.localScale = tmpScale;
            Transform ownerTrans = ownerObj.transform;
            if (!follow)
            {
                Vector3 p = CachedTrans.localPosition;
                Vector3 s = CachedTrans.localScale;
                Quaternion r = CachedTrans.localRotation;
                // A non-negative owner z scale gives the Y180 rotation and right anchor. A
                // negative one keeps identity rotation and left anchor and shifts x by twice
                // offsetX; for example offsetX 0.5 moves x by -1.
                if (ownerTrans.localScale.z >= 0f)
                {
                    r = SharedGlobalParams.QuayRoatY180;
                    // The text position is reset so that only the anchor decides its alignment.
                    if (null != 静态字) { 静态字.Anchor = TextAnchor.MiddleRight; TextTrans.localPosition = Vector3.zero; }
                    if (null != TextTrans) { TextTrans.localRotation = SharedGlobalParams.QuayRoatY180; }
                }
                else
                {
                    p.x -= offsetX * 2f;
                    r = SharedGlobalParams.IdentityQuat;
                    if (null != 静态字) { 静态字.Anchor = TextAnchor.MiddleLeft; TextTrans.localPosition = Vector3.zero; }
                    if (null != TextTrans) { TextTrans.localRotation = SharedGlobalParams.IdentityQuat; }
                }
                CachedTrans.localPosition = p;
                CachedTrans.localScale = s;
                CachedTrans.localRotation = r;
            }
            else
            {
                Vector3 oriPos = CachedTrans.localPosition;
                Vector3 pos = oriPos;
                Vector3 oriScale = CachedTrans.localScale;
                // Loops one frame at a time until the owner transform is destroyed, since Unity
                // compares destroyed objects equal to null. Each pass places the effect at the
                // owner's world position plus an offset that may be mirrored.
                while (null != ownerTrans)
                {
                    Vector3 ownerPos = ownerTrans.position;
                    Quaternion roat = CachedTrans.localRotation;
                    Vector3 scale = oriScale;
                    if (ownerTrans.localScale.z < 0f)
                    {
                        pos = oriPos;
                        roat = SharedGlobalParams.IdentityQuat;
                        if (null != 静态字) { 静态字.Anchor = TextAnchor.MiddleLeft; TextTrans.localPosition = Vector3.zero; }
                        if (null != TextTrans) { TextTrans.localRotation = SharedGlobalParams.IdentityQuat; }
                    }
                    else
                    {
                        // Facing the non-negative side mirrors x and z of the offset; for example
                        // (1,2,3) becomes (-1,2,-3).
                        pos.x = -oriPos.x;
                        pos.z = -oriPos.z;
                        roat = SharedGlobalParams.QuayRoatY180;
                        if (null != 静态字) { 静态字.Anchor = TextAnchor.MiddleRight; TextTrans.localPosition = Vector3.zero; }
                        if (null != TextTrans) { TextTrans.localRotation = SharedGlobalParams.QuayRoatY180; }
                    }
                    CachedTrans.position = ownerPos + pos;
                    CachedTrans.localRotation = roat;
                    CachedTrans.localScale = scale;
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// ps is the factory's argument list. Only a seven-element array supplies the number text,
        /// taken from a string, int or long first element.
        /// </summary>
        public IEnumerator SetText(params object[] ps)
        {
            // Polls once per frame until one of the text components exists.
            while (null == 图片字 && null == 静态字) { yield return 0; }
            string numberText = string.Empty;
            if (ps.Length == 7)
            {
                if (ps[0] is string) { numberText = ps[0] as string; }
                else if (ps[0] is int) { numberText = ((int)(ps[0])).ToString(); }
                else if (ps[0] is long) { numberText = ((long)(ps[0])).ToString(); }
            }
            // Without a table row for this type, nothing is styled or written.
            FloatingTextLuaTable.ValDesc ftData = FloatingTextLuaTable.Inst[类型];
            if (null != ftData)
            {
                if (null != 图片字)
                {
                    图片字.Format = ftData.ImageFormat;
                    // Size is truncated to short for the display width and height.
                    图片字.ShowWidth = (short)(ftData.Size.x);
                    图片字.ShowHeight = (short)(ftData.Size.y);
                }
                if (null != 静态字)
                {
                    // A font size of zero or less keeps the component's own size; the color is
                    // applied only when the row has one.
                    if (ftData.FontSize > 0) { 静态字.FontSize = (byte)(ftData.FontSize); }
                    if (ftData.HasColor) { 静态字.Color = ftData.Color; }
                }
                switch (类型)
                {
                    // These effect types get no text from here.
                    case 事件特效类型.复活特效:
                    case 事件特效类型.闪避特效:
                    case 事件特效类型.获得状态特效:
                    case 事件特效类型.失去状态特效:
                    case 事件特效类型.被反伤特效:
                    case 事件特效类型.DOT特效:
                    case 事件特效类型.水系被击特效:
                    case 事件特效类型.火系伤害特效:
                    case 事件特效类型.雷系伤害特效:
                    case 事件特效类型.修炼:
                        {

                        } break;

                    // Numeric types show the number text, which stays empty when ps did not have
                    // seven elements.
                    case 事件特效类型.普通被击冒字:
                    case 事件特效类型.致命被击冒字:
                    case 事件特效类型.暴击被击冒字:
                    case 事件特效类型.致命暴击被击冒字:
                    case 事件特效类型.回血冒字:
                    case 事件特效类型.吸血冒字:
                    case 事件特效类型.DOT图片字:
                    case 事件特效类型.水系伤害冒字:
                    case 事件特效类型.火系伤害冒字:
                    case 事件特效类型.雷系伤害冒字:
                        {
                            图片字.Text = numberText;
                        } break;

                    // The single-argument forms build a prefixed label. The argument must be boxed
                    // as the exact type cast here, long in this case and int for 技能经验冒字, because
                    // unboxing requires the exact type.
                    case 事件特效类型.获得经验冒字:
                        {
                            if (ps.Length == 1)
                            {
                                long value = (long)(ps[0]);
                                图片字.Text = "经验+" + value.ToString();
                            }
                        } break;

                    case 事件特效类型.技能经验冒字:
                        {
                            if (ps.Length == 1)
                            {
                                int value = (int)(ps[0]);
                                图片字.Text = "技能经验+" + value.ToString();
                            }
                        } break;

                    case 事件特效类型.获得铜钱冒字:
                        {
                            if (ps.Length == 1)
                            {
                                long value = (long)(ps[0]);
                                图片字.Text = "铜钱+" + value.ToString();
                            }
                        } break;

                    case 事件特效类型.修炼经验冒字:
                        {
                            if (ps.Length == 1)
                            {
                                long value = (long)(ps[0]);
                                图片字.Text = "修炼经验+" + value.ToString();
                            }
                        } break;

                    case 事件特效类型.闪避冒字://静态文本
                        {
                            静态字.Text = SharedShowStrings.闪避.ToString();
                        } break;

                    case 事件特效类型.开始释放技能冒字://静态文本
                        {
                            if (ps.Length == 1)
                            {
                                int skillID = (int)(ps[0]);
                                SkillLuaTable.ValDesc data = SkillLuaTable.Inst[skillID];
                                if (null != data) { 静态字.Text = data.Name; }
                            }
                        } break;

                    // The buff's key2 id selects one of three fixed colors, and any other id keeps
                    // the table color. The name is Name1 when the owner's IsMan is true, else
                    // Name2. An owner that is neither Player nor Monster gets no text.
                    case 事件特效类型.获得状态冒字://静态文本
                        {
                            if (ps.Length == 1)
                            {
                                int buffID = (int)(ps[0]);
                                BufferLuaTable.ValDesc data = BufferLuaTable.Inst[buffID];
                                if (null != data)
                                {
                                    if (data.key2.id == 40001) { 静态字.Color = Color.blue; }
                                    else if (data.key2.id == 40002) { 静态字.Color = Color.yellow; }
                                    else if (data.key2.id == 40003) { 静态字.Color = Color.black; }
                                    if (挂载对象 is Player)
                                    {
                                        Player p = 挂载对象 as Player;
                                        if (p.IsMan) { 静态字.Text = data.Name1; }
                                        else { 静态字.Text = data.Name2; }
                                    }
                                    else if (挂载对象 is Monster)
                                    {
                                        Monster m = 挂载对象 as Monster;
                                        if (m.IsMan) { 静态字.Text = data.Name1; }
                                        else { 静态字.Text = data.Name2; }
                                    }
                                }
                            }
                        } break;

                    // These types keep whatever the prefab already shows.
                    case 事件特效类型.瞬移开始冒字:
                    case 事件特效类型.瞬移结束冒字:
                    case 事件特效类型.升级冒字:
                    case 事件特效类型.结束释放技能冒字:
                    case 事件特效类型.暗器开始冒字:
                    case 事件特效类型.暗器结束冒字:
                    case 事件特效类型.死亡冒字:
                    case 事件特效类型.复活冒字:
                    case 事件特效类型.失去状态冒字:
                        {

                        } break;
                }
            }
        }
    }
}
