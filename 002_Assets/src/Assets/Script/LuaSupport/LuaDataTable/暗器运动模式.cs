/*
 * 暗器的运动模式.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Six modes are numbered from 水平 = 0 to 垂直向下 = 5, and there is no max member.
    /// </summary>
    public enum 暗器运动模式
    {
        水平,
        射线,
        静止射线,
        抛物线,
        垂直向上,
        垂直向下
    }
}
