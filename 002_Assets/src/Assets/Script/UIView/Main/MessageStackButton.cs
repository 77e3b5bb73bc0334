/*
 * Runs a button for a stack of pending messages of one type. OnUpdateInfo sets the label to the
 * type name and shows a count badge. OnTigger copies that type's entries from the shared message
 * store into three index-aligned lists of names, IDs and levels, and opens a player-list popup.
 * The popup's button handler comes from the main non-fight view when that view exists.
 */
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  public class MessageStackButton : MonoBehaviour {
    public UILabel 按钮;
    public UILabel 数量;
    public UISprite 背景;

    public 消息栈类型 类型 = 消息栈类型.max;

    public void OnUpdateInfo(消息栈类型 t, int count) {
      类型 = t;
      按钮.text = 类型.ToString();
      // The badge appears only for two or more messages and is capped; a count of 12 shows "9+".
      if (count > 1) {
        背景.gameObject.SetActive(true);
        if (count > 9) {
          数量.text = "9+";
        } else {
          数量.text = count.ToString();
        }
      } else {
        背景.gameObject.SetActive(false);
      }
    }

    void OnTigger() {
      PopupDialogView.ButtonEventHandler func = null;
      var nameList = new List<string>();
      var guidList = new List<string>();
      var lvList = new List<int>();
      Dictionary<string, TwoData<string, byte>> dt = null;

      switch (类型) {
        case 消息栈类型.房间:
          if (null != UISingleViewFadePanel<NoFightMainView>.Inst) {
            func = UISingleViewFadePanel<NoFightMainView>.Inst.OnPopupWithInviteToRoom;
          }
          dt = AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.房间];
          break;
        case 消息栈类型.挑战:
          if (null != UISingleViewFadePanel<NoFightMainView>.Inst) {
            func = UISingleViewFadePanel<NoFightMainView>.Inst.OnPopupWithInvitePVP;
          }
          dt = AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.挑战];
          break;
        case 消息栈类型.好友:
          if (null != UISingleViewFadePanel<NoFightMainView>.Inst) {
            func = UISingleViewFadePanel<NoFightMainView>.Inst.OnPopupWithInviteFriend;
          }
          dt = AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.好友];
          break;
        case 消息栈类型.邮件:
          if (null != UISingleViewFadePanel<NoFightMainView>.Inst) {
            func = UISingleViewFadePanel<NoFightMainView>.Inst.OnPopupWithRechargeMail;
          }
          dt = AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.邮件];
          break;
      }
      // Each key becomes a name, and its value's First and Second become the ID and level at the
      // same index.
      foreach (var id in dt.Keys) {
        var val = dt[id];
        nameList.Add(id);
        guidList.Add(val.First);
        lvList.Add(val.Second);
      }
      // func stays null when the main non-fight view is absent.
      PopupDialogView.Popup(弹框类型.更多玩家列表, func,
        类型, nameList, guidList, lvList);
    }
  }
}
