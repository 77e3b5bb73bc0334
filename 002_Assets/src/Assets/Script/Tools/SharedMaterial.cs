/*
 * 共享材质, 按名字与资源对应.
 */
namespace Assets.Script.Tools
{
    public enum SharedMaterial
    {
        /// <summary>
        /// max is the only member, so its value is 0.
        /// </summary>
        max
    }
}
