/*
 * Checks effect and utility scripts against EngineLoop: each test adds components, runs a counted
 * number of frames, and compares positions, material values, sprite names or destruction with
 * values worked out from FrameStep and Time.time. The asserts rest on the engine running Awake
 * inside AddComponent, Start before the first Update, coroutines and destruction at frame ends.
 * TestSettings points persistentDataPath at a temporary folder per process before any test runs.
 */
using System.Linq;
using Assets.Script.Effect;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Loader;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one clock for the process, so tests that touch it must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices { sealed class ModuleInitializerAttribute : Attribute { } }

namespace Game.Tests
{
    /// <summary>
    /// A module initializer runs once when the assembly loads, before any test; the process id
    /// keeps two test runs from sharing a folder. The compiler finds ModuleInitializerAttribute by
    /// its full name, which the declaration above supplies.
    /// </summary>
    static class TestSettings
    {
        // the tests keep their PlayerPrefs (the settings they change) in a folder of their own, not the user's
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameTests" + System.Diagnostics.Process.GetCurrentProcess().Id);
    }

    /// <summary>The 001_part effect scripts and the engine order that the game's scripts rest on, run through EngineLoop's frames.</summary>
    [Collection("Engine")]
    public class EngineTests
    {
        static readonly float dt = EngineLoop.FrameStep;
        static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }
        /// <summary>
        /// Passes when actual is within 0.001 of expected.
        /// </summary>
        static void Near(float expected, float actual) => Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f);

        [Fact]
        public void MoveThisMovesBySpeedTimesTimeLocallyOrInTheWorld_RotateThisTurns()
        {
            // Turning 90° about z maps local up (0, 1, 0) to world (-1, 0, 0), so the local mover
            // should end at x = -t and the world mover at y = t after t seconds.
            var turned = Quaternion.Euler(0, 0, 90);               // its own up is the world's left
            var local = new GameObject("local").AddComponent<SM_moveThis>();
            var world = new GameObject("world").AddComponent<SM_moveThis>();
            world.local = false;
            local.transform.rotation = world.transform.rotation = turned;
            var spin = new GameObject("spin").AddComponent<SM_rotateThis>();
            Frames(30);
            float t = 30 * dt;
            Near(-t, local.transform.position.x); Near(0, local.transform.position.y);
            Near(0, world.transform.position.x); Near(t, world.transform.position.y);
            // The spinner is expected at 90 × t degrees about x, within a tenth of a degree.
            Assert.InRange(Quaternion.Angle(spin.transform.rotation, Quaternion.Euler(90 * t, 0, 0)), 0f, 0.1f);
        }

        [Fact]
        public void TrailFadeTintAlphaRisesStaysAndFalls()
        {
            var fade = new GameObject("trail").AddComponent<SM_trailFade>();
            // FillEditorFields gives the component its inspector fields, thisTrail among them,
            // before the first frame.
            EngineLoop.FillEditorFields(fade);
            System.Func<float> alpha = () => fade.thisTrail.material.GetColor("_TintColor").a;
            Frames(1);
            float first = alpha();
            Frames(1);
            // One frame in, the tint is partly up and still rising.
            Assert.InRange(first, 0.01f, 0.9f);
            Assert.True(alpha() > first);
            Frames(20);                                            // within fadeIn 0.1 + stay 1
            Assert.Equal(1f, alpha());
            Frames(20);                                            // into the 0.7 s fade out
            float falling = alpha();
            Frames(5);
            Assert.InRange(falling, 0.01f, 0.99f);
            Assert.True(alpha() < falling);
        }

        [Fact]
        public void UvScrollersMoveTheirMaterialsTextureOffset()
        {
            var go = new GameObject("uv");
            go.AddComponent<MeshRenderer>();
            var down = go.AddComponent<UVScrollDown>(); down.scrollSpeed = 2;
            var left = new GameObject("uv2"); left.AddComponent<MeshRenderer>();
            left.AddComponent<UVScrollLeft>().scrollSpeed = 3;
            var two = new GameObject("uv3"); two.AddComponent<MeshRenderer>();
            two.AddComponent<UVScroller2>().speedX = 1;
            Frames(10);
            // The first two scrollers follow Time.time directly (-2 × time down, -3 × time left),
            // while UVScroller2 is expected at 10 × dt in x after ten frames, half that in y, and
            // the same y on _Cutout.
            Near(-2 * Time.time, go.renderer.material.GetTextureOffset("_MainTex").y);
            Near(-3 * Time.time, left.renderer.material.GetTextureOffset("_MainTex").x);
            var m = two.renderer.materials[0];
            Near(10 * dt, m.GetTextureOffset("_MainTex").x); Near(10 * dt * 0.5f, m.GetTextureOffset("_MainTex").y);
            Near(10 * dt * 0.5f, m.GetTextureOffset("_Cutout").y);
        }

        [Fact]
        public void ClockCountsFromStartNotBeforeItAndIsDestroyedAtTheEndOfTheFrameItEnds()
        {
            var go = new GameObject("clock");
            var clock = go.AddComponent<ClockUtils>();
            clock.总长 = 1; clock.间隔 = 10;                       // set after Awake, read by Start before the first Update
            int overed = 0;
            clock.OnOvered += () => overed++;
            // Nothing fires in 25 frames; by 35 it has fired once.
            Frames(25);
            Assert.Equal(0, overed);
            Frames(10);
            Assert.Equal(1, overed);
            // Unity's == reports a destroyed component as null, so this checks only the component
            // went while its GameObject stayed.
            Assert.True(clock == null);
            Assert.True(go != null);
        }

        [Fact]
        public void UnusedParticleEffectStopsLoopsOnAwakeAndDestroysItsObjectOnceClear()
        {
            var go = new GameObject("fx");
            var ps = go.AddComponent<ParticleSystem>();
            ps.Play();
            go.AddComponent<NoUsedParticleEffect>();
            // Stopped straight after AddComponent, and the object goes at the end of the first
            // frame.
            Assert.True(ps.isStopped);                             // Awake ran when it was added
            Assert.True(go != null);
            Frames(1);
            Assert.True(go == null);
        }

        [Fact]
        public void AnEffectThatDoesNotLoadCallsBackWithNull()
        {
            int called = 0;
            // got starts non-null, so a null afterwards shows the callback set it.
            GameObject got = new GameObject("placeholder");
            Assets.Script.Loader.EffectResourceManager.OnLoadEffect("没有这个特效", (loaded, ps) => { called++; got = loaded; });
            Frames(5);
            Assert.Equal(1, called);                               // the caller learns the load failed
            Assert.True(got == null);
        }

        /// <summary>A frame animation on an atlas of these sprites, at ten frames a second.</summary>
        static UISprite FrameAnimation(Assets.Script.Events.特效播放模式 mode, string prefix, params string[] sprites)
        {
            // The atlas holds only the given names, which the frame animation has to sort by the
            // numbers after its prefix.
            var atlas = new GameObject("atlas").AddComponent<UIAtlas>();
            atlas.spriteList = sprites.Select(n => new UISpriteData { name = n }).ToList();
            var sprite = new GameObject("anim").AddComponent<UISprite>();
            sprite.atlas = atlas;
            var anim = sprite.gameObject.AddComponent<UIFrameSprite>();
            anim.播放模式 = mode;
            anim.namePrefix = prefix;
            anim.framesPerSecond = 10;
            return sprite;
        }

        /// <summary>The names that each sprite changes to over these frames.</summary>
        static string[][] Watch(int frames, params UISprite[] sprites)
        {
            // Records a name only when it differs from the last recorded one, so each list holds
            // the changes, starting with the first name seen.
            var seen = sprites.Select(s => new System.Collections.Generic.List<string>()).ToArray();
            for (int f = 0; f < frames; f++)
            {
                Frames(1);
                for (int i = 0; i < sprites.Length; i++)
                    if (seen[i].LastOrDefault() != sprites[i].spriteName) seen[i].Add(sprites[i].spriteName);
            }
            return seen.Select(l => l.ToArray()).ToArray();
        }

        [Fact]
        public void AReverseFrameAnimationPlaysItsNumberedSpritesDownwardAndRefusesANameWithNoNumber()
        {
            var noPrefix = FrameAnimation(Assets.Script.Events.特效播放模式.反向循环, "", "1", "2", "3");
            // Skip(1) drops the starting name; counting down 2, 1 and then wrapping to 3 is the
            // reverse loop. A name with no number after the prefix, such as fxA, must make the
            // setup throw.
            Assert.Equal(new[] { "2", "1", "3", "2" }, Watch(30, noPrefix)[0].Skip(1).Take(4));

            var refused = Assert.ThrowsAny<System.Exception>(() => FrameAnimation(Assets.Script.Events.特效播放模式.单次反向, "fx", "fx1", "fxA"));
            Assert.Contains("序列帧图片排序失败", refused.ToString());
        }

        [Fact]
        public void BounceFrameAnimationsEachTurnBackAtTheirEnd()
        {
            var one = FrameAnimation(Assets.Script.Events.特效播放模式.正反回弹, "fx", "fx1", "fx2", "fx3");
            var other = FrameAnimation(Assets.Script.Events.特效播放模式.正反回弹, "fx", "fx1", "fx2", "fx3");
            // The two animations are checked apart, so each turns back on its own at fx3 and fx1.
            foreach (var seen in Watch(40, one, other))
                Assert.Equal(new[] { "fx2", "fx3", "fx2", "fx1", "fx2", "fx3" }, seen.Skip(1).Take(6));
        }

        [Fact]
        public void SkinMeshCombinGivesEachSubmeshItsOwnMaterialThoughTwoShareAName()
        {
            // Each part is a GameObject whose child has a one-triangle skinned mesh and a material
            // named 皮肤.
            var parts = new[] { "头", "身" }.Select(n =>
            {
                var skin = new GameObject(n + "皮").AddComponent<SkinnedMeshRenderer>();
                skin.sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
                skin.sharedMaterials = new[] { new Material { name = "皮肤" } };
                skin.transform.parent = new GameObject(n).transform;
                return skin.transform.parent.gameObject;
            }).ToArray();
            var combin = new GameObject("合并").AddComponent<Assets.Script.Controllers.SkinMeshCombin>();
            combin.模型 = parts;
            // Combining happens by the end of the first frame, giving two submeshes with one
            // material each.
            Frames(1);
            var merged = combin.GetComponent<SkinnedMeshRenderer>();
            Assert.Equal(2, merged.sharedMesh.subMeshCount);
            Assert.Equal(2, merged.sharedMaterials.Length);
        }

        [Fact]
        public void LaserLineScrollsItsLineTextureEachFrameByCoroutine()
        {
            var go = new GameObject("laser");
            var line = go.AddComponent<LineRenderer>();
            go.AddComponent<LaserLineEffect>();
            Frames(4);                                             // Start begins the coroutine; it waits a frame, then scrolls each frame
            // Three scrolling frames at 5 units a second: 3 × dt × 5.
            Near(3 * dt * 5, line.material.GetTextureOffset("_MainTex").x);
        }

        [Fact]
        public void ParticleTimerCallsBackAfterItsCountdownAndDestroysItsObject()
        {
            var timer = new GameObject("timer").AddComponent<AnimeParticleEffectTimer>();
            timer.倒计时 = 0.5f;
            int over = 0;
            timer.OnTimeOver += () => over++;
            // The countdown starts on OnPlay; it hasn't ended after 14 frames and has after 16,
            // with its GameObject destroyed.
            timer.OnPlay();
            Frames(14);
            Assert.Equal(0, over);
            Frames(2);
            Assert.Equal(1, over);
            Assert.True(timer.gameObject == null);
        }

        [Fact]
        public void ScreenLockWaitsItsStartTimeBeforeTheMaskFadesIn()
        {
            // A root and resource manager are made only if none exists, and only the ones made
            // here are destroyed at the end.
            var root = SingletonMBT<NGUI2DRootPanel>.Inst == null ? new GameObject("UIRoot").AddComponent<NGUI2DRootPanel>() : null;
            var resources = SingletonMBT<UIResourceManager>.Inst == null ? new GameObject("UIResourceManager").AddComponent<UIResourceManager>() : null;
            var view = ScreenLockedView.Lock(ScreenLockedType.conn_srv, 1f, 60f);   // as the login screen locks while it connects
            var mask = view.GetComponentInChildren<UIPanel>();
            // Within the one-second start time the mask stays fully clear; a few frames past it
            // the fade has begun.
            Frames(28);                                            // WaitForSeconds(1) holds the fade
            Assert.Equal(0f, mask.alpha);
            Frames(6);
            Assert.InRange(mask.alpha, 0.01f, 0.5f);
            // After unlocking, the view is gone within 30 frames.
            ScreenLockedView.Unlock(ScreenLockedType.conn_srv);
            Frames(30);
            Assert.True(view == null);
            foreach (var made in new Component[] { root, resources })      // a later start must find its own root, not this one
                if (made != null) Object.DestroyImmediate(made.gameObject);
        }
    }
}
