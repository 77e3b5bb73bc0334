/*
 * Shows one guide entry and, when the player follows it, carries the guide out. OnGoToGuide first
 * has the shared guide list process the stored type. Depending on that type it then opens a
 * screen, sends the local player walking to an NPC with a matching function, or masks the main
 * view. SetData must run first: mGuideType starts at GuideType.max, which no case handles. After
 * acting, the entry is removed from the shared list, an opened view's destruction is hooked to the
 * list, OnToGuide listeners are notified and the server is told the guide is over.
 */
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using static Assets.Script.Controllers.H2DLocalPlayerController;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Task;


namespace Assets.Script.UIView
{
    public class GuideItemView : MonoBehaviour
    {
        public delegate void EventHandle();
        /// <summary>
        /// Raised near the end of OnGoToGuide, after the guide is removed from the shared list and
        /// before the completion message is sent.
        /// </summary>
        public event EventHandle OnToGuide;

        public UILabel 内容;

        /// <summary>
        /// Stays GuideType.max until SetData stores a real type.
        /// </summary>
        private GuideType mGuideType = GuideType.max;

        /// <summary>
        /// Stores the type that OnGoToGuide later switches on and shows the entry's description
        /// text.
        /// </summary>
        public void SetData(GuideType t, GuideLuaTable.ValDesc data)
        {
            mGuideType = t;
            内容.text = data.Desc;
        }
        
        /// <summary>
        /// Linear scan over every NPC the NpcManager holds, returning the first whose table entry
        /// lists function ft. NPCs with no table entry or no function list are skipped. Returns
        /// null when none match, so callers must check.
        /// </summary>
        private Npc FindFuncNpc(Npc功能类型 ft)
        {
            Npc[] npcs = AutoSingleT<NpcManager>.Inst.AllObjs;
            for (int i = 0; i < npcs.Length; ++i)
            {
                NpcLuaTable.ValDesc npcData = NpcLuaTable.Inst[npcs[i].NpcID];
                if (null == npcData)
                {
                    continue;
                }
                if (null == npcData.Functions)
                {
                    continue;
                }
                for (int j = 0; j < npcData.Functions.Length; ++j)
                {
                    // Functions holds raw values, which are cast to the enum before comparing.
                    Npc功能类型 tmpType = (Npc功能类型)npcData.Functions[j];
                    if (tmpType == ft)
                    {
                        return npcs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Order matters: ProcessGuide runs before any view is opened and RemoveGuide after. The
        /// destroy hook is attached only when a view was loaded; theView stays null for the NPC,
        /// mask and 首次切磋 cases.
        /// </summary>
        private void OnGoToGuide()
        {
            SharedGuideList sgl = AutoSingleT<SharedGuideList>.Inst;
            UIBaseView theView = null;
            sgl.ProcessGuide(mGuideType);
            switch (mGuideType)
            {
                case GuideType.首次穿戴紫装:
                    // The view is loaded and then sent to its equipment tab, and is kept so its
                    // destruction can be tracked.
                    CharacterAttributeView cav = SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面);
                    cav.OnGuideToEquipTab();
                    theView = cav;
                    break;
                case GuideType.首次获得经验类消耗品:
                    CharacterBagView cbgv = SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                    // StartPage is set right after loading, so the bag opens on the 消耗品 filter.
                    cbgv.StartPage = 背包筛选类型.消耗品;
                    theView = cbgv;
                    break;
                case GuideType.新获得挑战任务:
                case GuideType.日常任务开启:
                case GuideType.周常任务开启:
                    TaskMainUIView tmuiv = SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                    theView = tmuiv;
                    break;
                case GuideType.宝石合成:
                case GuideType.强化指引:
                case GuideType.天命商店开启:
                    {
                        // Starts at max and is narrowed by the guide type; the three case labels
                        // above ensure one branch below matches.
                        Npc功能类型 nft = Npc功能类型.max;
                        if (mGuideType == GuideType.宝石合成)
                        {
                            nft = Npc功能类型.镶嵌工匠;
                        }
                        else if (mGuideType == GuideType.强化指引)
                        {
                            nft = Npc功能类型.装备加工;
                        }
                        else if (mGuideType == GuideType.天命商店开启)
                        {
                            nft = Npc功能类型.天命商店;
                        }
                        Npc theNpc = FindFuncNpc(nft);
                        // If no NPC offers the function, nothing happens and no view is tracked
                        // for this case.
                        if (theNpc != null)
                        {
                            // The NPC's local position is the pathfinding target; the NPC ID and
                            // function type go along with it.
                            Vector3 npcPos = theNpc.CtrlTrans.localPosition;
                            LocalPlayerController.OnFindWay(npcPos, theNpc.NpcID, nft, 0);
                        }
                    }
                    break;
                // Takes no action here, but the type is still processed, removed and reported.
                case GuideType.首次切磋:
                    break;
                case GuideType.镶嵌指引:
                    CharacterBagView cbgv2 = SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                    theView = cbgv2;
                    break;
                case GuideType.主动技能升级:
                case GuideType.被动技能解锁:
                case GuideType.累计登录领取:
                case GuideType.活跃度完成:
                case GuideType.技能进阶:
                case GuideType.无尽挑战开启:
                case GuideType.天降财神开启:
                case GuideType.竞技场开启:
                case GuideType.可完成的精英副本:
                case GuideType.可完成的试练副本:
                case GuideType.限时活动:
                case GuideType.自动修炼:
                    // These types open no view here; the main non-fight view masks the screen for
                    // the given type instead.
                    NoFightMainView.Inst.OnMaskScreen(mGuideType);
                    break;
            }
            sgl.RemoveGuide(mGuideType);
            if (null != theView)
            {
                // Lets the shared guide list react when the opened view is destroyed.
                theView.OnDestroyed += sgl.DestroyEventHandler;
            }

            if (OnToGuide != null)
            {
                OnToGuide();
            }

            // Reports the finished guide to the server as its integer value, whichever case ran.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                C2S_Msg_NoLock<C2S_SendGuideOvered>.Create((int)mGuideType));
        }
    }
}
