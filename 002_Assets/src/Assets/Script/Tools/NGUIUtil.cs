/*
 * NGUI的辅助: 场景坐标与界面坐标的换算(经场景主相机的视口到界面相机), 按控件范围更新碰撞盒,
 * 图片字的图片名(格式+字符), 按动态字体类型取字体.
 */
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.Tools
{
    public static class NGUIUtil
    {
        /// <summary>场景世界坐标在场景主相机视口中的位置(0到1)</summary>
        public static Vector3 U3DWorldPos2NGUIViewPortPoint(Vector3 worldPos)
        {
            Camera cam = Camera.main;
            // If there is no camera tagged MainCamera, the world position is returned unchanged.
            return null == cam ? worldPos : cam.WorldToViewportPoint(worldPos);
        }

        /// <summary>视口位置(0到1)在界面相机下的世界坐标</summary>
        public static Vector3 NGUIViewPortPos2NGUIWorldPoint(Vector3 viewPortPos)
        {
            NGUI2DRootPanel root = SingletonMBT<NGUI2DRootPanel>.Inst;
            if (null == root || null == root.mUICamera)
            {
                // If there is no root or UI camera, the viewport values are passed back as they
                // are.
                return viewPortPos;
            }
            Vector3 p = root.mUICamera.ViewportToWorldPoint(viewPortPos);
            // z is set to 0 so the point lies on the UI plane.
            p.z = 0f;
            return p;
        }

        /// <summary>场景世界坐标对应的界面世界坐标</summary>
        public static Vector3 U3DWorldPos2NGUIWorldPos(Vector3 worldPos)
        {
            return NGUIViewPortPos2NGUIWorldPoint(U3DWorldPos2NGUIViewPortPoint(worldPos));
        }

        /// <summary>给对象加上(或取得)碰撞盒, 大小为其下控件的范围</summary>
        public static BoxCollider UpdateWidgetCollider(Component c, bool considerInactive)
        {
            // An existing BoxCollider is reused, and one is added only when absent.
            BoxCollider box = c.GetComponent<BoxCollider>() ?? c.gameObject.AddComponent<BoxCollider>();
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(c.transform, considerInactive);
            box.center = b.center;
            // The box has zero depth. Its bounds are relative to c's transform, and
            // considerInactive decides whether hidden widgets count.
            box.size = new Vector3(b.size.x, b.size.y, 0f);
            return box;
        }

        /// <summary>图片字中字符c的图片名</summary>
        public static string Number2ImageName(char c, string format)
        {
            // For example, format "num_" and '7' give "num_7".
            return format + c;
        }

        public static UIFont FindFont(动态字体类型 t)
        {
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            // Returns null when no UIResourceManager exists.
            return null == mgr ? null : mgr.GetFont(t);
        }
    }
}
