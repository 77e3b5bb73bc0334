/*
 * 界面的公用操作: 载入界面根(LoadRootView)与界面(LoadUIViewRes, 界面类型的名字即界面资源名, 已打开的界面直接返回),
 * 模板(UI模板类型的名字即模板资源名)挂到界面根下, 物品图标(图标类名即图标资源名)挂到给定对象下, 以及在界面上加图片(AddUISprite)和文字(AddUILabel), 按枚举名找属性标签并更新.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.Text;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.UIHlp
{
    public static partial class SharedUIViewData
    {
        /// <summary>
        /// Serves as both the prefab resource name and the name of the created GameObject.
        /// </summary>
        public const string RootViewName = "NGUI2DRootPanel";

        /// <summary>在parent下载入界面根</summary>
        public static NGUI2DRootPanel LoadRootView(Transform parent)
        {
            // UIResourceManager must already exist, since Inst is used here without a null check.
            GameObject prefab = SingletonMBT<UIResourceManager>.Inst.GetUIPrefab(RootViewName);
            if (null == prefab)
            {
                return null;
            }
            GameObject root = UnityEngine.Object.Instantiate(prefab) as GameObject;
            root.name = RootViewName;
            // Assigning the parent keeps the world position, so local position and scale are reset
            // afterward. This places the root at the parent's origin at unit scale.
            root.transform.parent = parent;
            root.transform.localPosition = Vector3.zero;
            root.transform.localScale = Vector3.one;
            // Returns null if the prefab lacks NGUI2DRootPanel.
            return root.GetComponent<NGUI2DRootPanel>();
        }

        /// <summary>打开界面: 已打开的直接返回; 否则从界面集取出它的预设挂到界面根下, 参数交给界面</summary>
        public static T LoadUIViewRes<T>(界面类型 t, params object[] ps) where T : UIBaseView
        {
            // LoadRootView must have run first.
            NGUI2DRootPanel root = SingletonMBT<NGUI2DRootPanel>.Inst;
            if (null == root)
            {
                Debug.LogError("界面根未载入, 无法打开界面:" + t.ToString());
                return null;
            }
            // If the view registered under t is not a T, as gives null and a second instance is
            // loaded.
            T view = root[t] as T;
            if (null != view)
            {
                // An already open view is returned without SetParams, so ps is ignored.
                return view;
            }
            // The resource name is the enum name, and UIResourceManager must exist here.
            GameObject prefab = SingletonMBT<UIResourceManager>.Inst.GetUIPrefab(t.ToString());
            if (null == prefab)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(root.gameObject, prefab);
            go.name = t.ToString();
            view = go.GetComponent<T>();
            if (null == view)
            {
                Debug.LogError("界面[" + t.ToString() + "]没有" + typeof(T).Name + "脚本");
                // A prefab without the script is removed so no half-built view stays under the
                // root.
                UnityEngine.Object.Destroy(go);
                return null;
            }
            // The view is registered under t before the params are handed over, so later calls
            // find and return it.
            root.AddUI(t, view);
            view.SetParams(ps);
            return view;
        }

        public static UISprite AddUISprite(GameObject parent, UI图包类型 at, string spriteName)
        {
            // Uses no panel, the Simple type and native size.
            return AddUISprite(parent, at, spriteName, null, UIBasicSprite.Type.Simple, 0, 0);
        }

        /// <summary>在parent下加一个图包at里的图片; 宽高为0时按图片原尺寸</summary>
        public static UISprite AddUISprite(GameObject parent, UI图包类型 at, string spriteName, UIPanel panel, UIBasicSprite.Type type, int w = 0, int h = 0)
        {
            // AddWidget adds a UISpriteEx under parent with a depth picked by NGUI.
            UISprite sp = NGUITools.AddWidget<UISpriteEx>(parent);
            sp.name = spriteName;
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            if (null != mgr)
            {
                // Without a manager, the atlas stays unset.
                sp.atlas = mgr.GetAtlas(at);
            }
            sp.spriteName = spriteName;
            sp.type = type;
            // Both w and h must be positive to set the size; otherwise MakePixelPerfect uses the
            // sprite's own size. For example, w 50 with h 0 gives native size.
            if (w > 0 && h > 0)
            {
                sp.width = w;
                sp.height = h;
            }
            else
            {
                sp.MakePixelPerfect();
            }
            if (null != panel)
            {
                // The panel's depth is added on top of the widget's own depth.
                sp.depth += panel.depth;
            }
            return sp;
        }

        /// <summary>在parent下加图包at里第index个图片</summary>
        public static UISprite AddUISprite(GameObject parent, UI图包类型 at, int index, UIPanel panel, UIBasicSprite.Type type, int w, int h)
        {
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            UIAtlas atlas = null == mgr ? null : mgr.GetAtlas(at);
            UISpriteData data = null == atlas ? null : atlas.FindSpriteData(index);
            // A missing manager, atlas or index gives an empty sprite name, and a sprite is still
            // added.
            return AddUISprite(parent, at, null == data ? string.Empty : data.name, panel, type, w, h);
        }

        /// <summary>在parent下加一行该字体, 字号与颜色的文字</summary>
        public static UILabel AddUILabel(GameObject parent, 动态字体类型 font, int fontSize, Color color)
        {
            UILabel lbl = NGUITools.AddWidget<UILabel>(parent);
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            if (null != mgr)
            {
                // Without a manager, the label keeps no font.
                lbl.ambigiousFont = mgr.GetFont(font);
            }
            lbl.fontSize = fontSize;
            lbl.color = color;
            return lbl;
        }
    
        /// <summary>从界面集取出该模板挂到parent下</summary>
        private static T AddTemplate<T>(UI模板类型 t, GameObject parent) where T : Component
        {
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            GameObject prefab = null == mgr ? null : mgr.GetUIPrefab(t.ToString());
            if (null == prefab || null == parent)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(parent, prefab);
            go.name = t.ToString();
            T c = go.GetComponent<T>();
            // Unlike AddIcon and LoadUIViewRes, a prefab lacking T is logged but left in the
            // hierarchy, and null is returned.
            if (null == c)
            {
                Debug.LogError("模板[" + t.ToString() + "]没有" + typeof(T).Name + "脚本");
            }
            return c;
        }

        /// <summary>在界面根下加提示信息模板</summary>
        public static IntroRootTemplate AddIntroPanel()
        {
            NGUI2DRootPanel root = SingletonMBT<NGUI2DRootPanel>.Inst;
            // If there is no root, parent is null and AddTemplate returns null.
            return AddTemplate<IntroRootTemplate>(UI模板类型.提示信息模板, null == root ? null : root.gameObject);
        }

        /// <summary>在parent下加一串图片字: text的每个字符是图包at里同名的图片, 整串按pivot对齐到pos</summary>
        public static UISprite[] AddUISprites(GameObject parent, UI图包类型 at, string text, int space, UIWidget.Pivot pivot, Vector3 pos, UIPanel panel, UIBasicSprite.Type type, int w, int h)
        {
            // Each character is used as its own sprite name. Empty text gives an empty array.
            UISprite[] sps = new UISprite[text.Length];
            float total = 0f;
            for (int i = 0; i < text.Length; i++)
            {
                sps[i] = AddUISprite(parent, at, text[i].ToString(), panel, type, w, h);
                // The total is the sum of widths plus space between neighbours. For example, three
                // 20-wide digits with space 2 give 64.
                total += sps[i].width + (i > 0 ? space : 0);
            }
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            // GetPivotOffset gives 0..1 per axis. With Center (0.5) and total 64 at pos.x 0, the
            // first sprite starts at -32.
            float x = pos.x - total * po.x;
            for (int i = 0; i < sps.Length; i++)
            {
                sps[i].pivot = UIWidget.Pivot.Left;
                // A Left pivot places each sprite at its left middle. The y shift of (0.5 - po.y)
                // * height aligns the chosen edge, so Top (po.y 1) puts each top at pos.y.
                sps[i].transform.localPosition = new Vector3(x, pos.y + (0.5f - po.y) * sps[i].height, pos.z);
                // Advancing by width plus space repeats the spacing used for total.
                x += sps[i].width + space;
            }
            return sps;
        }

        /// <summary>go下名字为各枚举值名的T控件, 按枚举值查</summary>
        public static Dictionary<Enum, T> GenEnumDictValues<T>(GameObject go, List<Enum> keys, out Dictionary<Enum, T> dict) where T : Component
        {
            // The out dict and the return value are the same object.
            dict = new Dictionary<Enum, T>();
            // Inactive children are included. Keys without a matching child are skipped, and with
            // duplicate names the first found wins.
            T[] all = go.GetComponentsInChildren<T>(true);
            foreach (Enum key in keys)
            {
                string n = key.ToString();
                T found = Array.Find(all, c => c.name == n);
                if (null != found)
                {
                    dict[key] = found;
                }
            }
            return dict;
        }

        /// <summary>把值显示到该枚举值的属性标签上</summary>
        public static UILabel UpdateAttributeLabel(Enum key, object value, ref Dictionary<Enum, UILabel> dict, string 后缀 = null)
        {
            UILabel lbl;
            // This fails on a null dict or a missing key. A destroyed label also fails through
            // Unity's null comparison.
            if (null != dict && dict.TryGetValue(key, out lbl) && null != lbl)
            {
                // A null value shows only the suffix, and a null 后缀 adds nothing. For example, 15
                // with "%" gives "15%".
                lbl.text = (null == value ? string.Empty : value.ToString()) + 后缀;
                return lbl;
            }
            return null;
        }

        /// <summary>把范围值(最小-最大)显示到该枚举值的属性标签上</summary>
        public static UILabel UpdateAttributeLabel(Enum key, object min, object max, ref Dictionary<Enum, UILabel> dict, string 后缀 = null)
        {
            // For example, 10 and 20 give "10-20"; a null min gives "-20".
            return UpdateAttributeLabel(key, min + "-" + max, ref dict, 后缀);
        }
    
        /// <summary>从界面集取出图标T(资源名为类名)挂到parent下; 给了面板时深度接在面板之上, 给了名字时显示在物品名上</summary>
        private static T AddIcon<T>(GameObject parent, UIPanel panel, string name, int fontSize) where T : IconViewItemBase
        {
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            // The prefab resource is named after T's class name.
            GameObject prefab = null == mgr ? null : mgr.GetUIPrefab(typeof(T).Name);
            if (null == prefab || null == parent)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(T).Name;
            T icon = go.GetComponent<T>();
            if (null == icon)
            {
                Debug.LogError("图标资源[" + typeof(T).Name + "]没有它的脚本");
                // The object is destroyed when the script is missing.
                UnityEngine.Object.Destroy(go);
                return null;
            }
            if (null != panel)
            {
                // The icon's depth is set one above the panel's depth.
                icon.depth = panel.depth + 1;
            }
            if (null != icon.物品名)
            {
                // An empty name hides the label, while " " keeps it visible.
                icon.物品名.gameObject.SetActive(!string.IsNullOrEmpty(name));
                icon.物品名.text = name;
                icon.物品名.fontSize = fontSize;
            }
            return icon;
        }

        /// <summary>未知装备(只知部位)的图标</summary>
        public static IconViewGambleEquip AddGambleEquipIcon(装备物品类型 part, GameObject parent, UIPanel panel = null, string name = "", int fontSize = 17)
        {
            // The default empty name hides the name label.
            IconViewGambleEquip icon = AddIcon<IconViewGambleEquip>(parent, panel, name, fontSize);
            if (null != icon)
            {
                icon.SetData(part, true);
            }
            return icon;
        }
    }
}
