/*
 * Fills the labels of an equipment title block: name with prefix and suffix, job, part, levels. It
 * colours the job and wear-level labels by whether the local player meets the item's requirements.
 * One overload works from an owned EquipItemData plus its item metadata. The other works from
 * metadata alone, shows "??" for the equipment level and leaves the prefix/suffix label as it was.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Item;
using System;
using UnityEngine;


/// <summary>
/// 装备标题视图
/// </summary>
namespace Assets.Script.UIView.Item
{
    public class EquipDetailsTitleView : MonoBehaviour
    {
        public UILabel 前后缀名;
        public UILabel 装备名;
        public UILabel 角色;
        public UILabel 部位;
        public UILabel 装备等级;
        public UILabel 穿戴等级;
        public void UpdateTitle(EquipItemData data, ItemLuaTable.ValDesc metaData)
        {
            // If either argument is null, every label keeps its previous content.
            if (data == null || metaData == null) { return; }

            PrefixLuaTable.ValDesc preData = PrefixLuaTable.Inst[data.PreID];
            PrefixLuaTable.ValDesc sufData = PrefixLuaTable.Inst[data.SufID];
            // Prefix then suffix are concatenated, each in an NGUI colour tag and reset to white
            // before the SharedShowStrings joiner. For example, a prefix coloured ff8800 gives
            // "[ff8800]Name[ffffff]" followed by 之.
            string qz = string.Empty;
            if (null != preData)
            {
                qz += string.Format("[{0}]{1}[ffffff]{2}",  preData.QualityColorHTTPStr, preData.Name, SharedShowStrings.之);
            }
            if (null != sufData)
            {
                qz += string.Format("[{0}]{1}[ffffff]{2}", sufData.QualityColorHTTPStr, sufData.Name, SharedShowStrings.的);
            }
            // Only this label is null-checked. The other labels are used directly, so they must be
            // assigned.
            if (null != 前后缀名)
            {
                前后缀名.text = qz;
            }

            string nameStr = string.Empty;
            // A positive level appends "+Lv" in the level colour. For example, Lv 3 gives
            // "[quality]Name [levelColour]+3". Level 0 or below shows the plain coloured name.
            if (data.Lv > 0)
            {
                nameStr += string.Format("[{0}]{1} [{2}]+{3}", metaData.QualityColorHTTPStr, metaData.Name, EquipLuaTable.GetStLvColorStr(data.Lv), data.Lv);
            }
            else
            {
                nameStr += string.Format("[{0}]{1}", metaData.QualityColorHTTPStr, metaData.Name);
            }
            装备名.text = nameStr;
            if (metaData.LimitJob == 职业类型.所有)
            {
                角色.text = SharedShowStrings.全部.ToString();
            }
            else
            {
                角色.text = metaData.LimitJob.ToString();
            }
            部位.text = metaData.EquipType.ToString();
            // The equipment-level label shows data.Strong, not data.Lv.
            装备等级.text = data.Strong.ToString();
            穿戴等级.text = metaData.LimitLV.ToString();
            // A job mismatch counts only when the item is restricted to one job. 职业类型.所有 accepts
            // every job.
            if (LocalPlayer.Inst.Job != (int)metaData.LimitJob && metaData.LimitJob != 职业类型.所有)
            {
                角色.color = EquipLuaTable.CanNotEquipWithJobColor;
            }
            else
            {
                // This overload resets to plain white, while the metadata-only overload uses the
                // CanEquip colours.
                角色.color = new Color(1,1,1);
            }
            if (LocalPlayer.Inst.Lvl < metaData.LimitLV)
            {
                穿戴等级.color = EquipLuaTable.CanNotEquipWithLvColor;
            }
            else
            {
                穿戴等级.color = new Color(1, 1, 1);
            }
        }

        /// <summary>
        /// The id and count arguments are not read. The name carries no level suffix, because no
        /// item instance exists.
        /// </summary>
        public void UpdateTitle(int id, int count, ItemLuaTable.ValDesc metaData)
        {
            if (metaData == null) { return; }

            string nameStr = String.Format("[{0}]{1}", metaData.QualityColorHTTPStr, metaData.Name);
            装备名.text = nameStr;
            if (metaData.LimitJob == 职业类型.所有)
            {
                角色.text = SharedShowStrings.全部.ToString();
            }
            else
            {
                角色.text = metaData.LimitJob.ToString();
            }
            部位.text = metaData.EquipType.ToString();
            装备等级.text = "??";
            穿戴等级.text = metaData.LimitLV.ToString();
            if (LocalPlayer.Inst.Job != (int)metaData.LimitJob && metaData.LimitJob != 职业类型.所有)
            {
                角色.color = EquipLuaTable.CanNotEquipWithJobColor;
            }
            else
            {
                角色.color = EquipLuaTable.CanEquipWithJobColor;
            }
            if (LocalPlayer.Inst.Lvl < metaData.LimitLV)
            {
                穿戴等级.color = EquipLuaTable.CanNotEquipWithLvColor;
            }
            else
            {
                穿戴等级.color = EquipLuaTable.CanEquipWithLvColor;
            }
        }
    }
}
