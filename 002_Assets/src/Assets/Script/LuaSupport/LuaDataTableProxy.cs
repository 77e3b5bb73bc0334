/*
 * Holds one reader for every Lua data table. Begining registers them, opens the data-table Lua
 * state and starts the loader, which reads each table over the following frames and then sets
 * Loaded. Inst[type] gives the reader of a table.
 */
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.LuaSupport.LuaGameLogic;
using UnityEngine;

namespace Assets.Script.LuaSupport
{
    public class LuaDataTableProxy
    {
        internal static Dictionary<LuaTableType, ILuaTableReader> mDataReader = new Dictionary<LuaTableType, ILuaTableReader>();
        internal static LuaDataTableLoader Loader = null;
        public static bool Loaded = false;

        private static readonly LuaDataTableProxy mInst = new LuaDataTableProxy();

        public static LuaDataTableProxy Inst { get { return mInst; } }

        public ILuaTableReader this[LuaTableType type]
        {
            get
            {
                ILuaTableReader r;
                return mDataReader.TryGetValue(type, out r) ? r : null;
            }
        }

        public static void Begining()
        {
            if (Loaded || Loader != null)
            {
                return;
            }

            mDataReader.Clear();
            mDataReader.Add(LuaTableType.Animation, new AnimationLuaTable());
            mDataReader.Add(LuaTableType.Buffer, new BufferLuaTable());
            mDataReader.Add(LuaTableType.Chapter, new ChapterLuaTable());
            mDataReader.Add(LuaTableType.Const, new ConstLuaTable());
            mDataReader.Add(LuaTableType.D2DLoginGift, new D2DLoginGiftLuaTable());
            mDataReader.Add(LuaTableType.DropList, new DropListLuaTable());
            mDataReader.Add(LuaTableType.DropRule, new DropRuleLuaTable());
            mDataReader.Add(LuaTableType.EffectEvent, new EffectEventLuaTable());
            mDataReader.Add(LuaTableType.Emoticon, new EmoticonLuaTable());
            mDataReader.Add(LuaTableType.Enemy, new EnemyLuaTable());
            mDataReader.Add(LuaTableType.Equip, new EquipLuaTable());
            mDataReader.Add(LuaTableType.EquipUpgrade, new EquipUpgradeLuaTable());
            mDataReader.Add(LuaTableType.Event, new EventLuaTable());
            mDataReader.Add(LuaTableType.FloatingText, new FloatingTextLuaTable());
            mDataReader.Add(LuaTableType.Guide, new GuideLuaTable());
            mDataReader.Add(LuaTableType.HideWeapon, new HideWeaponLuaTable());
            mDataReader.Add(LuaTableType.HideWeaponRes, new HideWeaponResLuaTable());
            mDataReader.Add(LuaTableType.InlayItem, new InlayItemLuaTable());
            mDataReader.Add(LuaTableType.Instance, new InstanceLuaTable());
            mDataReader.Add(LuaTableType.Item, new ItemLuaTable());
            mDataReader.Add(LuaTableType.LoadingTips, new LoadingTipsLuaTable());
            mDataReader.Add(LuaTableType.Model, new ModelLuaTable());
            mDataReader.Add(LuaTableType.Music, new MusicLuaTable());
            mDataReader.Add(LuaTableType.Notice, new NoticeLuaTable());
            mDataReader.Add(LuaTableType.Npc, new NpcLuaTable());
            mDataReader.Add(LuaTableType.PlayerName, new PlayerNameLuaTable());
            mDataReader.Add(LuaTableType.Prefix, new PrefixLuaTable());
            mDataReader.Add(LuaTableType.Prop, new PropLuaTable());
            mDataReader.Add(LuaTableType.Role, new RoleLuaTable());
            mDataReader.Add(LuaTableType.Scene, new SceneLuaTable());
            mDataReader.Add(LuaTableType.Shop, new ShopLuaTable());
            mDataReader.Add(LuaTableType.Skill, new SkillLuaTable());
            mDataReader.Add(LuaTableType.SkillAdd, new SkillAddLuaTable());
            mDataReader.Add(LuaTableType.SkillDamage, new SkillDamageLuaTable());
            mDataReader.Add(LuaTableType.SkillShake, new SkillShakeLuaTable());
            mDataReader.Add(LuaTableType.Sound, new SoundLuaTable());
            mDataReader.Add(LuaTableType.SuitItem, new SuitItemLuaTable());
            mDataReader.Add(LuaTableType.Task, new TaskLuaTable());
            mDataReader.Add(LuaTableType.Title, new TitleLuaTable());
            mDataReader.Add(LuaTableType.VIP, new VIPLuaTable());
            mDataReader.Add(LuaTableType.Vitality, new VitalityLuaTable());
            mDataReader.Add(LuaTableType.VitalityGift, new VitalityGiftLuaTable());

            // 数据表的全局变量由数据表脚本入口(main.lua)定义
            LuaGameLogicMain.Begining();

            var go = new GameObject("LuaDataTableLoader");
            Object.DontDestroyOnLoad(go);
            Loader = go.AddComponent<LuaDataTableLoader>();
        }
    }
}
