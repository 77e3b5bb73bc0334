/*
 * 渲染目标的使用者类型.
 */
namespace Assets.Script.Effects.RenderTargert
{
    /// <summary>
    /// Three client kinds, valued 0 to 2 in declared order.
    /// </summary>
    public enum RTClientType
    {
        chara_view_model,
        skill_preview,
        radar_map
    }
}
