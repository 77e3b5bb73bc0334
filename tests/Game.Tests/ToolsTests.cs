/*
 * Exercises the singleton helpers and one geometry routine. AutoSingleT builds its instance on
 * first access, and SingletonT has one only after a successful Create. SingletonMBT publishes a
 * component once it is added and clears it after destruction and one frame. Segment2D is checked
 * against the edge of the unit square.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Tools.Maths;
using Assets.Script.UIView;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ToolsTests
    {
        [Fact]
        public void AutoSingleTGivesOneInstanceAndAFreshOneAfterDestoryT()
        {
            var a = AutoSingleT<SharedOfflineExpInfo>.Inst;
            // The class's own Inst reaches the same object as AutoSingleT's.
            Assert.Same(a, SharedOfflineExpInfo.Inst);
            a.DestoryT();
            // After DestoryT, the next access builds a new instance.
            Assert.NotSame(a, AutoSingleT<SharedOfflineExpInfo>.Inst);
        }

        /// <summary>
        /// Accepts exactly one argument, and only if it is a string array; anything else makes
        /// InitWithParams fail.
        /// </summary>
        class Servers : SingletonT<Servers>
        {
            public string[] List;
            protected override bool InitWithParams(params object[] ps)
            {
                if (ps.Length != 1 || !(ps[0] is string[])) return false;
                List = (string[])ps[0];
                return true;
            }
        }

        [Fact]
        public void SingletonTExistsAfterCreateWithAnArrayAsOneParameterUntilDestoryT()
        {
            // A failed Create returns null and leaves Inst null.
            Assert.Null(SingletonT<Servers>.Create(1, 2));
            Assert.Null(Servers.Inst);
            var s = SingletonT<Servers>.Create(new[] { "a", "b" });
            Assert.Same(s, Servers.Inst);
            Assert.Equal(2, s.List.Length);
            s.DestoryT();
            Assert.Null(Servers.Inst);
        }

        [Fact]
        public void SingletonMBTPublishesTheComponentAndClearsItWhenDestroyed()
        {
            var t = new GameObject("atlas").AddComponent<TemplateAtlas>();
            Assert.Same(t, SingletonMBT<TemplateAtlas>.Inst);
            t.DestoryT();
            // The destroyed component is cleared from Inst only after a frame has run.
            EngineLoop.RunFrame();
            Assert.Null(SingletonMBT<TemplateAtlas>.Inst);
            var t2 = new GameObject("atlas").AddComponent<TemplateAtlas>();
            Assert.NotSame(t, t2);
            Assert.Same(t2, SingletonMBT<TemplateAtlas>.Inst);
        }

        [Fact]
        public void SegmentFromInsideToOffScreenCrossesTheViewportEdgeOnce()
        {
            var s = new Segment2D();
            // From (0.5, 0.5) to (2.5, 0.5): the direction is (1, 0) and the length is 2, and the
            // segment leaves the square at x = 1, at (1, 0.5).
            s.ChangeTo2P1(new Vector2(0.5f, 0.5f), new Vector2(2.5f, 0.5f));
            var pts = s.IntersectSque1();
            Assert.Single(pts);
            Assert.Equal(new Vector2(1f, 0.5f), pts[0]);
            Assert.Equal(new Vector2(1f, 0f), s.Dir);
            Assert.Equal(2f, s.Length);

            // Both ends lie inside the square, so no crossing is found.
            s.ChangeTo2P1(new Vector2(0.2f, 0.2f), new Vector2(0.8f, 0.6f));
            Assert.Empty(s.IntersectSque1());
        }
    }
}
