/*
 * Enums for line and server status, VIP purchases, quests, loot split, dungeon kinds, rankings,
 * mail, equipment slots, item quality, message stacks and chat channels. All are numbered by
 * position, except for 聊天频道 and 服务器状态.Correct (= 维护).
 */
namespace Assets.Script.Text
{
    public enum 换线类型
    {
        流畅,
        一般,
        繁忙,
        max
    }

    public enum 服务器状态
    {
        维护,
        Correct = 维护,
        流畅,
        拥挤,
        火爆,
        max
    }

    public enum VIP特权购买类型
    {
        精英副本,
        试炼副本,
        赌博商店,
        竞技场报名,
        天降财神,
        无尽挑战,
        max
    }
    public enum 任务类型
    {
        主线任务,
        支线任务,
        日常任务,
        周常任务,
        挑战任务,
        max
    }
    public enum 分配模式
    {
        掷点分配,
        队长分配,
        max
    }

    /// <summary>
    /// 精英副本 is 1 here but 0 in VIP特权购买类型, and 无尽挑战 is 3 here but 5 there, so values cannot be
    /// carried between the two enums.
    /// </summary>
    public enum 副本类型
    {
        普通副本,
        精英副本,
        试炼副本,
        无尽挑战,
        天降财神,
        max
    }

    public enum 排行榜分类
    {
        等级,
        战力,
        历史荣誉,
        最近荣誉,
        擂台胜场,
        max
    }

    public enum 邮件分类
    {
        系统,
        玩家,
        拍卖行,
        max
    }

    /// <summary>
    /// Nine slots run from 武器 at 0 to 时装 at 8, so max is 9.
    /// </summary>
    public enum 装备物品类型
    {
        武器,
        头部,
        胸部,
        手部,
        腿部,
        脚部,
        项链,
        戒指,
        时装,
        max
    }
    public enum 物品品质
    {
        灰色,
        白色,
        绿色,
        蓝色,
        紫色,
        红色,
        金色,
        max
    }

    public enum 消息栈类型
    {
        房间,
        挑战,
        好友,
        邮件,
        max
    }

    public enum 聊天频道
    {
        世界,       // 世界聊天
        帮派,       // 帮派聊天
        组队,       // 队伍聊天
        私聊,       // 私聊聊天
        当前,       // 当前聊天
        /// <summary>
        /// 系统 is fixed at 6, which leaves 5 unnamed, and max is set to 18 rather than one past the
        /// last entry.
        /// </summary>
        系统 = 6,       // 系统聊天
        max = 18
    }
}
