/*
 * Fills one stage card in a chapter's stage list from the chapter and instance Lua tables and the
 * player's progress in that chapter. SetData decides whether the stage is locked and lays out up
 * to two unlock-requirement rows. It also copies the stage's table data into public fields and
 * swaps in its illustration. The event handlers then use the stored 副本ID to open the details popup
 * or to request entering the stage, and Update keeps the guide arrow following its tween.
 */
namespace Assets.Script.UIView.CopyScene
{
    using System;
    using System.Runtime.CompilerServices;
    using Assets.Script;
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Shared;
    using Assets.Script.Text;
    using Assets.Script.Tools;
    using Assets.Script.UIHlp;
    using Assets.Script.UIView.Popup;
    using UnityEngine;
    using Assets.Script.Network.TcpIP;
    using Assets.Script.Network.Messages;

    public class SingledChapterClipItem : MonoBehaviour
    {
        public UILabel 副本名;
        public int 副本ID;
        public string 副本名字 = string.Empty;
        public string 副本类型 = string.Empty;
        public int[] 场景;
        public int[] 成就ID;
        public UIWidget 底板;
        public UISprite 插图;
        public GameObject 选中标记;
        public GameObject 蒙版;
        public UILabel 解锁需求副本;
        public UILabel 解锁需求等级;
        public Vector2[] 解锁信息槽位置;
        public GameObject 指引箭头;
        public TweenPosition 箭头动画;
        public UIButton 进入按钮;

        /// <summary>
        /// Returns false and changes nothing if the chapter row, the idx position in its ClipList,
        /// the instance row for id, or the player's chapter progress is missing.
        /// </summary>
        public bool SetData(int chapID, int id, int idx, bool selected)
        {
            ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[chapID];
            if (desc == null)
            {
                return false;
            }
            if (idx < 0 || idx >= desc.ClipList.Length)
            {
                return false;
            }

            InstanceLuaTable.ValDesc tvl = InstanceLuaTable.Inst[id];
            if (tvl == null)
            {
                return false;
            }

            CopySceneChaps.Chapter chap = AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps[chapID];
            if (chap == null)
            {
                return false;
            }

            LocalPlayer lp = LocalPlayer.Inst;
            int locklvl = 0;
            // A stage is locked when the player is below its level limit or the chapter's step is
            // less than idx. For example, idx 2, step 1, LimitLv 10 and player level 12 lock it
            // through step: the previous-stage row shows ClipList[1] in red and the level row
            // shows 10 in white.
            if (lp.Lvl < tvl.LimitLv || chap.step < idx)
            {
                if (idx == 0)
                {
                    this.解锁需求副本.parent.gameObject.SetActive(false);
                }
                else
                {
                    // locklvl hands out positions from 解锁信息槽位置 in order. The previous-stage row
                    // takes slot 0 and the level row takes slot 1, or slot 0 when idx is 0 and the
                    // previous-stage row is hidden, so the array needs two entries.
                    this.解锁需求副本.transform.parent.localPosition = this.解锁信息槽位置[locklvl++];
                    this.解锁需求副本.parent.gameObject.SetActive(true);

                    InstanceLuaTable.ValDesc pdesc = InstanceLuaTable.Inst[desc.ClipList[idx - 1]];
                    if (pdesc != null)
                    {
                        this.解锁需求副本.text = pdesc.HorName;

                        // Red marks an unmet step requirement, and a met one takes the previous
                        // stage's type colour.
                        if (chap.step < idx)
                        {
                            this.解锁需求副本.color = Color.red;
                        }
                        else
                        {
                            this.解锁需求副本.color = InstanceLuaTable.InstTypeColor(pdesc.InsType);
                        }
                    }
                    else
                    {
                        this.解锁需求副本.text = "[unknow]";

                        if (chap.step < idx)
                        {
                            this.解锁需求副本.color = Color.red;
                        }
                        else
                        {
                            this.解锁需求副本.color = InstanceLuaTable.InstTypeColor(Assets.Script.Text.副本类型.普通副本);
                        }
                    }
                }

                // A level limit of 1 counts as no requirement and leaves its slot free for nothing
                // else.
                if (tvl.LimitLv == 1)
                {
                    this.解锁需求等级.parent.gameObject.SetActive(false);
                }
                else
                {
                    this.解锁需求等级.transform.parent.localPosition = this.解锁信息槽位置[locklvl++];
                    this.解锁需求等级.parent.gameObject.SetActive(true);

                    this.解锁需求等级.text = tvl.LimitLv.ToString();

                    if (lp.Lvl < tvl.LimitLv)
                    {
                        this.解锁需求等级.color = Color.red;
                    }
                    else
                    {
                        this.解锁需求等级.color = Color.white;
                    }
                }

                this.蒙版.SetActive(true);
                this.进入按钮.isEnabled = false;
            }
            else
            {
                this.蒙版.SetActive(false);
                this.进入按钮.isEnabled = true;
            }

            this.选中标记.SetActive(selected);
            this.指引箭头.SetActive(selected);
            if (selected)
            {
                // The arrow's panel is made visible and non-static so its moving widget is
                // redrawn. The tween is looked up once and cached in 箭头动画.
                UIPanel panel = this.指引箭头.GetComponent<UIPanel>();
                if (null != panel)
                {
                    panel.widgetsAreStatic = false;
                    panel.alpha = 1f;
                }

                if (null == this.箭头动画)
                {
                    this.箭头动画 = this.指引箭头.GetComponent<TweenPosition>();
                }
            }

            this.副本ID = id;
            this.副本名字 = tvl.Name;
            this.副本类型 = tvl.TypeStr;
            this.场景 = tvl.SceneIDs;
            this.成就ID = tvl.Achieves;

            this.副本名.text = tvl.Name;
            this.副本名.color = InstanceLuaTable.InstTypeColor(tvl.InsType);

            // Image must be two '/'-separated parts: a defined UI图包类型 name and a sprite name.
            // Otherwise the existing 插图 stays. The replacement is created under the same parent
            // with the old sprite's width, height and depth, and then the old object is destroyed.
            string[] v = tvl.Image.Split('/');
            if ((2 == v.Length) && Enum.IsDefined(typeof(UI图包类型), v[0]))
            {
                UI图包类型 type = (UI图包类型)Enum.Parse(typeof(UI图包类型), v[0]);
                UISprite sprite = this.插图;
                this.插图 = SharedUIViewData.AddUISprite(this.插图.transform.parent.gameObject, type, v[1], null, UIBasicSprite.Type.Sliced, sprite.width, sprite.height);
                this.插图.depth = sprite.depth;
                Destroy(sprite.gameObject);
            }

            return true;
        }

        private void OnViewInfoEvent(object obj)
        {
            PopupDialogView.Popup(弹框类型.副本详情, new object[] { this.副本ID });
        }

        private void OnEnterClipEvent(object obj)
        {
            // Sends the lock-screen create message with the 副本ID stored by SetData, so SetData
            // must have run first.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopyScene>.Create(new object[] { this.副本ID }));
        }

        private void Update()
        {
            // Once 箭头动画 is set, copies the tween's current value onto the arrow's local position
            // every frame.
            if (null != this.箭头动画)
            {
                this.指引箭头.transform.localPosition = this.箭头动画.value;
            }
        }
    }
}
