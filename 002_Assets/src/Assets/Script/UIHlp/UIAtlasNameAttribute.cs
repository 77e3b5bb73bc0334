/*
 * 标明字段是界面用到的图包(UI图包类型)列表.
 */
using System;

namespace Assets.Script.UIHlp
{
    /// <summary>
    /// Only fields can carry this attribute, and it holds no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UIAtlasNameAttribute : Attribute
    {
    }
}
