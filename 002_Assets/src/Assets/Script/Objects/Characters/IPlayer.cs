// file:	Script\Common\Objects\Characters\IPlayer.cs
// summary:	Declares the IPlayer interface
using Assets.Script.Network.Messages;
using UnityEngine;

namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// Lvl is read-only, while HP, ConsumeInfo and CombatInfo all have setters, so an implementer
    /// may have the two info objects replaced whole rather than edited.
    /// </summary>
    public interface IPlayer : IAttribute
    {
        int Lvl
        {
            get;
        }


        int HP
        {
            get;
            set;
        }

        PlayerConsumeInfo ConsumeInfo
        {
            get;
            set;
        }

        PlayerCombatInfo CombatInfo
        {
            get;
            set;
        }
    }
}
