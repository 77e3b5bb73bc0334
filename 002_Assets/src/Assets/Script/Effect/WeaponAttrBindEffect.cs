/*
 * Marks an effect object with its weapon attribute, defaulting to max until set.
 */
using UnityEngine;
using Assets.Script.Controllers;

namespace Assets.Script.Effect
{
    /// <summary>
    /// 武器属性特效：挂在武器特效绑点下的特效对象上，记录它是哪种属性的特效
    /// </summary>
    public class WeaponAttrBindEffect : MonoBehaviour
    {
        public 武器特效属性 属性 = 武器特效属性.max;
    }
}
