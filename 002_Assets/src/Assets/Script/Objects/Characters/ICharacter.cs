/*
 * Declares how a character reports its kind: a CharaType plus four read-only flags, and nothing
 * here ties the flags to CharaType.
 */
using Assets.Script.Shared;

namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// Values start at 1, so a default 0 matches no member. LcoalPlayer is spelled as declared.
    /// </summary>
    public enum CharacterType
    {
        LcoalPlayer = 1,
        OtherPlayer = 2,
        Monster = 3,
        NPC = 4,
    }

    public interface ICharacter
    {
        CharacterType CharaType
        {
            get;
        }

        bool IsLocalPlayer
        {
            get;
        }

        bool IsPlayer
        {
            get;
        }

        bool IsMonster
        {
            get;
        }

        bool IsNpc
        {
            get;
        }
    }
}
