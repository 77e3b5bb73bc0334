/*
 * Shows one player's row in the fight list: name, level, an HP bar, and damage as either a raw
 * number or a percentage. SetParams fills the whole row and stores the damage and ratio, so Switch
 * can later flip the damage text without new data. UpdateHP only records the values and raises a
 * flag. Update then writes the HP fraction to the slider on the next frame, so several HP updates
 * in one frame cost a single slider write.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  /// <summary>
  /// 玩家战斗列表项
  /// </summary>
  public class FightingPlayerInfoItem : MonoBehaviour{
    // 底板
    public UISprite 底板;
    // 等级
    public UILabel 等级;
    // 玩家名
    public UILabel 玩家名;
    // 血条
    public UISlider 血条;
    // 输出伤害
    public UILabel 输出伤害;
    // 语音按钮
    public UIToggle 语音按钮;

    public string PlayerID { 
      get { return mPlayerID; } 
    }

    private long mLastDamage;
    private byte mLastDamageRatio;
    private int mLastHP;
    private int mLastMaxHP;

    private bool mNeedUpdateValue;
    private string mPlayerID = string.Empty;
    private string mPlayerName = string.Empty;

    public int LastDamageRatio {
      get { return mLastDamageRatio; }
    }

    public void SetParams(bool showRatio, string plrID, string plrName, int lv, int hp, int maxHP, 
      long damage, int rt) {
      mPlayerID = plrID;
      mPlayerName = plrName;

      玩家名.text = mPlayerName;
      UpdateLv(lv);
      UpdateHP(hp, maxHP);
      mLastDamage = damage;
      // The ratio is narrowed to a byte, so only 0 to 255 survive unchanged; 300 would be stored
      // as 44.
      mLastDamageRatio = (byte)rt;
      语音按钮.gameObject.SetActive(false);

      底板.width = 216;
      if (!showRatio) {
        输出伤害.text = damage.ToString();
      } else {
        输出伤害.text = rt + "%";
      }
    }

    public void Switch(bool showRatio) {
      if (!showRatio) {
        输出伤害.text = mLastDamage.ToString();
      } else {
        输出伤害.text = mLastDamageRatio + "%";
      }
    }

    public void UpdateHP(int hp, int maxHP) {
      mLastHP = hp;
      mLastMaxHP = maxHP;
      mNeedUpdateValue = true;
    }

    public void UpdateLv(int lv) {
      等级.text = lv.ToString();
    }

    public void OnTigger() { 
    }

    private void Update() {
      if (mNeedUpdateValue) {
        // The float cast avoids integer division; for example, hp 30 and maxHP 120 give 0.25
        // instead of 0.
        血条.value = (float)mLastHP / mLastMaxHP;
        mNeedUpdateValue = false;
      }
    }
  }
}
