/*
 * 界面的公用操作: 载入界面根(LoadRootView)与界面(LoadUIViewRes, 界面类型的名字即界面资源名, 已打开的界面直接返回),
 * 以及在界面上加图片(AddUISprite)和文字(AddUILabel).
 */
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.UIHlp
{
    public static class SharedUIViewData
    {
        public const string RootViewName = "NGUI2DRootPanel";

        /// <summary>在parent下载入界面根</summary>
        public static NGUI2DRootPanel LoadRootView(Transform parent)
        {
            GameObject prefab = SingletonMBT<UIResourceManager>.Inst.GetUIPrefab(RootViewName);
            if (null == prefab)
            {
                return null;
            }
            GameObject root = Object.Instantiate(prefab) as GameObject;
            root.name = RootViewName;
            root.transform.parent = parent;
            root.transform.localPosition = Vector3.zero;
            root.transform.localScale = Vector3.one;
            return root.GetComponent<NGUI2DRootPanel>();
        }

        /// <summary>打开界面: 已打开的直接返回; 否则从界面集取出它的预设挂到界面根下, 参数交给界面</summary>
        public static T LoadUIViewRes<T>(界面类型 t, params object[] ps) where T : UIBaseView
        {
            NGUI2DRootPanel root = SingletonMBT<NGUI2DRootPanel>.Inst;
            if (null == root)
            {
                Debug.LogError("界面根未载入, 无法打开界面:" + t.ToString());
                return null;
            }
            T view = root[t] as T;
            if (null != view)
            {
                return view;
            }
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
                Object.Destroy(go);
                return null;
            }
            root.AddUI(t, view);
            view.SetParams(ps);
            return view;
        }

        public static UISprite AddUISprite(GameObject parent, UI图包类型 at, string spriteName)
        {
            return AddUISprite(parent, at, spriteName, null, UIBasicSprite.Type.Simple, 0, 0);
        }

        /// <summary>在parent下加一个图包at里的图片; 宽高为0时按图片原尺寸</summary>
        public static UISprite AddUISprite(GameObject parent, UI图包类型 at, string spriteName, UIPanel panel, UIBasicSprite.Type type, int w, int h)
        {
            UISprite sp = NGUITools.AddWidget<UISprite>(parent);
            sp.name = spriteName;
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            if (null != mgr)
            {
                sp.atlas = mgr.GetAtlas(at);
            }
            sp.spriteName = spriteName;
            sp.type = type;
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
            return AddUISprite(parent, at, null == data ? string.Empty : data.name, panel, type, w, h);
        }

        /// <summary>在parent下加一行该字体, 字号与颜色的文字</summary>
        public static UILabel AddUILabel(GameObject parent, 动态字体类型 font, int fontSize, Color color)
        {
            UILabel lbl = NGUITools.AddWidget<UILabel>(parent);
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            if (null != mgr)
            {
                lbl.ambigiousFont = mgr.GetFont(font);
            }
            lbl.fontSize = fontSize;
            lbl.color = color;
            return lbl;
        }
    }
}
