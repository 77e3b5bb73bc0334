namespace Assets.Script.Objects
{
    /// <summary>
    /// 场景传送点，地图加载时交给场景逻辑模块登记
    /// </summary>
    public interface ITransPoint
    {
    }
}
