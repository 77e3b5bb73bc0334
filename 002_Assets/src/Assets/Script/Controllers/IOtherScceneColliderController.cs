namespace Assets.Script.Controllers
{
    /// <summary>
    /// 在其它场景（渲染目标场景）中做地面碰撞的控制器，使用H2DColliderController.OtherSceneStaticSegments
    /// </summary>
    public interface IOtherScceneColliderController
    {
    }
}
