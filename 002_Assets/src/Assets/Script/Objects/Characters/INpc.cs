// file:	Script\Common\Objects\Characters\INpc.cs
// summary:	Declares the INpc interface
using UnityEngine;

namespace Assets.Script.Objects.Characters {
/// <summary>
/// Adds to IAttribute a read-only NpcID and IsBusy flag, and nothing here can set either one.
/// </summary>
public interface INpc : IAttribute
{
    int NpcID
    {
        get;
    }

    bool IsBusy
    {
        get;
    }

}
}
