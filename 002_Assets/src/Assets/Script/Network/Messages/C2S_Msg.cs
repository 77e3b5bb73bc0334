/*
 * Bases of the client's requests. Create(params) makes a request of type T and hands the
 * arguments to its Builder; the packet writer writes MessageID and then WriteFields. A request
 * derived from C2S_Msg_LockScreen locks the screen when sent, until the message UnLockedID comes.
 */
using System;
using System.IO;

namespace Assets.Script.Network.Messages
{
    public abstract class C2S_Msg : IMessage
    {
        public abstract int MessageID { get; }

        /// <summary>
        /// 等待解锁的消息ID，不锁屏的消息为-1
        /// </summary>
        public virtual int UnLockedID
        {
            get { return -1; }
        }

        protected virtual void WriteFields(Stream stream)
        {
        }

        protected virtual void Builder(params Object[] ps)
        {
        }

        public void Write(Stream stream)
        {
            WriteFields(stream);
        }

        protected static T Build<T>(Object[] ps) where T : C2S_Msg, new()
        {
            T msg = new T();
            msg.Builder(ps);
            return msg;
        }
    }

    /// <summary>
    /// 不锁屏的消息
    /// </summary>
    public abstract class C2S_Msg_NoLock<T> : C2S_Msg where T : C2S_Msg, new()
    {
        public static T Create(params Object[] ps)
        {
            return Build<T>(ps);
        }
    }

    /// <summary>
    /// 发送后锁屏，直到收到UnLockedID消息
    /// </summary>
    public abstract class C2S_Msg_LockScreen<T> : C2S_Msg where T : C2S_Msg, new()
    {
        public abstract override int UnLockedID { get; }

        public static T Create(params Object[] ps)
        {
            return Build<T>(ps);
        }
    }
}
