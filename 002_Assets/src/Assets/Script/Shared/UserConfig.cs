/*
 * Keeps the local player's three on/off settings (medicines, music, sound) and saves them in
 * PlayerPrefs under a key built from the actor ID. The indexer reloads the stored values whenever
 * the current actor ID differs from the one last loaded, so each actor gets its own settings.
 * Setting a value updates the field and restarts the music through the login or scene model when
 * the music flag really changes. It then writes all three values back as one '#'-joined string.
 */
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Logic.Models;
using System.Collections;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    public partial class SharedUserConfig : AutoSingleT<SharedUserConfig>
    {
        /// <summary>
        /// Yields the settings in the same order that Write joins them and Read indexes them.
        /// </summary>
        private IEnumerator EnumValue()
        {
            yield return medicines;
            yield return music;
            yield return sound;
        }

        private bool medicines = false;
        private string userID = string.Empty;
        private bool music = true;
        private bool sound = true;
        /// <summary>
        /// Returns null for every key while no local player exists, and for any type outside the
        /// three handled ones.
        /// </summary>
        public object this[UserConfigType t]
        {
            get
            {
                LocalPlayer localPlayer = LocalPlayer.Inst;
                if (localPlayer == null)
                {
                    return null;
                }
                else
                {
                    // The stored entry is read only on the first access after the actor ID
                    // changes.
                    if (userID != localPlayer.ActorID)
                    {
                        userID = localPlayer.ActorID;
                        Read();
                    }
                }
                switch (t)
                {
                    case UserConfigType.medicines:
                        return medicines;
                    case UserConfigType.music:
                        return music;
                    case UserConfigType.sound:
                        return sound;
                    default:
                        return null;
                }
            }
            set
            {
                // Values are unboxed with a bool cast, so anything other than a boxed bool throws.
                if (LocalPlayer.Inst != null)
                {
                    if (userID != LocalPlayer.Inst.ActorID)
                    {
                        userID = LocalPlayer.Inst.ActorID;
                        Read();
                    }
                    switch (t)
                    {
                        case UserConfigType.medicines:
                            medicines = (bool)value;
                            break;
                        case UserConfigType.music:
                            // Only a real change calls PlayMusic, so setting the same value again
                            // does not restart the track.
                            if (music != (bool)value)
                            {
                                music = (bool)value;
                                if (LocalPlayer.Inst.InLoginState)
                                {
                                    LoginLogicModel.Inst.PlayMusic();
                                }
                                else
                                {
                                    InSceneLogicModel.Inst.PlayMusic();
                                }
                            }
                            break;
                        case UserConfigType.sound:
                            sound = (bool)value;
                            break;
                    }
                    // Runs for every key, including ones no case handled, so PlayerPrefs is
                    // rewritten on each set.
                    Write();
                }
            }
        }

        public void Read()
        {
            if (LocalPlayer.Inst != null)
            {
                string str = "user" + userID;
                if (!PlayerPrefs.HasKey(str))
                {
                    medicines = false;
                    music = true;
                    sound = true;
                    return;
                }
                string role = PlayerPrefs.GetString(str);
                // Position decides meaning: index i is cast to UserConfigType, so the enum order
                // must match the order Write emits, and entries past the known types match no
                // case. For example, "True#False#True" gives medicines on, music off and sound on.
                string[] arr = role.Split("#".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arr.Length; i++)
                {
                    UserConfigType cf = (UserConfigType)i;
                    switch (cf)
                    {
                        case UserConfigType.medicines:
                            // When TryParse cannot read the text, it sets the field to false.
                            bool.TryParse(arr[i], out medicines);
                            break;
                        case UserConfigType.music:
                            bool.TryParse(arr[i], out music);
                            break;
                        case UserConfigType.sound:
                            bool.TryParse(arr[i], out sound);
                            break;
                    }
                }
            }
        }

        public void Write()
        {
            LocalPlayer player = LocalPlayer.Inst;
            if (player != null)
            {
                if (userID != player.ActorID)
                {
                    userID = player.ActorID;
                    Read();
                }
                // bool.ToString gives "True" or "False", which bool.TryParse reads back; with the
                // default values this stores "False#True#True".
                string role = medicines.ToString() + "#" + music.ToString() + "#" + sound.ToString();
                PlayerPrefs.SetString("user" + userID, role);
                PlayerPrefs.Save();
            }
        }

    }
}
