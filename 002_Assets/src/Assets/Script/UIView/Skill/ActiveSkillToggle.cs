/*
 * Drives one active-skill button: it shows the skill's icon, name and level, whether it is locked,
 * and whether the player can currently afford an upgrade or an advance, and it reports selection
 * to listeners. A caller fills the button with DoLocked or DoUnlock, and each of these resets
 * AlreadyAdv before deciding the state. Both methods record 技能ID and 等级, which DoSelected and
 * OnToggled later pass to OnSelectSkill together with 槽 and 索引; neither method sets 槽 or 索引. Skill
 * rows come from SkillLuaTable, per-slot progress from SharedPlayerSkillList indexed by slot and
 * index, and points, experience and copper from LocalPlayer.Inst.ConsumeInfo.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Skill
{
    /// <summary>
    /// 主动技能按钮。
    /// </summary>
    public class ActiveSkillToggle : MonoBehaviour
    {
        #region 可配置图元

        /// <summary>
        /// 技能配置表中的索引。
        /// </summary>
        public int 索引;

        /// <summary>
        /// 技能的等级。
        /// </summary>
        public byte 等级;

        /// <summary>
        /// 技能图标。
        /// </summary>
        public UISprite 技能图标;
        /// <summary>
        /// 锁定信息，未锁定时没有此组件。
        /// </summary>
        public UILabel 解锁信息;
        /// <summary>
        /// 进阶显示，参考 是否已进阶。
        /// </summary>
        public GameObject 进阶信息;
        /// <summary>
        /// 技能名。
        /// </summary>
        public UILabel 技能名;
        /// <summary>
        /// 技能等级。
        /// </summary>
        public UILabel 技能等级;

        /// <summary>
        /// 升级图标。
        /// </summary>
        public UISprite 升级图标;
        /// <summary>
        /// 进阶图标。
        /// </summary>
        public UISprite 进阶图标;
        #endregion

        #region 按钮选中回调事件

        /// <summary>
        /// Listeners get the button itself, followed by its 槽, 索引, 技能ID and 等级 values at the moment
        /// it is selected.
        /// </summary>
        public delegate void EventHandler(ActiveSkillToggle sender, 技能槽位 s, int index, int id, byte lv);

        /// <summary>
        /// 选择技能的回调事件。
        /// </summary>
        public event EventHandler OnSelectSkill;

        #endregion

        /// <summary>
        /// 技能槽位索引，默认max表示无效值。
        /// </summary>
        public 技能槽位 槽 = 技能槽位.max;
        /// <summary>
        /// 技能的ID。
        /// </summary>
        public int 技能ID = -1;

        /// <summary>
        /// UIToggle组件。
        /// </summary>
        public UIToggle 选中按钮;
        /// <summary>
        /// 选中状态图元显示标记。
        /// </summary>
        public GameObject 选中状态;

        /// <summary>
        /// 角色可能会有进阶图标未点亮的情况，此时需要根据这个状态来判断是否显示是否可以进阶图标。
        /// </summary>
        private bool mAlreadyAdv;

        #region 属性

        /// <summary>
        /// 获取角色是否已经进阶。
        /// </summary>
        public bool AlreadyAdv
        {
            // True only after DoUnlock took its early return for a 技能1 to 技能3 slot that already
            // has an index-1 entry; every DoLocked or DoUnlock call resets it to false first.
            get { return mAlreadyAdv; }
        }

        #endregion

        #region 方法实现

        /// <summary>
        /// 设置图标。
        /// </summary>
        /// <param name="id">技能的ID。</param>
        /// <returns>返回所配置的ID的技能数据。</returns>
        public SkillLuaTable.ValDesc SetImage(int id)
        {
            // Returns null when id has no row, and the icon then keeps whatever it showed before;
            // a missing 技能图标 still lets the row be returned.
            SkillLuaTable.ValDesc data = SkillLuaTable.Inst[id];

            if (null != data)
            {
                if (null != 技能图标)
                {
                    技能图标.spriteName = data.Image;
                }
            }
            return data;
        }

        /// <summary>
        /// 解锁技能显示。
        /// </summary>
        /// <param name="lockLv">解锁此技能的等级。</param>
        /// <param name="id">技能的ID。 </param>
        /// <param name="slot">技能槽位。</param>
        /// <param name="name">技能名。</param>
        public void DoLocked(int lockLv, int id, 技能槽位 slot, string name, bool advSkill)
        {
            mAlreadyAdv = false;

            SetImage(id);

            if (null != 解锁信息)
            {
                解锁信息.gameObject.SetActive(true);
                if (!advSkill)
                {
                    // The label joins the level number with the shared 级 and 解锁 strings; for an
                    // advanced skill, 进阶 is appended after them.
                    解锁信息.text = lockLv + SharedShowStrings.级.ToString() + SharedShowStrings.解锁.ToString();
                }
                else
                {
                    解锁信息.text = lockLv + SharedShowStrings.级.ToString() + SharedShowStrings.解锁.ToString() + SharedShowStrings.进阶.ToString();
                }
            }
            if (null != 进阶信息)
            {
                进阶信息.gameObject.SetActive(false);
            }

            技能ID = id;

            // The level comes from the slot's index-1 entry; when that entry is absent, 等级 becomes
            // 0, and that is the value later sent with OnSelectSkill.
            PlayerSkillInfo info = SharedPlayerSkillList.Inst[slot, 1];
            if (null != info)
            {
                等级 = info.Lv;

                if (null != 技能等级)
                {
                    技能等级.gameObject.SetActive(true);
                    技能等级.text = 等级.ToString();
                }
            }
            else
            {
                等级 = 0;
            }

            技能名.text = name;

            if (null != 技能等级)
            {
                技能等级.gameObject.SetActive(false);
            }
            // A locked button never offers an upgrade or an advance, so both hint icons are
            // hidden.
            if (null != 升级图标)
            {
                升级图标.gameObject.SetActive(false);
            }
            if (null != 进阶图标)
            {
                进阶图标.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 解锁技能显示。
        /// </summary>
        /// <param name="id">技能ID。</param>
        /// <param name="lv">技能等级。</param>
        /// <param name="addLv">预增技能等级。</param>
        /// <param name="slot">技能槽位。</param>
        /// <param name="index">技能的索引。</param>
        public void DoUnlock(int id, byte lv, byte addLv, 技能槽位 slot, byte index, bool isAdv)
        {
            //启动后尝试配置表技能信息。
            mAlreadyAdv = false;

            SkillLuaTable.ValDesc data = SetImage(id);

            技能ID = id;
            等级 = lv;

            // The row's Name is read without a null check, so id must name an existing
            // SkillLuaTable row.
            技能名.text = data.Name;

            if (null != 进阶信息)
            {
                进阶信息.gameObject.SetActive(false);
            }

            // For a non-advanced entry whose index is not 1, in slot 技能1, 技能2 or 技能3, an existing
            // index-1 entry for that slot reduces the button to its icon and name. It hides the
            // level, the hints and the lock text, marks AlreadyAdv and stops. For example, index 2
            // in 技能2 with an index-1 entry takes this path, while index 1 or isAdv true never
            // does.
            if (!isAdv && (1 != index))
            {
                if (
                    (技能槽位.技能1 == slot)
                    || (技能槽位.技能2 == slot)
                    || (技能槽位.技能3 == slot)
                    )
                {
                    PlayerSkillInfo si = SharedPlayerSkillList.Inst[slot, 1];
                    if (null != si)
                    {
                        if (null != 技能等级)
                        {
                            技能等级.gameObject.SetActive(false);
                        }
                        if (null != 进阶信息)
                        {
                            进阶信息.SetActive(false);
                        }
                        if (null != 进阶图标)
                        {
                            进阶图标.gameObject.SetActive(false);
                        }
                        if (null != 升级图标)
                        {
                            升级图标.gameObject.SetActive(false);
                        }

                        if (null != 解锁信息)
                        {
                            解锁信息.gameObject.SetActive(false);
                        }

                        mAlreadyAdv = true;

                        return;
                    }
                }
            }

            if (null != 技能等级)
            {
                技能等级.gameObject.SetActive(true);
                技能等级.text = lv.ToString();
            }
            if (null != 解锁信息)
            {
                解锁信息.gameObject.SetActive(false);
            }

            // For index 1, the advance hint is offered only while the slot has no index-1 entry;
            // for any other index, si stays null, so the check always runs. The hint needs at
            // least one ActiveSkillPt, and experience and copper at least AdvNeedExpCoin's First
            // and Second.
            if (null != 进阶图标)
            {
                进阶图标.gameObject.SetActive(false);
                PlayerSkillInfo si = null;
                if (1 == index)
                {//对于一级技能，其进阶图标需要根据进阶的信息来确定。
                    si = SharedPlayerSkillList.Inst[slot, index];
                }

                if (null == si)
                {
                    LocalPlayer player = LocalPlayer.Inst;
                    if (
                        (null != player)
                        && (null != player.ConsumeInfo)
                        )
                    {
                        TwoData<int, int> need = SkillLuaTable.AdvNeedExpCoin;
                        if (0 < player.ConsumeInfo.ActiveSkillPt)
                        {
                            if (
                                (player.ConsumeInfo.SkillExp >= need.First)
                                && (player.ConsumeInfo.Money >= need.Second)
                                )
                            {
                                进阶图标.gameObject.SetActive(true);
                                if (null != 进阶信息)
                                {
                                    进阶信息.gameObject.SetActive(true);
                                }
                            }
                        }
                    }

                }
            }

            if (null != 升级图标)
            {
                升级图标.gameObject.SetActive(false);

                // The upgrade hint is considered only when no advance hint is showing, so at most
                // one of the two icons ends up active.
                if (
                    (null == 进阶图标)
                    || (!进阶图标.gameObject.activeSelf)
                    )
                {
                    LocalPlayer player = LocalPlayer.Inst;
                    if (
                        (null != player)
                        && (null != player.ConsumeInfo)
                        )
                    {
                        // addLv is taken off before indexing, so lv 5 with addLv 2 reads row 2,
                        // the same cost row the intensify view uses for a skill at level 3.
                        TwoData<int, int> need = data[lv - addLv - 1];
                        if (
                            (null != need)
                            && (player.ConsumeInfo.SkillExp >= need.First)
                            && (player.ConsumeInfo.Money >= need.Second)
                            )
                        {
                            升级图标.gameObject.SetActive(true);
                        }

                    }
                }
            }
        }

        #endregion

        #region 组件回调

        /// <summary>
        /// 技能按钮点击的点击回调。
        /// </summary>
        public void DoSelected()
        {
            // Clicking an already-selected button raises the selection event again; otherwise the
            // click only switches the toggle on and raises nothing here.
            if (选中按钮.value)
            {
                if (null != OnSelectSkill)
                {
                    OnSelectSkill(this, 槽, 索引, 技能ID, 等级);
                }
            }
            else
            {
                选中按钮.value = true;
            }
        }

        /// <summary>
        /// 选中状态回调。
        /// </summary>
        public void OnToggled()
        {
            if (null != 选中状态)
            {
                // UIToggle.current is the toggle whose change is being reported, so the selection
                // mark follows this button's new state.
                选中状态.SetActive(UIToggle.current.value);
            }

            // Turning off is not reported, so listeners hear only about the button that became
            // selected.
            if (!UIToggle.current.value)
            {
                return;
            }

            if (null != OnSelectSkill)
            {
                OnSelectSkill(this, 槽, 索引, 技能ID, 等级);
            }
        }

        #endregion
    }
}
