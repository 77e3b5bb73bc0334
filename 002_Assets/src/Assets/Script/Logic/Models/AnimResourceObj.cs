/*
 * Unity component that holds animation clips in a dictionary keyed by string.
 */
using UnityEngine;

namespace Assets.Script.Logic.Models;

public class AnimResourceObj : MonoBehaviour
{
    /// <summary>
    /// Unity does not serialize dictionaries, so each instance starts with this empty.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, AnimationClip> 动画片段 = new System.Collections.Generic.Dictionary<string, AnimationClip>();
}
