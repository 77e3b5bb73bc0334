// file:	Script\Common\Objects\Movables\IMovable.cs
// summary:	Declares the IMovable interface
using UnityEngine;

namespace Assets.Script.Objects.Movables {
    /// <summary>
    /// character is 0 and hideWeapon is 1, and there is no max member.
    /// </summary>
    public enum MovableType
    {
        character = 0,
        hideWeapon,
    }

/// <summary>
/// IActor extends this interface, and its only member reports which MovableType the object is.
/// </summary>
public interface IMovable
{
    MovableType MovbType
    {
        get;
    }

}
}
