/*
 * 界面的公用操作(物品): 物品图标(静态: 按物品ID; 动态: 按背包里的物品数据; 镶嵌格), 强化特效,
 * 以及挂在界面里的模板面板(物品栏模板, 聊天框模板).
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Template;
using UnityEngine;

namespace Assets.Script.UIHlp
{
    public static partial class SharedUIViewData
    {
        /// <summary>按物品ID的图标, 数量count; showName时显示物品表的名字(货币类型的ID是属性表的名字)</summary>
        public static IconViewStaticItem AddStaticItemIcon(int itemID, int count, GameObject parent, UIPanel panel = null, bool showName = false, int fontSize = 17, int offsetX = 0, int offsetY = 0)
        {
            // The item table is only consulted when showName is set.
            ItemLuaTable.ValDesc val = showName ? ItemLuaTable.Inst[itemID] : null;
            // The property table is also consulted when itemID is a defined 货币类型 value.
            PropLuaTable.ValDesc coin = showName && System.Enum.IsDefined(typeof(货币类型), itemID) ? PropLuaTable.Inst[itemID] : null;
            // The name comes from the item table, then the property table's Name1, then a single
            // space. An empty string makes AddIcon hide the name label, while " " keeps it visible
            // but blank.
            IconViewStaticItem icon = AddIcon<IconViewStaticItem>(parent, panel, showName ? (null != val ? val.Name : null != coin ? coin.Name1 : " ") : string.Empty, fontSize);
            if (null != icon)
            {
                // The offsets become a Vector3 with z set to 0.
                icon.SetData(itemID, count, new Vector3(offsetX, offsetY), true, false);
            }
            return icon;
        }

        /// <summary>背包里的物品的图标; count不小于0时显示该数量</summary>
        public static IconViewDynamicItem AddDynamicItemIcon(ItemBaseData data, GameObject parent, UIPanel panel = null, bool showName = false, int fontSize = 16, int count = -1, bool canTigger = true, string name = "", string bagName = "")
        {
            // With showName and no name, " " keeps the label shown but blank.
            IconViewDynamicItem icon = AddIcon<IconViewDynamicItem>(parent, panel, showName ? (string.IsNullOrEmpty(name) ? " " : name) : string.Empty, fontSize);
            if (null != icon)
            {
                // The default count of -1 selects the overload without a count.
                if (count >= 0)
                {
                    // Both branches always pass BagType.bag.
                    icon.SetData(BagType.bag, data, count, canTigger);
                }
                else
                {
                    icon.SetData(BagType.bag, data, canTigger);
                }
            }
            return icon;
        }

        /// <summary>装备的镶嵌格, 尺寸size</summary>
        public static InlayItemGridView AddInlayItemIcon(Vector2 size, GameObject parent, bool cursesPart, UIPanel panel = null)
        {
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            // The prefab resource is named after the class.
            GameObject prefab = null == mgr ? null : mgr.GetUIPrefab(typeof(InlayItemGridView).Name);
            // Returns null when there is no manager, no prefab or no parent.
            if (null == prefab || null == parent)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(parent, prefab);
            InlayItemGridView grid = go.GetComponent<InlayItemGridView>();
            if (null != grid)
            {
                // size is truncated to whole pixels, so 40.7 becomes 40.
                grid.width = (int)size.x;
                grid.height = (int)size.y;
                if (null != panel)
                {
                    // The grid's depth is set one above the panel's depth.
                    grid.depth = panel.depth + 1;
                }
            }
            return grid;
        }

        /// <summary>强化特效: 图包at里名字以prefix开头的图片逐帧播放</summary>
        public static UISprite AddEquipIntensifyEffect(UI图包类型 at, string prefix, Vector3 pos, Vector3 scale, Vector3 euler, Transform parent, UIPanel panel)
        {
            // The first frame is prefix + "1", so prefix "qh_" starts at "qh_1" at its native
            // size. parent must not be null.
            UISprite sp = AddUISprite(parent.gameObject, at, prefix + "1", panel, UIBasicSprite.Type.Simple, 0, 0);
            sp.transform.localPosition = pos;
            sp.transform.localScale = scale;
            sp.transform.localEulerAngles = euler;
            UISpriteAnimation anim = sp.gameObject.AddComponent<UISpriteAnimation>();
            // The animation plays the atlas sprites whose names start with prefix.
            anim.namePrefix = prefix;
            return sp;
        }

        /// <summary>在parent下加物品栏模板</summary>
        public static ItemGridsViewPanel AddItemGridPanel(GameObject parent)
        {
            // The template resource is named after the enum value, and the result is null if it is
            // missing.
            return AddTemplate<ItemGridsViewPanel>(UI模板类型.物品栏模板, parent);
        }

        /// <summary>在parent下加聊天框模板</summary>
        public static ChatViewPanel AddChatPanel(GameObject parent)
        {
            // Like AddItemGridPanel, this returns null without a manager, prefab or parent.
            return AddTemplate<ChatViewPanel>(UI模板类型.聊天框模板, parent);
        }
    }
}
