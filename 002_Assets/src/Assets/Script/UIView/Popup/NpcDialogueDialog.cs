/*
 * Shows a speech bubble above an NPC's head, which either shows one random line or steps through a
 * queue of lines. A private static dictionary keyed by NPC ID holds each NPC's live bubble. A new
 * bubble therefore replaces the same NPC's old one, and a 任务 bubble closes all others. While open,
 * the bubble keeps its NPC busy, and for 任务 and 桥段 it keeps the main guide hidden. DestroyImpl
 * releases the NPC and restores the guide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Template;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
// NPC头上的对话气泡框，会保持与NPC的相对位置
public class NpcDialogueDialog : CheckDistAndTouchDialog
{
    public GameObject 翻转面板; // 文字、背景
    public GameObject Arrow;
    public TweenPosition 动画;

    private Objects.Characters.Npc mNpcInst;
    /// <summary>
    /// Lines still to show. The head of the queue is the line on screen, so Count 1 means the last
    /// line is showing.
    /// </summary>
    private Queue<string> mDialogs = new Queue<string>();
    private NPC对话类型 mDialogType = NPC对话类型.max;
    /// <summary>
    /// Guards DoShowNext so overlapping requests wait instead of dequeuing twice.
    /// </summary>
    private bool mNextShowing;
    private int mNpcID = -1;

// public 函数 ——————————————————————————————————————————————————
    protected override void SetParam(params object[] ps)
    {
        StopAllCoroutines();
        内容.Clear();
        // Expects exactly the NPC, its string array of lines and an NPC对话类型. Any other count
        // leaves the bubble empty and unregistered.
        if (ps.Length != 3)
        {
            return;
        }
        mNpcInst = ps[0] as Objects.Characters.Npc;
        string[] dialogs = ps[1] as string[];
        mDialogType = (NPC对话类型)ps[2];
        if (mDialogType != NPC对话类型.NPC自动)
        {
            mNpcInst.IsBusy = true;
            // Runs OoHideMainGuide at once and then every second, but it only acts for 任务 and 桥段.
            InvokeRepeating("OoHideMainGuide", 0f, 1f);
        }
        mNpcID = mNpcInst.NpcID;
        Vector3 opos = mNpcInst.CtrlTrans.position; // 物体坐标
        opos.y += mNpcInst.HeadHeight;
        Vector3 npos = NGUIUtil.U3DWorldPos2NGUIWorldPos(opos); // NPC头上，NGUI固定公告坐标
        transform.position = npos;
        源对象 = LocalPlayer.Inst.Controller; // 踩上去消失
        目标对象 = mNpcInst.Controller;
        StartCoroutine(DoFollowPos(mNpcInst.Controller, mNpcInst.HeadHeight));
        Vector3 lscale = 内容.transform.parent.localScale; // 背景的放大
        // At or below NGUI x 0 the bubble slides from 150 to 110 with normal scale. Otherwise it
        // slides from 70 to 30 and is mirrored with x scale -1.
        if (npos.x <= 0)
        {
            动画.from = new Vector3(150f, 52f);
            动画.to = new Vector3(110f, 52f);
            lscale.x = 1;
        }
        else
        {
            动画.from = new Vector3(70f, 52f);
            动画.to = new Vector3(30f, 52f);
            lscale.x = -1;
        }
        翻转面板.transform.localScale = lscale;
        内容.transform.localScale = lscale;
        switch (mDialogType)
        {
            case NPC对话类型.NPC主动: // 从对话列表中随机挑选一个
            case NPC对话类型.NPC自动:
                // Random.Range with ints excludes the upper bound, so a 3-line array yields index
                // 0, 1 or 2. The array needs at least one entry.
                int dx = UnityEngine.Random.Range(0, dialogs.Length);
                mDialogs.Enqueue(dialogs[dx]);
                内容.SetText(dialogs[dx]);
                Arrow.SetActive(false);
                break;
            case NPC对话类型.任务:
            case NPC对话类型.桥段:
                for (int i = 0; i < dialogs.Length; ++i) // 显示全部，包括第0个在显示的情况，重新显示
                {
                    mDialogs.Enqueue(dialogs[i]);
                }
                内容.SetText(dialogs[0]);
                // The arrow shows only while the player is level 15 or lower.
                if (LocalPlayer.Inst.Lvl > 15)
                {
                    Arrow.SetActive(false);
                }
                else
                {
                    Arrow.SetActive(true);
                }
                break;
        }
        StartCoroutine(DoWaitDialog());
        if (mDialogType == NPC对话类型.任务) // 任务对话，所有的对话气泡全都关闭
        {
            // The bubbles are copied out and the dictionary cleared before closing. OnClose
            // removes from the same dictionary, so closing them during the foreach would change it
            // mid-enumeration.
            List<NpcDialogueDialog> dialogList = new List<NpcDialogueDialog>();
            foreach (int npcid in mNpcDialogList.Keys)
            {
                dialogList.Add(mNpcDialogList[npcid]);
            }
            mNpcDialogList.Clear();
            for (int i = 0; i < dialogList.Count; ++i)
            {
                if (null != dialogList[i])
                {
                    dialogList[i].OnClose();
                }
            }
        }
        else if (mNpcDialogList.ContainsKey(mNpcID)) // 非任务对话中，同一个NPC连续发了几个气泡的情况
        {
            // Removing before OnClose keeps the old bubble away from the entry. It also frees the
            // key, so the Add below does not throw on a duplicate.
            NpcDialogueDialog dialog = mNpcDialogList[mNpcID];
            mNpcDialogList.Remove(mNpcID);
            if (null != dialog)
            {
                dialog.OnClose();
            }
        }
        mNpcDialogList.Add(mNpcID, this);
        base.SetParam(ps);
        if (mDialogType == NPC对话类型.NPC自动)
        {
            淡入后锁定 = false;
        }
    }

    private void OoHideMainGuide()
    {
        if (mDialogType == NPC对话类型.任务 || mDialogType == NPC对话类型.桥段)
        {
            NoFightMainView view = NoFightMainView.Inst;
            if (null != view)
            {
                view.OnUpdateGuide(false, false);
            }
        }
    }

    // 显示下一句
    private void OnShowNext()
    {
        // With one line or fewer left, the last line is already showing, so the bubble closes. A
        // 任务 bubble first sends the 对话 task event for this NPC.
        if (mDialogs.Count <= 1)
        {
            if (mDialogType == NPC对话类型.任务)
            {
                // 请求任务状态为 done
                AutoSingleT<Network.TcpIP.TcpIPNetwork>.Inst.SendMessage(Network.Messages.C2S_Msg_NoLock<Network.Messages.C2S_TackEvent>.Create(Network.Messages.任务事件类型.对话, mNpcID));
            }
            OnClose();
        }
        else
        {
            StartCoroutine("DoShowNext");
        }
    }

    private IEnumerator DoShowNext()
    {
        if (mDialogType == NPC对话类型.NPC自动)
        {
            yield break;
        }
        while (mNextShowing)
        {
            yield return 0;
        }
        if (mDialogs.Count <= 1)
        {
            OnShowNext();
            yield break;
        }
        mNextShowing = true;
        // Example: lines a, b, c queue with a showing. Each advance dequeues the shown line and
        // peeks the next, so after two advances c shows, and the third closes the bubble.
        mDialogs.Dequeue();
        内容.SetText(mDialogs.Peek());
        mNextShowing = false;
    }

    private IEnumerator DoWaitDialog() // 自动对话随机停留几秒后关闭
    {
        if (mDialogType == NPC对话类型.NPC自动)
        {
            // The int overload excludes 5, so auto bubbles stay 3 or 4 seconds.
            float sec = UnityEngine.Random.Range(3, 5);
            yield return new WaitForSeconds(sec);
            OnClose();
        }
    }

    // 更新UI位置，因为我们不知道NGUI更新和U3D更新谁先谁后，而且我们一般需要根据物体A来设置物体B位置，
    // 所以这里我们用协程来做，确保每帧要物体A的更新比物体B的更新先进行。
    private IEnumerator DoFollowPos(GameObject npcObj, float height)
    {
        while (true)
        {
            // Repositions after each physics step. A destroyed NPC object only skips the update;
            // the loop keeps running.
            yield return new WaitForFixedUpdate();
            if (null != npcObj)
            {
                Vector3 wpos = npcObj.transform.position; // 获取NPC坐标
                wpos.y += height;
                Vector3 npos = NGUIUtil.U3DWorldPos2NGUIWorldPos(wpos);
                transform.position = npos; // 其NGUI物品坐标自动更新
            }
        }
    }
    
    protected override void UpdateBefore()
    {
        if (mNpcInst != null)
        {
            mNpcInst.IsBusy = true; // 保持忙碌
        }
        if (null != LockScreenCollider)
        {
            // The lock collider is off while any item grid panel is open.
            LockScreenCollider.enabled = ItemGridsViewPanel.InstCount <= 0; // 如果有物品网格界面则禁止点击
        }
    }

    public override void OnClose()
    {
        if (mNpcDialogList.ContainsKey(mNpcID))
        {
            mNpcDialogList.Remove(mNpcID);
        }
        base.OnClose();
    }

    protected override void DestroyImpl()
    {
        if (mNpcDialogList.ContainsKey(mNpcID))
        {
            mNpcDialogList.Remove(mNpcID);
        }
        // Tells the NPC this bubble is gone before letting it move again.
        if (mNpcInst != null)
        {
            mNpcInst.OnDialogueDestroyed(this);
            mNpcInst.IsBusy = false; // 恢复移动
        }
        if (mDialogType == NPC对话类型.任务 || mDialogType == NPC对话类型.桥段)
        {
            NoFightMainView view = NoFightMainView.Inst;
            if (null != view)
            {
                view.OnUpdateGuide(true, false);
            }
        }
        base.DestroyImpl();
    }

    // 静态变量 ——————————————————————————————————————————————————
    private static Dictionary<int, NpcDialogueDialog> mNpcDialogList = new Dictionary<int, NpcDialogueDialog>();
}
} // end of namespace Assets.Script.UIView.Popup
