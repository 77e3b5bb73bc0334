/*
 * A mutable pair of values, First and Second.
 */
namespace Assets.Script.Tools
{
    public class TwoData<T1, T2>
    {
        public T1 First;
        public T2 Second;

        public TwoData(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
