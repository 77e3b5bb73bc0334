/*
 * 武器属性特效的类型(按水、火、雷随机取).
 */
namespace Assets.Script.Controllers
{
    public enum 武器特效属性
    {
        水纹,
        火焰,
        闪电,
        /// <summary>
        /// Value 3, after the three attributes; WeaponAttrBindEffect uses it as its default until
        /// one is assigned.
        /// </summary>
        max
    }
}
