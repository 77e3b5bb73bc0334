// file:	Script\Common\Objects\ISceneObject.cs
// summary:	Declares the ISceneObject interface
using Assets.Script.Network.Messages;
using UnityEngine;

namespace Assets.Script.Objects
{
    /// <summary>
    /// The implicit values run from add at 0 to clear at 4, with max at 5.
    /// </summary>
    public enum ObjectChangeType
    {
        add,
        attach,
        detach,
        remove,
        clear,
        max,
    }


    /// <summary>
    /// Controller has a setter while CtrlTrans is read-only, and nothing here ties the two
    /// together, so keeping them related is left to each implementer.
    /// </summary>
    public interface ISceneObject
    {
        GameObject Controller   // 控制器对象
        {
            get;
            set;
        }

        Transform CtrlTrans
        {
            get;
        }

        Vector2 Position2D      // 2d坐标
        {
            get;
            set;
        }

        Vector3 Position        // 3d坐标
        {
            get;
            set;
        }

        int FaceDirection
        {
            get;
        }

        int ModelID
        {
            get;
            set;
        }

        string ModelName
        {
            get;
        }

        int AnimGroupID
        {
            get;
        }

        bool InScreen           // 是否在视野范围内
        {
            get;
        }

        bool BuildController();     // 构造控制器

        /// <summary>
        /// The name is spelled DestoryController, and implementing classes must use exactly that
        /// spelling.
        /// </summary>
        bool DestoryController();   // 销毁控制器

        bool DestroyObject();       // 销毁对象
    }
}
