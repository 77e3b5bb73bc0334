/*
 * Plays the intro banner for a scene. The title and condition text fly in from the right, hold for
 * 停留时间 seconds, then fade out while drifting apart vertically, and the panel closes.
 * OnReadyShowing picks the text by scene type, hides both labels and hands over to the base fade
 * panel. CheckCanFadeIn holds the fade-in while a loading view exists. When the fade-in ends,
 * OnFadeOvered starts DoRunAnim, which runs the two fade coroutines side by side and waits for
 * both tweens to stop before calling OnClose.
 */
using System.Collections;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.UIView.Login;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  /// <summary>
  /// 战斗副本预告面板
  /// </summary>
  public class FightingPreviewView : UISingleViewFadePanel<FightingPreviewView> {
    // 副本名
    public UILabel 副本名;
    // 副本条件
    public UILabel 副本条件;
    // 飞入效果
    public TweenPosition 副本名飞入;
    public TweenPosition 条件飞入;
    // 淡出效果
    public TweenAlpha 副本名淡出;
    public TweenAlpha 条件淡出;
    // 停顿时间
    public float 停留时间 =1;

    protected override bool InitView() {
      if (!base.InitView()) {
        return false;
      }

      // The labels are moved every frame by the coroutines below, so the panel must not treat its
      // widgets as static.
      RootPanel.widgetsAreStatic = false;

      return true;
    }

    protected override void OnReadyShowing() {
      // Without the in-scene model there is no scene type to show, so the view destroys itself and
      // skips the base showing step.
      if (null == InSceneLogicModel.Inst) {
        Destroy(gameObject);
        return;
      }

      switch(InSceneLogicModel.Inst.SceneType) {
        // The arena case leaves whatever text the labels already hold.
        case 场景类型.竞技场:
          break;
        case 场景类型.切磋:
          副本名.text = SharedShowStrings.为荣誉而战 + "！";
          副本条件.text = SharedShowStrings.击败对手 + "，" + SharedShowStrings.赢得胜利 + "。";
          break;
        case 场景类型.擂台:
          副本名.text = SharedShowStrings.为荣誉而战 + "！";
          副本条件.text = SharedShowStrings.击败对手 + "，" + SharedShowStrings.赢得胜利 + "。";
          break;
        default:
          // Other scene types read the instance table by the current copy scene ID; on a missing
          // entry the labels keep their previous text.
          var i = InstanceLuaTable.Inst[LocalPlayer.Inst.InCopySceneID];
          if (null != i) {
            副本名.text = i.HorName;
            副本名.color = InstanceLuaTable.InstTypeColor(i.InsType);
            副本条件.text = i.Rreview;
          }
          break;
      }


      // The text stays invisible until DoRunAnim has moved it off to the right.
      副本名.alpha = 0;
      副本条件.alpha = 0;

      base.OnReadyShowing();
    }

    protected override bool CheckCanFadeIn() {
      if (null != LoadingSceneUIView.Inst) {
        return false;
      }

      return base.CheckCanFadeIn();
    }

    protected override void OnFadeOvered(bool fadeIn) {
      base.OnFadeOvered(fadeIn);
      if (fadeIn) {
        StartCoroutine(DoRunAnim());
      }
    }

    IEnumerator DoRunAnim() {
      var size = NGUI2DRootPanel.UIViewPortSize;

      var pos = 副本名飞入.from;
      // The start x lies past the right side of the viewport; for example, a viewport 1280 wide
      // and a label 300 wide give (1280 + 300) * 0.5 + 10 = 800.
      pos.x = (size.x + 副本名.width) * 0.5f + 10;
      副本名飞入.from = pos;
      // The label is placed at the start point at once, so it never shows for a frame at its old
      // spot.
      副本名.transform.localPosition = pos;

      pos = 条件飞入.from;
      pos.x = (size.x + 副本条件.width) * 0.5f + 10;
      条件飞入.from = pos;
      副本条件.transform.localPosition = pos;

      // 飞入效果
      副本名飞入.PlayForward();
      副本名.alpha = 1;
      副本条件.alpha = 1;

      // NGUI tweens disable themselves when they finish, so polling enabled each frame waits for
      // both fly-ins.
      while (副本名飞入.enabled || 条件飞入.enabled) {
        yield return 0;
      }

      // 停留一会
      yield return new WaitForSeconds(停留时间);

      // Both fades run in parallel; this coroutine keeps polling the tweens' enabled flags and
      // closes only after both have stopped.
      StartCoroutine(DoName1FadeOut(size));
      StartCoroutine(DoName2FadeOut(size));

      while (副本名淡出.enabled || 条件淡出.enabled) {
        yield return 0;
      }

      OnClose();
    }

    IEnumerator DoName1FadeOut(Vector2 size) {
      var pos = 副本名.transform.localPosition;
      var startY = pos.y;
      // The title rises by this distance as it fades; for example, a viewport 720 high and a label
      // at y 50 give 360 - 50 - 100 = 210.
      var dist = size.y * 0.5f - pos.y - 100.0f;

      副本名淡出.PlayForward();

      while (副本名淡出.enabled && 副本名淡出.value > 0) {
        yield return 0;

        副本名.alpha = 副本名淡出.value;

        // As alpha falls from 1 to 0, y moves from startY up to startY + dist.
        pos.y = startY + (1.0f - 副本名.alpha) * dist;
        副本名.transform.localPosition = pos;
      }

      // The tween is disabled explicitly because the loop may end on value reaching 0 while the
      // tween is still enabled, and DoRunAnim waits on enabled.
      副本名淡出.enabled = false;
      副本名.alpha = 0;
    }

    IEnumerator DoName2FadeOut(Vector2 size) {
      var pos = 副本条件.transform.localPosition;
      var startY = pos.y;
      // The condition text moves downward by this distance; for example, a height of 720 and y -50
      // give 360 + 50 - 50 = 360.
      var dist = size.y * 0.5f - pos.y - 50.0f;

      条件淡出.PlayForward();

      while (条件淡出.enabled && 条件淡出.value > 0) {
        yield return 0;

        副本条件.alpha = 条件淡出.value;

        pos.y = startY - (1.0f - 副本条件.alpha) * dist;
        副本条件.transform.localPosition = pos;
      }

      条件淡出.enabled = false;
      副本条件.alpha = 0;
    }
  }
}
