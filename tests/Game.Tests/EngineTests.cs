using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        [Fact]
        public void ObjectKeepsItsName()
        {
            var o = new UnityEngine.Object { name = "a" };
            Assert.Equal("a", o.name);
        }
    }
}
