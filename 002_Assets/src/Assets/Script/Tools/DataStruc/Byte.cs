/*
 * 主动技能按钮1到3对应的技能槽位: 与技能槽位的技能1到技能3同值(3到5), 技能表的Slot按此取技能.
 */
namespace Assets.Script.Tools.DataStruc
{
    public enum Byte
    {
        /// <summary>
        /// Counting continues from 加速 = 3, which gives 暴击 the value 4 and 划伤 the value 5.
        /// </summary>
        加速 = 3,
        暴击,
        划伤,
    }
}
