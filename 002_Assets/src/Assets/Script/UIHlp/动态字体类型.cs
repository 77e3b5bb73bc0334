/*
 * Numbers dynamic font kinds from 1, so SIMHEI is 1 and max is 2.
 */
namespace Assets.Script.UIHlp
{
    public enum 动态字体类型
    {
        SIMHEI = 1,
        max,
    }
}
