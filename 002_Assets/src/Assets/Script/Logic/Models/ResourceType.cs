/*
 * 资源列表的类型; 载入时从Sound(1)逐个取到ResourceTypeCount(9)之前.
 */
namespace Assets.Script.Logic.Models
{
    public enum ResourceType
    {
        /// <summary>
        /// Starts at 1, so UINeedAtlas is 8; each value is cast to a byte key of LogicModel's
        /// resource finders.
        /// </summary>
        Sound = 1,
        Music,
        Effect,
        Model,
        Material,
        UIView,
        UIAtlas,
        UINeedAtlas
    }
}
