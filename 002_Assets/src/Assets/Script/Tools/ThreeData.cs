/*
 * A mutable triple of values, Bgein, Middle and End.
 */
namespace Assets.Script.Tools
{
    public class ThreeData<T1, T2, T3>
    {
        public T1 Bgein;
        public T2 Middle;
        public T3 End;

        public ThreeData(T1 bgein, T2 middle, T3 end)
        {
            Bgein = bgein;
            Middle = middle;
            End = end;
        }
    }
}
