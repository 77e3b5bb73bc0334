/*
 * Singleton of a plain class that creates its one instance on the first read of Inst; DestoryT drops
 * it, so the next read of Inst builds a fresh one.
 */
namespace Assets.Script.Tools
{
    public class AutoSingleT<T> : ISingletonT where T : class, new()
    {
        private static T mInst = null;

        /// <summary>
        /// 唯一实例, 第一次取时创建
        /// </summary>
        public static T Inst
        {
            get
            {
                if (null == mInst)
                {
                    mInst = new T();
                }
                return mInst;
            }
        }

        public virtual void DestoryT()
        {
            if (ReferenceEquals(mInst, this))
            {
                mInst = null;
            }
        }
    }
}
