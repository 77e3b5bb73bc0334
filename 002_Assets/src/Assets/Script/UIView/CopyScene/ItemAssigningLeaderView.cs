/*
 * Runs the leader-assigned loot panel in a copy scene. It builds one ItemAssigningLeaderItem row
 * for each entry in LeaderItems and updates the rows on each OnRefushUI. When a refreshed row
 * reports a change and its item is assigned, it writes an ownership line to 分配结果. It runs the
 * assignment countdown and then the leave countdown, and it hosts a chat panel hooked to
 * SharedChatMessages output. Closing asks for confirmation before C2S_LeaveCopyScene is sent.
 */
using System.Collections;

using UnityEngine;

using Scrolling;

namespace Assets.Script.UIView.CopyScene
{
    using Shared;
    using Network.TcpIP;
    using Objects.Characters;
    using LuaSupport.LuaDataTable;
    using Popup;
    using Tools;

    using Text;
    using Network.Messages;

    public class ItemAssigningLeaderView : UISingleViewFadePanel<ItemAssigningLeaderView>
    {
        public ScrollTableView 列表;

        public UIWidget 聊天面板;
        public UILabel 倒计时Title;
        public UILabel 倒计时;
        public Assets.Script.UIView.Control.SimpleRichText 分配结果;

        public UIAnchor 表情锚点;
        Template.ChatViewPanel mChatPanel;
        /// <summary>
        /// Rows keyed by ItemIndex, filled by OnItemOpt; while this is empty, a refresh rebuilds
        /// the whole table.
        /// </summary>
        System.Collections.Generic.Dictionary<short, ItemAssigningLeaderItem> mItemList = new System.Collections.Generic.Dictionary<short, ItemAssigningLeaderItem>();

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            列表.OnItemOpt += OnItemOpt;

            mChatPanel = Assets.Script.UIHlp.SharedUIViewData.AddChatPanel(聊天面板.gameObject);
            if (null != mChatPanel)
            {
                mChatPanel.transform.localPosition = Vector3.zero;
                mChatPanel.SetParams(
                   聊天频道.当前
                    , new Vector2(聊天面板.width, 聊天面板.height)
                    , new System.Collections.Generic.List<频道筛选> { 频道筛选.当前 }
                    , false
                    );

                EventDelegate.Add(mChatPanel.表情按钮.onChange, new EventDelegate(OnPopEmoticonDialog));

                // Removed only when leaving is confirmed in OnLeaveCopyScene.
                AutoSingleT<SharedChatMessages>.Inst.OnChatOutput += mChatPanel.OnChatOutput;
            }

            OnRefushUI();

            return true;
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // Stopping all coroutines cancels a running DoTimer, so only one countdown writes to
            // 倒计时 after each refresh.
            StopAllCoroutines();
            StartCoroutine(DoWaitUpdateAssigned());

            return true;
        }

        IEnumerator DoWaitUpdateAssigned()
        {
            // Waits one frame at a time until mInited is true before touching the list and labels.
            while (!mInited)
            {
                yield return 0;
            }

            // Starts whatever AsasignTimer holds, with no threshold check; with nothing left, the
            // loop is skipped and DoTimer goes straight to the leave countdown.
            StartCoroutine(DoTimer(
                SharedShowStrings.分配倒计时.ToString()
                , AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.AsasignTimer
                ));

            var items = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.Items;
            AssignPlayer[] pls = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.Players;

            var ais = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.LeaderItems;
            // First pass builds every row. Each AddItem call passes five values in the order
            // OnItemOpt unpacks them, and the same players array goes to every row.
            if (mItemList.Count <= 0)
            {
                列表.ClearItem();

                for (int i = 0; i < ais.Length; i++)
                {
                    列表.AddItem(
                        ais[i].ItemIndex     // Item Index
                        , items[ais[i].ItemIndex]   // Item Data
                        , ais[i].IsAssigned    // 是否分配
                        , ais[i].OwnerName     // 物品谁分配
                        , pls   // 玩家列表
                        );
                }
            }
            else
            {
                // Later passes update rows in place by ItemIndex; entries without a row are
                // skipped.
                for (int i = 0; i < ais.Length; i++)
                {
                    if (mItemList.ContainsKey(ais[i].ItemIndex))
                    {
                        short itemIndex = ais[i].ItemIndex;

                        var v = mItemList[itemIndex];
                        // A line is added only when SetData reports a change and the item is
                        // assigned.
                        if (v.SetData(itemIndex, items[itemIndex], ais[i].IsAssigned, ais[i].OwnerName, pls, i, 列表.滚动视图))
                        {
                            UpdateAssignedResult(ais[i].IsAssigned, items[itemIndex], ais[i].OwnerName);
                        }
                    }
                }
            }
        }

        void UpdateAssignedResult(bool isAssigned, ItemBaseData item, string plrName)
        {
            if (isAssigned)
            {
                var vd = ItemLuaTable.Inst[item.id];

                string strText = "<font color=\"00fbff\">" + plrName + "</font>";
                strText += SharedShowStrings.获得了.ToString();
                strText += "<font color=\"" + vd.QualityColorHTTPStr + "\">";
                strText += vd.Name + "</font><br>";
                分配结果.AddText(strText);
            }
        }

        /// <summary>
        /// Table callback for each created row. ps must hold exactly five values: index, item,
        /// assigned flag, owner name and players. No event is hooked here because the row's own
        /// button opens the popup.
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

                        var v = item.GetComponent<ItemAssigningLeaderItem>();
                        if (null != v)
                        {
                            short itemIndex = (short)ps[0];
                            ItemBaseData item_ = ps[1] as ItemBaseData;

                            bool isAssigned = (bool)ps[2];
                            string plrName = ps[3] as string;

                            AssignPlayer[] pls = ps[4] as AssignPlayer[];

                            v.SetData(itemIndex, item_, isAssigned, plrName, pls, index, 列表.滚动视图);

                            // Dictionary.Add throws on a repeated key, so each ItemIndex may be
                            // added only once while mItemList holds it.
                            mItemList.Add(itemIndex, v);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Whole-second countdown: 125.7 starts as 02:05 and drops by one after about a second of
        /// Time.deltaTime, plus the frame on which the tick happens.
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

            // After the assignment countdown, the leave countdown runs for KickoutTimer minus
            // AsasignTimer as read now, so 90 and 60 give 30.
            if (title == SharedShowStrings.分配倒计时.ToString())
                StartCoroutine(DoTimer(SharedShowStrings.离开倒计时.ToString(), AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer - AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.AsasignTimer));
        }

        public override void OnClose()
        {
            // Closing is deferred to the popup; the panel stays open unless OnLeaveCopyScene sees
            // the confirm button.
            PopupDialogView.Popup(弹框类型.确认提示, OnLeaveCopyScene, SharedShowStrings.退出掷点.ToString(), SharedShowStrings.要放弃所有未分配的物品离开吗.ToString());
        }

        private bool OnLeaveCopyScene(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                // Only confirm sends the leave request, unhooks chat output and closes the panel;
                // the handler returns true for any button.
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
