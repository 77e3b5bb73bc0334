/*
 * Turns one received frame into a typed server message and queues it for later handling.
 * CreateS2CPacket reads a leading flag byte. When the flag is nonzero, the rest of the frame is
 * zlib-inflated through UnCompressMsg into a shared static buffer, and reading continues from a
 * stream over that buffer. It then reads an int message id and picks the matching message class,
 * whose Builder consumes the remaining bytes. The flag is stamped onto the result, which is
 * enqueued on TcpIPMessageQueue and returned. Heartbeats go to TcpIPPacketQueue instead and
 * produce no message.
 */
using System;
using System.IO;

using ComponentAce.Compression.Libs.zlib;
using ICSharpCode.SharpZipLib.GZip;

using UnityEngine;

namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// 封包解包类
    /// </summary>
    public class Packet
    {
        public const Int32 HeaderSize = 4;						// 包头长度4个字节
        public const Int32 MsgIDSize = 4;						// 消息ID长度4个字节
        /// <summary>
        /// One buffer is shared by all calls and returned directly. It grows to fit a larger result
        /// and never shrinks, so its contents are valid only up to outLen and only until the next
        /// call.
        /// </summary>
        private static byte[] UnCompressOutBuff = new byte[32 * 1024];		// 解压数据缓存

        #region 解压
        /// <summary>
        /// 包体完整，解压包体
        /// </summary>
        /// <param name="compBuff">压缩包</param>
        /// <param name="offset">起始偏移位置</param>
        /// <param name="outLen">解压后数据大小</param>
        /// <returns>解压后包体</returns>
        public static Byte[] UnCompressMsg(Byte[] compBuff, Int32 offset, ref Int32 outLen)
        {
            // zlib解压算法压缩
            using (MemoryStream outStream = new MemoryStream())
            {
                // ZOutputStream inflates whatever is written into it and passes the plain bytes on
                // to outStream.
                using (ZOutputStream unCompressZlibStream = new ZOutputStream(outStream))
                {
                    // Writes Length - 1 bytes starting at offset. With the offset of 1 that
                    // CreateS2CPacket passes, this is exactly every byte after the flag; a
                    // 101-byte frame, for example, feeds 100 bytes.
                    unCompressZlibStream.Write(compBuff, offset, compBuff.Length - 1);
                    // Flushing makes the inflater emit its pending output, so outStream.Length
                    // reflects the full result before it is measured.
                    unCompressZlibStream.Flush();
                    // Rewinds so that the Read below copies from the first inflated byte.
                    outStream.Seek(0, SeekOrigin.Begin);

                    outLen = (int)outStream.Length;
                    // For example, a 40 KB result replaces the 32 KB buffer with a 40 KB one,
                    // which later calls then reuse.
                    if (outLen > UnCompressOutBuff.Length)
                        UnCompressOutBuff = new byte[outLen];

                    // Only outLen bytes are copied, so anything beyond that in the buffer is left
                    // over from earlier, larger results.
                    outStream.Read(UnCompressOutBuff, 0, outLen);

                    return UnCompressOutBuff;
                }
            }
        }
        #endregion

        #region 解包
        /// <summary>
        /// 根据解包格式分配服务器消息
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IS2C_Msg CreateS2CPacket(Stream s)
        {
            IS2C_Msg res = null;

            // Always rewinds first, so the caller's stream position does not matter, but the frame
            // must start at position 0.
            s.Seek(0, SeekOrigin.Begin);
            byte packed = 0;
            Assets.Script.Tools.StreamUtils.Read(s, out packed);

            // A flag of 0 means the body follows directly; any other value means everything after
            // this byte is compressed.
            if (packed != 0)
            {
                // 是压缩包，先解压
                s.Seek(0, SeekOrigin.Begin);
                // The whole frame is copied, flag byte included, so the offset of 1 below skips
                // the flag.
                byte[] packedBytes = new byte[s.Length];
                s.Read(packedBytes, 0, packedBytes.Length);
                Int32 dataLen = 0;
                byte[] unpacked = UnCompressMsg(packedBytes, 1, ref dataLen);
                
                // From here on, s reads the inflated bytes, which begin with the message id. The
                // caller's original stream is no longer referenced and is not closed by this
                // method.
                s = new MemoryStream(unpacked, 0, dataLen);
            }

            Int32 num = 0;
            // For an uncompressed frame this reads the int right after the flag byte. For a
            // compressed frame it reads the first int of the inflated data.
            Assets.Script.Tools.StreamUtils.Read(s, out num);
            接收消息类型 msg = (接收消息类型)num;

            // Each Builder reads its own body from s. An id with no case here leaves res null, so
            // the frame is dropped without being queued.
            switch (msg)
            {
                case 接收消息类型.注册登录:
                    res = S2C_LoginOrRegister.Builder(s);
                    break;
                case 接收消息类型.角色列表:
                    res = S2C_CharacterList.Builder(s);
                    break;
                case 接收消息类型.心跳包:
                    // A heartbeat only notifies the packet queue. res stays null, so nothing is
                    // enqueued and null is returned.
                    Script.Network.TcpIP.TcpIPPacketQueue.RecvHeart();                
                    break;
                case 接收消息类型.订单流水号:
                    res = S2C_GetPayOrderNumber.Builder(s);
                    break;
                case 接收消息类型.切换场景:
                    res = S2C_ChangeScene.Builder(s);
                    break;
                case 接收消息类型.进入场景:
                    res = S2C_CharacterEnterScene.Builder(s);
                    break;
                case 接收消息类型.离开场景:
                    res = S2C_CharacterLeaveScene.Builder(s);
                    break;
                case 接收消息类型.生物移动:
                    res = S2C_CharacterMove.Builder(s);
                    break;
                case 接收消息类型.生物跳跃:
                    res = S2C_CharacterJump.Builder(s);
                    break;

                case 接收消息类型.生物攻击:
                    res = S2C_CharacterAttack.Builder(s);
                    break;
                case 接收消息类型.更新实时数值:
                    res = S2C_UpdateCharacterDynamicInfo.Builder(s);
                    break;
                case 接收消息类型.更新消耗性数值:
                    res = S2C_UpdatePlayerConsumeInfo.Builder(s);
                    break;
                case 接收消息类型.更新战斗属性:
                    res = S2C_UpdatePlayerCombatInfo.Builder(s);
                    break;
                case 接收消息类型.强制拉回:
                    res = S2C_ForceFixedPos.Builder(s);
                    break;
                case 接收消息类型.生物寻路:
                    res = S2C_MoveToPoint.Builder(s);
                    break;
                case 接收消息类型.战斗事件:
                    res = S2C_FightingEvent.Builder(s);
                    break;

                case 接收消息类型.信息查询:
                    res = S2C_ViewPlayerInfo.Builder(s);
                    break;
                case 接收消息类型.托管:
                    res = S2C_LocalPlayerHosting.Builder(s);
                    break;
                case 接收消息类型.线路列表:
                    res = S2C_LineList.Builder(s);
                    break;
                case 接收消息类型.怪物换外形:
                    res = S2C_CharaChangeModel.Builder(s);
                    break;
                case 接收消息类型.怪物喊话:
                    res = S2C_CharacterChat.Builder(s);
                    break;
                case 接收消息类型.攻击反馈:
                    res = S2C_LocalPlayerAttackResult.Builder(s);
                    break;
                case 接收消息类型.场景加载完毕:
                    res = S2C_SceneReady.Builder(s);
                    break;
                case 接收消息类型.引导提示ID:
                    res = S2C_PushGuideID.Builder(s);
                    break;
                case 接收消息类型.离线经验信息:
                    res = S2C_OfflineExpInfo.Builder(s);
                    break;
                case 接收消息类型.开始修炼:
                    res = S2C_StartOfflineWorks.Builder(s);
                    break;

                case 接收消息类型.取消修炼:
                    res = S2C_EndOfflineWorks.Builder(s);
                    break;
                case 接收消息类型.接收聊天:
                    res = S2C_Chat.Builder(s);
                    break;
                case 接收消息类型.刷新背包:
                    res = S2C_UpdateItemBag.Builder(s);
                    break;
                case 接收消息类型.刷新赌博商店:
                    res = S2C_UpdateGambleShopBag.Builder(s);
                    break;
                case 接收消息类型.商城可领取物品:
                    res = S2C_ItemMallCanReceiveItemInfo.Builder(s);
                    break;
                case 接收消息类型.刷新商城物品:
                    res = S2C_UpdateItemMall.Builder(s);
                    break;
                case 接收消息类型.使用礼包反馈:
                    res = S2C_UseItemResult.Builder(s);
                    break;
                case 接收消息类型.更新道具CD:
                    res = S2C_UpdateItemCD.Builder(s);
                    break;
                case 接收消息类型.更新物品格子:
                    res = S2C_UpdateItemGrid.Builder(s);
					break;
                case 接收消息类型.删除物品:
                    res = S2C_DeleteItem.Builder(s);
					break;

                case 接收消息类型.刷新任务信息:
                    res = S2C_UpdateTaskList.Builder(s);
                    break;

                case 接收消息类型.新手引导步骤:
                    res = S2C_UpdateGuideStep.Builder(s);
                    break;
                case 接收消息类型.好友列表:
                    res = S2C_FriendList.Builder(s);
                    break;
                case 接收消息类型.申请好友:
                    res = S2C_InviteFriend.Builder(s);
                    break;
                case 接收消息类型.更新好友信息:
                    res = S2C_UpdateFriendInfo.Builder(s);
                    break;
                case 接收消息类型.获取排行:
                    res = S2C_ResponsePageRanking.Builder(s);
                    break;

                case 接收消息类型.更新技能信息:
                    res = S2C_UpdateSkillList.Builder(s);
                    break;
                case 接收消息类型.获得临时技能:
                    res = S2C_GottaATempSkill.Builder(s);
                    break;
                case 接收消息类型.副本进度信息:
                    res = S2C_CopySceneChapsInfo.Builder(s);
                    break;
                case 接收消息类型.查看副本房间列表:
                    res = S2C_ViewCopySceneListInRoom.Builder(s);
                    break;
                case 接收消息类型.进入副本房间:
                    res = S2C_EnterCopySceneRoom.Builder(s);
                    break;
                case 接收消息类型.离开副本房间:
                    res = S2C_LeaveCopySceneRoom.Builder(s);
                    break;
                case 接收消息类型.邀请进房间:
                    res = S2C_InviteJoinTheysRoom.Builder(s);
                    break;

                case 接收消息类型.通关后显示传送阵:
                    res = S2C_StageClearShowTransPoint.Builder(s);
                    break;
                case 接收消息类型.结算掷点分配:
                    res = S2C_CastDictBalanceAssign.Builder(s);
                    break;
                case 接收消息类型.结算队长分配:
                    res = S2C_LeaderBalanceAssign.Builder(s);
                    break;
                case 接收消息类型.无尽挑战波数:
                    res = S2C_ActivityForeverWave.Builder(s);
                    break;

                case 接收消息类型.无尽挑战结算:
                    res = S2C_ActivityForeverAssigned.Builder(s);
                    break;

                case 接收消息类型.天降财神结算:
                    res = S2C_ActivityGoldGodAssigned.Builder(s);
                    break;

                case 接收消息类型.更新竞技场:
                    res = S2C_UpdateArenaOpened.Builder(s);
                    break;
                case 接收消息类型.竞技场报名:
                    res = S2C_ArenaSignup.Builder(s);
                    break;
                case 接收消息类型.竞技荣誉结算:
                    res = S2C_ArenaHonourInfo.Builder(s);
                    break;
                case 接收消息类型.竞技场倒计时:
                    res = S2C_ArenaTimer.Builder(s);
                    break;
                case 接收消息类型.竞技场记录信息:
                    res = S2C_ArenaRecordInfo.Builder(s);
                    break;
                case 接收消息类型.邀请切磋:
                    res = S2C_Interchange.Builder(s);
                    break;

                case 接收消息类型.邮件列表:
                    res = S2C_MailList.Builder(s);
                    break;

                case 接收消息类型.写邮件结果:
                    res = S2C_WriteMailResult.Builder(s);
                    break;
                case 接收消息类型.更新VIP信息:
                    res = S2C_VIPInfo.Builder(s);
                    break;
                case 接收消息类型.更新在线礼包:
                    res = S2C_UpdateOnlineGift.Builder(s);
                    break;
                case 接收消息类型.更新活跃度:
                    res = S2C_UpdateVitalityInfo.Builder(s);
                    break;
                case 接收消息类型.连续登陆信息:
                    res = S2C_UpdateD2DLoginInfo.Builder(s);
                    break;
                case 接收消息类型.获取活动列表:
                    res = S2C_ActivityList.Builder(s);
                    break;
                
                case 接收消息类型.获取活动信息:
                    res = S2C_ActivityInfo.Builder(s);
                    break;
                case 接收消息类型.自己摆擂成功:
                    res = S2C_LocalPlayerRingStartOK.Builder(s);
                    break;
                
                case 接收消息类型.自己取消摆擂:
                    res = S2C_LocalPlayerRingCancelOK.Builder(s);
                    break;
                

                case 接收消息类型.提示信息:
                    res = S2C_Prompt.Builder(s);
                    break;
            }

            // Only built messages get the compression flag and go to the receive queue. The same
            // object is also returned to the caller.
            if (res != null)
            {
                res.packed = packed;
                
                //写入队列缓存
                Script.Network.TcpIP.TcpIPMessageQueue.EnqueueRecv(res);
            }

            // Closes whichever stream s now refers to: the caller's stream for plain frames, or
            // the wrapper over the shared buffer for compressed ones.
            s.Close();

            return res;
        }
        #endregion
    }
}
