/*
 * 场景ID(SceneLuaTable的ID), 与场景模块的编号一致: 场景00_模块_注册账号 ... 场景90_模块_场景加载.
 */
namespace Assets.Script.Logic.Models
{
    public enum 场景枚举
    {
        注册账号 = 0,
        登陆游戏 = 1,
        角色列表 = 2,
        创建角色 = 3,
        场景内通用 = 10,
        场景加载 = 90,
    }

    /// <summary>
    /// 进入游戏的方式(C2S_EnterGame)
    /// </summary>
    public enum 场景进入方式
    {
        角色登录 = 1,
    }
}
