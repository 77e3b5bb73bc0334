/*
 * Scene controllers that can be touched get a call when a touch starts, then one when it ends,
 * with a flag.
 */
namespace Assets.Script.Controllers
{
    /// <summary>
    /// 场景中可被触摸的控制器
    /// </summary>
    public interface IController
    {
        void OnTouchBegin();
        void OnTouchEnded(bool inObj);
    }
}
