// file:	Script\Common\Objects\Characters\IMonster.cs
// summary:	Declares the IMonster interface
using UnityEngine;

namespace Assets.Script.Objects.Characters {
/// <summary>
/// Adds to IAttribute a read-only level and EnemyID, and HP is the only member here with a setter.
/// </summary>
public interface IMonster : IAttribute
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

    int EnemyID
    {
        get;
    }

}
}
