/*
 * Enumerates 3D text categories, me, player and npc, with max last.
 */
using UnityEngine;
using Assets.Script.Tools;
namespace Assets.Script.U3DGUI
{
    public enum Text3DOrder
    {
        me,
        player,
        npc,
        max
    }
}
