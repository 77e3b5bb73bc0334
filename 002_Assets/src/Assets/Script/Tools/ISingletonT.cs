/*
 * Declares one teardown method, DestoryT, for implementing objects to provide.
 */
namespace Assets.Script.Tools
{
	public interface ISingletonT
	{
		void DestoryT();
	}
}
