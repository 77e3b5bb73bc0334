/*
 * Runs the roll-for-loot panel in a copy scene. It builds one ItemAssigningCastItem row for each
 * entry in CastDictItems of SharedCopyScenesAssetsInfo, and updates those rows on each OnRefushUI.
 * Once every eligible player has rolled for an item, it writes a winner line to 分配结果. A countdown
 * coroutine shows the AsasignTimer and then chains to the KickoutTimer. A row's cast button sends
 * C2S_CastDiceAssigned, and closing goes through a confirmation popup before C2S_LeaveCopyScene is
 * sent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Scrolling;

namespace Assets.Script.UIView.CopyScene
{
    using Shared;
    using Objects.Characters;
    using Network.TcpIP;
    using Network.Messages;
    using Popup;
    using LuaSupport.LuaDataTable;
    using Text;
    using Tools;

    public class ItemAssigningCastDiceView : UISingleViewFadePanel<ItemAssigningCastDiceView>
    {
        public ScrollTableView 表格;

        public UIWidget 聊天面板;
        public UILabel 倒计时Title;
        public UILabel 倒计时;
        public Assets.Script.UIView.Control.SimpleRichText 分配结果;

        public UIAnchor 表情锚点;
        Template.ChatViewPanel mChatPanel;
        /// <summary>
        /// Rows keyed by ItemIndex, filled by OnItemOpt as the table creates them; while this is
        /// empty, a refresh rebuilds the whole table instead of updating rows.
        /// </summary>
        Dictionary<short, ItemAssigningCastItem> mItemList = new Dictionary<short, ItemAssigningCastItem>();

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            // Hooked before the first refresh so that rows created by AddItem reach OnItemOpt and
            // are registered in mItemList.
            表格.OnItemOpt += OnItemOpt;

            mChatPanel = Assets.Script.UIHlp.SharedUIViewData.AddChatPanel(聊天面板.gameObject);
            if (null != mChatPanel)
            {
                mChatPanel.transform.localPosition = Vector3.zero;
                mChatPanel.SetParams(
                   聊天频道.当前
                    , new Vector2(聊天面板.width, 聊天面板.height)
                    , new List<频道筛选> { 频道筛选.当前 }
                    , false
                    );

                EventDelegate.Add(mChatPanel.表情按钮.onChange, new EventDelegate(OnPopEmoticonDialog));

                // This subscription is removed only when the player confirms leaving in
                // OnLeaveCopyScene.
                AutoSingleT<SharedChatMessages>.Inst.OnChatOutput += mChatPanel.OnChatOutput;
            }

            OnRefushUI();

            return true;
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // Stopping all coroutines cancels a running DoTimer and any earlier refresh, so
            // repeated refreshes never leave two countdowns writing to 倒计时.
            StopAllCoroutines();
            StartCoroutine(DoWaitUpdateCastDice());

            return true;
        }

        IEnumerator DoWaitUpdateCastDice()
        {
            // Waits one frame at a time until mInited is true, so the table and labels exist
            // before they are filled.
            while (!mInited)
            {
                yield return 0;
            }

            // The assignment countdown takes priority when both timers are set. The leave
            // countdown starts here only when AsasignTimer is at or below 0.001. DoTimer chains to
            // the leave countdown on its own after the assignment countdown ends.
            if (AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.AsasignTimer > 0.001f)
            {
                StartCoroutine(DoTimer(SharedShowStrings.分配倒计时.ToString(), AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.AsasignTimer));
            }
            else if (AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer > 0.001f)
            {
                StartCoroutine(DoTimer(SharedShowStrings.离开倒计时.ToString(), AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer));
            }

            var items = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.Items;
            var ais = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.CastDictItems;
            if (null != ais
                && null != items)
            {
                // First pass builds every row; each AddItem call passes five values in the order
                // OnItemOpt unpacks them.
                if (mItemList.Count <= 0)
                {
                    表格.ClearItem();

                    for (int i = 0; i < ais.Length; i++)
                    {
                        表格.AddItem(
                            ais[i].ItemIndex      // Item Index
                            , items[ais[i].ItemIndex]    // Item Data
                            , ais[i].IsAssigned    // 是否已经分配
                            , ais[i].CanCastPlayerIDs   // 谁可以掷点
                            , ais[i].CastValues     // 已经掷点的
                            );
                    }
                }
                else
                {
                    // Later passes update existing rows in place; entries whose ItemIndex has no
                    // row are skipped.
                    for (int i = 0; i < ais.Length; i++)
                    {
                        if (mItemList.ContainsKey(ais[i].ItemIndex))
                        {
                            short itemIndex = ais[i].ItemIndex;
                            var v = mItemList[itemIndex];
                            var vals = ais[i].CastValues;

                            // Copied into a fresh list so a null CanCastPlayerIDs becomes empty,
                            // because SetData calls Contains on it.
                            List<string> canPs = new List<string>();
                            if (null != ais[i].CanCastPlayerIDs)
                            {
                                canPs.AddRange(ais[i].CanCastPlayerIDs);
                            }
                            // SetData returns true only when the row's display changed, so the
                            // result check runs after a change rather than on every refresh.
                            if (v.SetData(itemIndex, items[itemIndex], ais[i].IsAssigned, canPs, vals, i, 表格.滚动视图))
                            {
                                UpdateAssignedResult(canPs.ToArray(), items[itemIndex], vals);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a line only when no eligible player is still waiting to roll. Eligible IDs become
        /// names through PlayerManager, with the local player's own name as a fallback. IDs that
        /// resolve to neither are dropped, so they cannot hold the result back. Names found in vals
        /// are then crossed off, and any name left means a roll is pending.
        /// </summary>
        void UpdateAssignedResult(string[] canCastIDs, ItemBaseData item, CastDictAssignItem.CastValue[] vals)
        {
            var pm = AutoSingleT<PlayerManager>.Inst;
            List<string> canList = new List<string>();
            var locID = LocalPlayer.Inst.ActorID;
            var locName = LocalPlayer.Inst.ActorName;
            for (int i = 0; i < canCastIDs.Length; i++)
            {
                var pl = pm.FindPlayer(canCastIDs[i]);
                if (null != pl)
                {
                    canList.Add(pl.ActorName);
                }
                else
                {
                    if (locID == canCastIDs[i])
                    {
                        canList.Add(locName);
                    }
                }
            }

            for (int i = 0; i < vals.Length; i++)
            {
                if (canList.Contains(vals[i].Name))
                {
                    canList.Remove(vals[i].Name);
                }
            }

            if (canList.Count > 0)
            {
                return;
            }

            // Picks the highest point, and the strict comparison keeps the first roller on a tie.
            // Example: points 40, 75, 75 pick the second entry.
            int c = 0;
            string name = string.Empty;
            byte max = 0;
            for (int i = 0; i < vals.Length; i++)
            {
                if (max < vals[i].Point)
                {
                    max = vals[i].Point;
                    name = vals[i].Name;
                }
                ++c;
            }

            var vd = ItemLuaTable.Inst[item.id];

            // One rich-text line: the winner's name in a fixed colour, then the 获得了 string, then
            // the item name in its quality colour from ItemLuaTable.
            string strText = "<font color=\"00fbff\">" + name + "</font>";
            strText += SharedShowStrings.获得了.ToString();
            strText += "<font color=\"" + vd.QualityColorHTTPStr + "\">";
            strText += vd.Name + "</font><br>";
            分配结果.AddText(strText);
        }

        /// <summary>
        /// Table callback for each created row. ps must hold exactly five values in the order
        /// DoWaitUpdateCastDice passes them; otherwise the row is left unset and unregistered.
        /// </summary>
        void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (null == ps || ps.Length != 5)
                            break;

                        var v = item.GetComponent<ItemAssigningCastItem>();
                        if (null != v)
                        {
                            short itemIndex = (short)ps[0];
                            ItemBaseData item_ = ps[1] as ItemBaseData;
                            bool assigned = (bool)ps[2];

                            string[] canPs = ps[3] as string[];
                            CastDictAssignItem.CastValue[] vals = ps[4] as CastDictAssignItem.CastValue[];

                            List<string> canList = new List<string>();
                            if (null != canPs)
                            {
                                canList.AddRange(canPs);
                            }

                            v.SetData(itemIndex, item_, assigned, canList, vals, index, 表格.滚动视图);
                            // Routes this row's cast button to OnCastItem, which sends the request
                            // for the row's item index.
                            v.OnCast += OnCastItem;

                            // Dictionary.Add throws on a repeated key, so each ItemIndex may reach
                            // this point only once while mItemList holds it.
                            mItemList.Add(itemIndex, v);
                        }
                    }
                    break;
            }
        }

        void OnCastItem(int index)
        {
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                   C2S_Msg_NoLock<C2S_CastDiceAssigned>.Create(
                   (short)index
                   , 掷点选择模式.投掷
                   ));
        }

        /// <summary>
        /// Counts down in whole seconds, starting from the truncated value (125.7 shows 02:05) and
        /// dropping by one after about a second of Time.deltaTime. A fractional start ends below
        /// zero: 2.5 runs 2.5, 1.5, 0.5, -0.5.
        /// </summary>
        IEnumerator DoTimer(string title, float timer)
        {
            倒计时Title.text = title;

            int min = (int)timer / 60;
            int sec = (int)timer % 60;
            倒计时.text = string.Format("{0:D2}:{1:D2}", min, sec);

            float oneSec = 1f;
            while (timer > 0f)
            {
                yield return 0;

                // On the frame a second elapses no deltaTime is subtracted, so each tick lasts one
                // frame longer than a second.
                if (oneSec <= 0f)
                {
                    --timer;
                    min = (int)timer / 60;
                    sec = (int)timer % 60;
                    倒计时.text = string.Format("{0:D2}:{1:D2}", min, sec);
                    oneSec = 1f;
                }
                else
                {
                    oneSec -= Time.deltaTime;
                }
            }

            // The leave countdown uses the gap between the two timers as they stand now, so 90 and
            // 60 give 30. It is skipped when the gap is not above 0.001 or when the countdown that
            // just ended was already the leave countdown.
            float t = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer
                        - AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.AsasignTimer;
            if (t > 0.001f && title == SharedShowStrings.分配倒计时.ToString())
            {
                StartCoroutine(DoTimer(SharedShowStrings.离开倒计时.ToString(), t));
            }
        }

        public override void OnClose()
        {
            PopupDialogView.Popup(弹框类型.确认提示, OnLeaveCopyScene, SharedShowStrings.退出掷点.ToString(), SharedShowStrings.要放弃所有未掷点的物品离开吗.ToString());
        }

        private bool OnLeaveCopyScene(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                // Only the confirm button sends the leave request, unhooks chat output and closes
                // the panel; the handler returns true for any button.
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_LeaveCopyScene>.Create());

                if (null != mChatPanel)
                {
                    AutoSingleT<SharedChatMessages>.Inst.OnChatOutput -= mChatPanel.OnChatOutput;

                    mChatPanel.FadeOut();
                }

                base.OnClose();
            }
            return true;
        }

        public void OnPopEmoticonDialog()
        {
            // The toggle's value decides whether to open the emoticon picker at 表情锚点 or to close
            // one that is already open.
            if (mChatPanel.表情按钮.value)
            {
                PopupDialogView.Popup(弹框类型.聊天表情, 表情锚点);
            }
            else
            {
                if (null != ChatEmoticonDialog.Inst)
                {
                    ChatEmoticonDialog.Inst.OnClose();
                }
            }
        }

        public void AddEmoticon(string emot)
        {
            mChatPanel.AddEmoticon(emot);
        }

        public void OnEmoticonViewClose()
        {
            mChatPanel.OnEmoticonViewClose();
        }
    }
}
