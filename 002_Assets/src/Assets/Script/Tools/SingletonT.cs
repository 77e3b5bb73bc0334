/*
 * Singleton of a plain class that exists only after Create(...) hands its parameters to the
 * subclass's InitWithParams and that returns true; DestoryT drops it, so Inst is null until the next
 * Create.
 */
namespace Assets.Script.Tools
{
    public abstract class SingletonT<T> : ISingletonT where T : SingletonT<T>, new()
    {
        private static T mInst = null;

        /// <summary>
        /// 唯一实例, Create成功前为null
        /// </summary>
        public static T Inst
        {
            get { return mInst; }
        }

        /// <summary>
        /// 带参数创建实例; 参数逐个交给InitWithParams(一个数组参数也作为一个参数), 初始化失败时返回null
        /// </summary>
        public static T Create(object p, params object[] ps)
        {
            object[] all = new object[ps.Length + 1];
            all[0] = p;
            ps.CopyTo(all, 1);

            T t = new T();
            if (!t.InitWithParams(all))
            {
                return null;
            }
            mInst = t;
            return mInst;
        }

        /// <summary>
        /// 带参数初始化
        /// </summary>
        protected abstract bool InitWithParams(params object[] ps);

        public virtual void DestoryT()
        {
            if (ReferenceEquals(mInst, this))
            {
                mInst = null;
            }
        }
    }
}
