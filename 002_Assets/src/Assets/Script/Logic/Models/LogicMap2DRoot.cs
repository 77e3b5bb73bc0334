/*
 * Has no members; it only tags the GameObject it is attached to.
 */
using UnityEngine;

namespace Assets.Script.Logic.Models
{
    public class LogicMap2DRoot : MonoBehaviour
    {
    }
}
