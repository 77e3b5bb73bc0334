/*
 * Defines the vitality and daily-login messages. Each update reply parses into the shared
 * SharedDay2DayInfo instance and returns an empty message. Each claim request writes one int taken
 * from its first Builder argument. A claim's UnLockedID is the ID of the matching update message,
 * 2500 or 2600, not its own ID.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using System.IO;

namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// 活力-更新
    /// </summary>
    class S2C_UpdateVitalityInfo : IS2C_Msg
    {
        public override int MessageID { get { return 2500; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            AutoSingleT<SharedDay2DayInfo>.Inst.ReadVitalityInfo(buffer);
            return new S2C_UpdateVitalityInfo();
        }
    }

    /// <summary>
    /// 活力-领取
    /// </summary>
    class C2S_GetVitalityAward : C2S_Msg_LockScreen<C2S_GetVitalityAward>
    {
        private int vit;

        public override int MessageID { get { return 2501; } }

        /// <summary>
        /// Unlocks on the vitality update, 2500, rather than on this request's own 2501.
        /// </summary>
        public override int UnLockedID { get { return 2500; } }

        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, vit);
        }

        protected override void Builder(params object[] ps)
        {
            // ps[0] must be a boxed int; the value is sent unchanged as the claimed vitality.
            vit = (int)ps[0];
        }
    }

    /// <summary>
    /// 天天福利-更新
    /// </summary>
    class S2C_UpdateD2DLoginInfo : IS2C_Msg
    {
        public override int MessageID { get { return 2600; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            AutoSingleT<SharedDay2DayInfo>.Inst.ReadD2DLoginInfo(buffer);
            return new S2C_UpdateD2DLoginInfo();
        }
    }

    /// <summary>
    /// 天天福利-领取
    /// </summary>
    class C2S_GetD2DLoginAward : C2S_Msg_LockScreen<C2S_GetD2DLoginAward>
    {
        private int day;

        public override int MessageID { get { return 2601; } }

        /// <summary>
        /// Unlocks on the daily-login update, 2600, rather than on this request's own 2601.
        /// </summary>
        public override int UnLockedID { get { return 2600; } }

        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, day);
        }

        protected override void Builder(params object[] ps)
        {
            // ps[0] must be a boxed int; any other boxed type throws InvalidCastException.
            day = (int)ps[0];
        }
    }
}
