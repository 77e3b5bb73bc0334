/*
 * User settings are stored in PlayerPrefs as strings keyed by name, and the local player's own
 * settings are loaded by its actor ID.
 */
using UnityEngine;
using Assets.Script.Objects.Characters;

namespace Assets.Script.Shared
{
    /// <summary>
    /// 用户配置：按名字保存的账号、服务器等记录，以及当前角色的开关设置
    /// </summary>
    public partial class SharedUserConfig
    {
        /// <summary>
        /// 按名字存取的配置，保存在PlayerPrefs中，没有记录时为null
        /// </summary>
        public object this[string key]
        {
            get
            {
                if (!PlayerPrefs.HasKey(key))
                    return null;
                return PlayerPrefs.GetString(key);
            }
            set
            {
                // A null value is saved as string.Empty, so the key then exists and the getter no
                // longer returns null for it.
                PlayerPrefs.SetString(key, null == value ? string.Empty : value.ToString());
                // Save writes the change to disk at once instead of leaving it until the
                // application quits.
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 本地玩家进入游戏时读入该角色的设置
        /// </summary>
        public void InitSoundConfig()
        {
            userID = LocalPlayer.Inst.ActorID;
            Read();
        }

        public bool SoundON
        {
            get { return (bool)this[UserConfigType.sound]; }
        }
    }
}
