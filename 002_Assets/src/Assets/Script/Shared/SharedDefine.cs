/*
 * Holds the small enums the client shares for items, bags, skills, rooms, friends, mail, chat,
 * activities, currencies and map sprites. Most count up from 0 and end with a max one past the
 * last entry. Several jump, such as BagType.othEquip at 99 and 货币类型 starting at 100, so max is not
 * always a count. Members without explicit values are numbered by position, so inserting one
 * shifts every later value.
 */
namespace Assets.Script.Shared
{
    public enum 绑定类型
    {
        拾取绑定,
        装备或使用绑定,
        max
    }
    public enum HonourState
    {
        中途退出,
        胜利,        // 所有敌人死亡，自己活着就是胜利
        淘汰,        // 最后一场比赛的输家
        战斗中,
        弃权,        // 轮空
        max
    }
    public enum 背包显示场合
    {
        人物背包界面,
        人物属性界面,
        装备强化界面,
        宝石合成界面,
        装备镶嵌界面,
        发送邮件界面,
        max,
    }

    /// <summary>
    /// Every member is an offset from NumberBegin, so changing NumberBegin moves all of them. With
    /// NumberBegin at 0, GoldEdge is 29, and the values 10 to 20 have no member.
    /// </summary>
    public enum ItemAtlasSprite
    {
        NumberBegin = 0,                            //0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        ItemGrid    = NumberBegin + 21,             //背包内物品的背景格子
        ErrorIcon   = NumberBegin + 22,             //图标加载失败时显示的图标
        /// <summary>
        /// The seven edge colours run in the same order as 物品品质 in TextDefine, each 23 above its
        /// quality value: 灰色 0 pairs with GreyEdge 23, and 蓝色 3 with BlueEdge 26.
        /// </summary>
        GreyEdge    = NumberBegin + 23,             //灰色边框 
        WhiteEdge   = NumberBegin + 24,             //白色边框，背包和仓库中使用
        GreenEdge   = NumberBegin + 25,             //绿色边框
        BlueEdge    = NumberBegin + 26,             //蓝色边框
        MagentaEdge = NumberBegin + 27,             //紫色边框
        RedEdge     = NumberBegin + 28,             //红色边框
        GoldEdge    = NumberBegin + 29,             //金色边框
        Mask1       = NumberBegin + 30,             //图标的随机遮罩
        DiffJob     = NumberBegin + 31,             //不适合职业的装备不能使用，显示一个红色的遮罩
        BindLock    = NumberBegin + 32,
        PrePrefix   = NumberBegin + 33,             //前缀
        SufPrefix   = NumberBegin + 34,             //后缀
        YellowSel   = NumberBegin + 35,
        NEW         = NumberBegin + 36,
    }
    public enum 掷点选择模式
    {
        投掷,       // 队伍模式下，选择是否投掷
        放弃,       // 队伍模式下，选择是否投掷
        max
    }
    public enum 技能强化类型
    {
        进阶,       // 强化技能等级为0则叫做进阶
        升级,       // 技能等级大于，叫做升级
        max
    }
    /// <summary>
    /// othEquip jumps to 99, which makes max 100, so max is not a count of bag kinds.
    /// </summary>
    public enum BagType
    {
        bag = 0,
        store,
        equip,
        othEquip = 99,
        max,
    }
    public enum 背包筛选类型
    {
        装备,
        消耗品,
        宝石,
        咒文,
        材料和任务,
        max
    }
    public enum UserConfigType
    {
        medicines, // 使用药品
        music, // 音乐播放
        sound, // 声音播放
        max,
    }
    public enum 宝石合成类型
    {
        单个,
        多个,
        max
    }
    public enum 副本结算类型
    {
        单人,
        多人,
        max,
        玩家个人 = 单人,
        无 = 单人,
    }
    public enum 装备背包类型
    {
        身上,
        背包,
        max,
    }

    public enum 装备穿戴类型
    {
        穿上,
        卸下,
        max,
    }

    public enum 好友类型
    {
        好友,
        黑名单,
        最近联系,
        /// <summary>
        /// 附近 is pinned at 99, which puts max at 100.
        /// </summary>
        附近 = 99,
        max
    }
    /// <summary>
    /// 被动 is 0 and the slots start at 1, so 技能1 is 3, 技能3 is 5 and max is 6.
    /// </summary>
    public enum 技能槽位
    {
        被动 = 0,
        普攻 = 1,
        跳 = 2,
        技能1,
        技能2,
        技能3,
        max,
        总数 = max
    }
    public enum 房间参数类型
    {
        队长更新分配模式,
        队长踢出,
        开始倒计时,
        /// <summary>
        /// 队员准备 is pinned at 3, after 开始倒计时 at 2, which makes 队长开始 4 and 离开 5.
        /// </summary>
        队员准备 = 3,
        队长开始,
        离开,
        max
    }


    public enum 活动类型
    {
        每日,
        限时,
        max
    }

    public enum 活动奖励领取类型
    {
        否,
        是,
        已领,
        max
    }

    public enum 活动绑定功能类型
    {
        无,
        无尽挑战,
        天降财神,
        在线礼包,
        冲级赛,
        max
    }

    /// <summary>
    /// Values start at 100, so 荣誉 is 109, 亲密 110 and max 111, and a cast from 0 gives no named member.
    /// </summary>
    public enum 货币类型
    {
        元宝 = 100,
        铜钱,
        角色经验,
        技能经验,
        当前生命,
        当前气力,
        VIP经验,
        被动技能点,
        技能进阶点,
        荣誉,
        亲密,
        max
    }

    // 邮件相关
    public enum 邀请页签
    {
        我的好友,
        帮派成员,
        附近玩家,
        max,
    }

    public enum 邮操作类型
    {
        阅读,             // 阅读
        提取附件,             // 提取附件
        删除,             // 删除
        max
    }
    public enum 邮件更新模式
    {
        初始化,
        全部更新 = 初始化,
        更新信息,
        删除,
        新邮件,
        max
    }
    public enum 超链接类型
    {
        ACTOR,
        ITEM,
        ACTION,
        ROOM,
        max
    }
    /// <summary>
    /// Has the same first two entries and values as 邀请页签, without 附近玩家.
    /// </summary>
    public enum 添加收件人页签
    {
        我的好友,
        帮派成员,
        max
    }

    /// <summary>
    /// Values start at 1, with 心 at 8 and max at 9.
    /// </summary>
    public enum GoldGodDropItemType
    {
        铜钱少  = 1,
        铜钱中  = 2,
        铜钱多  = 3,
        元宝    = 4,
        宝箱    = 5,
        大便    = 6,
        炸弹    = 7,
        心      = 8,
        max     ,
    }
    public enum ArenaEndType
    {
        失败,
        胜利,
        max
    }

    /// <summary>
    /// The order differs from 聊天频道 in TextDefine: 帮派 is 3 here but 1 there, so casting a value from
    /// one enum to the other yields a different channel.
    /// </summary>
    public enum 频道筛选
    {
        综合,
        世界,
        组队,
        帮派,
        私聊,
        当前,
        系统,
        max
    }

    public enum ItemUpdateType
    {
        add,            // 获得物品
        remove,
        modify,
        max
    }

    /// <summary>
    /// There is no max member, and the implicit values run from 0 to 14, with xuetiao_bg3 at 12.
    /// </summary>
    public enum CommonMainSprite
    {
        map_local,           //小地图主角的红点
        map_player,          //小地图玩家
        map_monster,         //小地图上的怪点
        map_boss,            //小地图上的boss怪点
        map_npc,             //小地图上的Npc点
        map_hwFriend,        //小地图上的帮战好友点
        map_hwEnemy,         //小地图上的帮战敌对玩家点
        map_tp,              //小地图上的传送点
        map_ground,          //地表纹理
        map_wall,            //墙体纹理
        shadow,              //圆形阴影
        lvBG,        //等级BG
        xuetiao_bg3,         //血条背景
        xuetiao,             //血条
        lantiao,             //蓝条
    }
}
