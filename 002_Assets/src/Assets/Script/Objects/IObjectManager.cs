/*
 * A manager of one class of scene object counts, lists and attaches the objects it holds.
 */
namespace Assets.Script.Objects
{
    /// <summary>
    /// 场景对象管理器
    /// </summary>
    public interface IObjectManager<ObjT> where ObjT : class, ISceneObject
    {
        int Count { get; }

        ObjT[] AllObjs { get; }

        bool Attached(ObjT c);

        void AttachNoActiveObjects();
    }
}
