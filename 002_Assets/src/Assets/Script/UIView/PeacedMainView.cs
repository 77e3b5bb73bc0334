/*
 * A MonoBehaviour with an empty Start and no other behavior.
 */
using UnityEngine;

namespace Assets.Script.UIView
{
    public class PeacedMainView : MonoBehaviour
    {
        void Start()
        {
        }
    }

}
