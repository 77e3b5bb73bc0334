/*
 * 虚拟绑定节点的效果类型.
 */
namespace Assets.Script.Effect
{
    public enum 虚拟节点效果类型
    {
        /// <summary>
        /// The only member, value 0; no effect types come before it.
        /// </summary>
        max
    }
}
