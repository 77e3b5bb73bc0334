/*
 * Shows a job-specific guide image after the first fight. InitView picks the texture name by the
 * local player's job index and loads it asynchronously. CheckCanFadeIn waits until the load
 * callback has enabled the image and the fight preview view is gone. The first confirm reveals a
 * continue label that fades in; a later confirm closes only once that fade is complete.
 * DestroyImpl releases the loaded texture.
 */
using System.Collections.Generic;
using System.Collections;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  /// <summary>
  /// 新手进入战我第一关后的通关界面
  /// </summary>
  public class FirstFightGuideView : UISingleViewFadePanel<FirstFightGuideView> {
    /// <summary>
    /// 图片
    /// </summary>
    public List<string> 分职业图片;
    /// <summary>
    /// 指导图片
    /// </summary>
    public UITexture 指导图片;
    /// <summary>
    /// 继续按钮
    /// </summary>
    public UILabel 继续按钮;
    /// <summary>
    /// 继续按钮淡入过渡事件
    /// </summary>
    public float 继续淡入时间 = 1;

    private string mUsingTexName = string.Empty;

    protected override bool InitView() {
      if(!base.InitView()) {
        return false;
      }
      继续按钮.gameObject.SetActive(false);
      继续按钮.alpha = 0;

      int job = LocalPlayer.Inst.Job;
      // A job outside the list makes InitView fail; with three entries, only jobs 0 to 2 are
      // accepted.
      if (job < 0 || job >= 分职业图片.Count) {
        return false;
      }

      mUsingTexName = 分职业图片[job];
      UIResourceManager.LoadTexture(mUsingTexName, OnImageLoaded);

      return true;
    }

    private bool OnImageLoaded(Texture tex) {
      if (null == 指导图片) {
        return false;
      }

      指导图片.mainTexture = tex;
      指导图片.alpha = 1;
      指导图片.enabled = true;

      return true;
    }

    protected override bool CheckCanFadeIn() {
      if (!指导图片.enabled || null != FightingPreviewView.Inst) {
        return false;
      }

      return base.CheckCanFadeIn();
    }

    private void OnConfirm() {
      // While the label is still fading in, further confirms do nothing.
      if (!继续按钮.gameObject.activeSelf) {
        继续按钮.alpha = 0;
        继续按钮.gameObject.SetActive(true);
        StartCoroutine(DoFadeInContinue());
      } else {
        if (继续按钮.alpha >= 1) {
          OnClose();
        }
      }
    }

    IEnumerator DoFadeInContinue() {
      while (继续按钮.alpha < 1) {
        yield return 0;

        // With 继续淡入时间 at 1 and 60 frames per second, alpha gains about 1/60 per frame, which takes
        // about one second.
        继续按钮.alpha += Time.deltaTime / 继续淡入时间;
      }

      继续按钮.alpha = 1;
    }

    protected override void DestroyImpl() {
      if (null != SingletonMBT<UIResourceManager>.Inst) {
        SingletonMBT<UIResourceManager>.Inst.RemoveTexture(mUsingTexName);
      }
    }
  }
}
