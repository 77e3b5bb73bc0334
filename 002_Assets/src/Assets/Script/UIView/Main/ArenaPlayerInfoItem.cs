/*
 * Shows one arena participant's name, level and health bar, and greys the entry out once that
 * player dies. Health is buffered: UpdateHP only stores values and sets a flag, and Update applies
 * them to the slider while the player lives. While no player is assigned, Update asks
 * FightingMainView each frame to refresh the arena players.
 */
using Assets.Script.Objects.Characters;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class ArenaPlayerInfoItem : MonoBehaviour
    {
        public UISprite 底板;
        public UILabel 等级;
        public UILabel 玩家名;
        public UISlider 血条;
        public GameObject 死亡;

        private Player mPlayer;
        private int mLastHP;
        private int mLastMaxHP;
        private bool mNeedUpdateValue;

        public string PlayerID
        {
            get
            {
                if (mPlayer == null)
                {
                    return string.Empty;
                }
                return mPlayer.ActorID;
            }
        }

        /// <summary>
        /// Needs a non-null player. The bar starts full through UpdateHP(1, 1).
        /// </summary>
        public void SetParams(Player plr)
        {
            mPlayer = plr;

            玩家名.text = mPlayer.ActorName;
            UpdateLv(mPlayer.Lvl);
            UpdateHP(1, 1);
        }

        public void UpdateHP(int hp, int maxHP)
        {
            mLastHP = hp;
            mLastMaxHP = maxHP;
            mNeedUpdateValue = true;
        }

        public void UpdateLv(int lv)
        {
            等级.text = "Lv" + lv;
        }

        public void OnTigger()
        {
        }

        void Update()
        {
            if (mPlayer == null)
            {
                if (null != FightingMainView.Inst)
                {
                    FightingMainView.Inst.OnUpdateArenaPlayer();
                }
                return;
            }

            // The dead look is applied once, guarded by the bar still being active. Later frames
            // skip this block after the bar is hidden.
            if (!mPlayer.Alive)
            {
                if (血条.gameObject.activeSelf)
                {
                    等级.color = Color.gray;
                    玩家名.color = Color.gray;
                    血条.gameObject.SetActive(false);

                    底板.width = 210;
                    死亡.SetActive(true);
                }
            }
            else if (    mNeedUpdateValue)
            {
                // Fraction of health left; for example, 300 of 1200 gives 0.25.
                血条.value = (float)mLastHP / mLastMaxHP;
                mNeedUpdateValue = false;
            }
        }
    }
}
