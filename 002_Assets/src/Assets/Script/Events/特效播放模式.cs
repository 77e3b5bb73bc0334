/*
 * Play modes of frame effects: once forward or backward, looping forward or backward, and
 * bouncing forward-first or backward-first.
 */
namespace Assets.Script.Events
{
    public enum 特效播放模式
    {
        单次正向,
        单次反向,
        正向循环,
        反向循环,
        正反回弹,
        反正回弹,
    }
}
