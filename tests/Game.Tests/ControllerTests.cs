/*
 * Tests the 2D movement, gravity, collider, camera, trail and animation controllers by running
 * them under EngineLoop.RunFrame and checking positions, texture offsets and playing clips. Body
 * implements the movable, gravity and collider host interfaces itself and calls the three
 * controllers in a fixed order in Frame, and Model does the same for H2DAnimController. The ground
 * tests share the static H2DColliderController.StaticSegments, so each one sets it before building
 * its body. The camera tests build a room, camera and player and destroy them in finally blocks so
 * later tests in the same scene don't find them.
 */
using Assets.Script.Controllers;
using Assets.Script.Tools.Maths;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run at the same time, which keeps this class off
    /// the shared engine scene and clock while the other "Engine" classes use them.
    /// </summary>
    [Collection("Engine")]
    public class ControllerTests
    {
        /// <summary>A body that runs the movable, gravity and collider controllers each frame in MovableController's order.</summary>
        class Body : IH2DCMovable<H2DMovableController>, IH2DCGravity<H2DGravityController>, IH2DCCollider<H2DColliderController>
        {
            /// <summary>
            /// The transform the controllers read and move, on a GameObject made in the engine's
            /// one scene when the body is constructed.
            /// </summary>
            public readonly Transform T = new GameObject("body").transform;
            /// <summary>
            /// Each controller is given this body as its host, so every value it asks for (speed,
            /// input, gravity, lock height) comes back from the fields and properties below.
            /// </summary>
            public H2DMovableController Move; public H2DGravityController Grav; public H2DColliderController Col;
            /// <summary>
            /// Input is read through InputSpeedX and scaled by Speed through SpeedScaleX, so Input
            /// -1 runs left at 3 units a second; G is handed out as Gravity; Locked and LockHeight
            /// become InMoveLockEndedHeight and MoveLockEndedHeight; Topped counts calls of
            /// OnJumpToTopper.
            /// </summary>
            public float Input, Speed = 3f, G = 20f, LockHeight; public bool Ground, Locked; public int Topped;
            /// <summary>
            /// Passed by ref to GroundMoveTest on every frame, so whatever the collider writes into
            /// it is handed back on the next frame.
            /// </summary>
            float toGround;
            public Body(Vector3 pos)
            {
                // The position is set before the controllers are built, and Col.Init gets the same
                // point as its start.
                T.position = pos;
                Move = new H2DMovableController(this); Grav = new H2DGravityController(this); Col = new H2DColliderController(this);
                Col.Init(pos);
            }
            /// <summary>
            /// Runs one frame in this order: the facing is smoothed from the transform, gravity
            /// updates the vertical speed, Movement moves a copy of the position by ref, and any
            /// speed it changes is written back to Grav. The ground test then snaps the position to
            /// a segment and decides Ground, and MovementAfter writes the result to the transform.
            /// Skipping the write back of v would discard Movement's change to the speed.
            /// </summary>
            public void Frame()
            {
                Vector3 pos = T.position; bool collided = false; Vector3 off = Vector3.zero;
                Move.UpdateSmoothedMovementDirection(T);
                Grav.Update();
                float v = Grav.VerticalSpeed;
                Move.Movement(ref v, ref pos, ref collided, ref off);
                Grav.VerticalSpeed = v;
                // The previous frame's Ground goes in and the result replaces it; the Rect matches
                // InSceneRect.
                Ground = Col.GroundMoveTest(false, Ground, Move.RealMovedDir, new Rect(-100, 100, 100, -100), ref pos, ref toGround);
                Move.MovementAfter(Ground, pos, T);
            }
            /// <summary>
            /// The interfaces' own Init and Update are explicit and only return true; the
            /// controllers are driven from Frame instead.
            /// </summary>
            bool IH2DCMovable<H2DMovableController>.Init() => true; bool IH2DCMovable<H2DMovableController>.Update() => true;
            bool IH2DCGravity<H2DGravityController>.Init() => true; bool IH2DCGravity<H2DGravityController>.Update() => true;
            bool IH2DCCollider<H2DColliderController>.Init() => true; bool IH2DCCollider<H2DColliderController>.Update() => true;
            /// <summary>
            /// Jumping and Droping come from the sign of the vertical speed, and Droping also needs
            /// the body off the ground.
            /// </summary>
            public bool Moving => Move.IsMoving; public bool Jumping => Grav.VerticalSpeed > 0; public bool Droping => !Ground && Grav.VerticalSpeed < 0;
            public Rect InSceneRect => new Rect(-100, 100, 100, -100);
            public float SpeedScaleX => Speed; public float InputSpeedX => Input; public bool UsedModelFlipX => true;
            public float BeClobberHSpeed => 0; public float AttackHSmooth => 0;
            public bool InMoveLockEndedPosX => false; public float MoveLockEndedPosX => 0;
            /// <summary>
            /// The jump ceiling exists only while Locked is true; the jump test sets it to 0.8.
            /// </summary>
            public bool InMoveLockEndedHeight => Locked; public float MoveLockEndedHeight => LockHeight;
            public float LastFrameOverplusTime => 0; public void OnJumpToTopper() => Topped++;
            public bool Grounded => Ground; public float Gravity => G;
            /// <summary>
            /// No ground rectangles are given, so the controller has only StaticSegments to land
            /// on.
            /// </summary>
            public float GroundColliderWidth => 1f; public Rect[] GroundList => null;
        }

        /// <summary>
        /// Falls from 0.5 onto a ground at height 0, runs left for ten frames, then jumps. The
        /// asserts expect x to have moved Speed × Input × elapsed time (3 × -1 × 10 frames), and a
        /// jump aimed at 1 unit to stop at the locked 0.8 with one call of OnJumpToTopper before
        /// landing back at 0.
        /// </summary>
        [Fact]
        public void BodyMovesByItsSpeedJumpsAndLandsOnTheGroundSegment()
        {
            // Set here because StaticSegments is static and the other ground test leaves its own
            // segments in it.
            H2DColliderController.StaticSegments = new[] { new Segment2D(new Rect(-50, 0, 50, 0)) };
            float dt = EngineLoop.FrameStep;
            var b = new Body(new Vector3(0, 0.5f, 0));
            // The loop stops on the first grounded frame; 30 frames caps the fall.
            for (int i = 0; i < 30 && !b.Ground; i++) { EngineLoop.RunFrame(); b.Frame(); }
            Assert.True(b.Ground);
            Assert.Equal(0f, b.T.position.y);

            b.Input = -1;                               // run left: faces left, model mirrored on z
            for (int i = 0; i < 10; i++) { EngineLoop.RunFrame(); b.Frame(); }
            Assert.Equal(-3f * 10 * dt, b.T.position.x, 3);
            Assert.True(b.T.localScale.z < 0);

            // Ground is cleared by hand because Frame passes it into GroundMoveTest as the
            // previous frame's state.
            b.Input = 0; b.Ground = false;              // jump 1 unit high, stopped at the locked top
            // The start speed is worked out from the wanted height (1) and this body's gravity
            // (20).
            b.Grav.VerticalSpeed = H2DMovableController.CalculateJumpVerticalSpeed(1f, b.G);
            b.Locked = true; b.LockHeight = 0.8f;
            float top = 0;
            // top keeps the highest y reached over the 60 frames.
            for (int i = 0; i < 60; i++) { EngineLoop.RunFrame(); b.Frame(); top = Mathf.Max(top, b.T.position.y); }
            Assert.Equal(0.8f, top, 3);
            Assert.Equal(1, b.Topped);
            Assert.True(b.Ground);
            Assert.Equal(0f, b.T.position.y);
        }

        /// <summary>
        /// Starts on a short ground from -1 to 1 running right; once past its end it falls to the
        /// lower, wide one and stays grounded at -3.
        /// </summary>
        [Fact]
        public void BodyWalkingOffTheGroundsEndFalls()
        {
            H2DColliderController.StaticSegments = new[] { new Segment2D(new Rect(-1, 0, 1, 0)), new Segment2D(new Rect(-10, -3, 10, -3)) };
            var b = new Body(new Vector3(0, 0, 0)) { Ground = true, Input = 1 };
            for (int i = 0; i < 40; i++) { EngineLoop.RunFrame(); b.Frame(); }
            Assert.True(b.Ground);
            Assert.Equal(-3f, b.T.position.y);
        }

        /// <summary>
        /// With tileX 4 and fps 10 the offset is index × 0.25, where index is floor(time × 10) mod
        /// 4, and the scale is one tile wide: at time 0.25 the index is 2 and the offset is (0.5,
        /// 0).
        /// </summary>
        [Fact]
        public void UvAnimatorStepsItsTilesByTime()
        {
            var go = new GameObject("uv");
            var r = go.AddComponent<MeshRenderer>();
            var uv = go.AddComponent<UvAnimator>();
            uv.tileX = 4; uv.fps = 10;
            for (int i = 0; i < 3; i++) EngineLoop.RunFrame();
            int index = (int)(Time.time * 10) % 4;
            Assert.Equal(new Vector2(index * 0.25f, 0), r.material.GetTextureOffset("_MainTex"));
            Assert.Equal(new Vector2(0.25f, 1), r.material.GetTextureScale("_MainTex"));
            Object.Destroy(go);
        }

        /// <summary>
        /// A camera target that always faces right, whose bounds are a unit box around its own
        /// position.
        /// </summary>
        class Followed : MonoBehaviour, IH2DCCamera
        {
            public float LockCameraTimer => 1; public bool FaceRight => true;
            public Bounds Bounds => new Bounds(transform.position, Vector3.one);
        }

        /// <summary>
        /// Makes a box collider of size w × h (depth 1) centred on (x, y) under the parent, so
        /// destroying the room destroys every wall.
        /// </summary>
        static Collider Wall(Component parent, float x, float y, float w, float h)
        {
            var c = new GameObject("wall").AddComponent<BoxCollider>();
            c.transform.parent = parent.transform; c.transform.position = new Vector3(x, y, 0); c.size = new Vector3(w, h, 1);
            return c;
        }

        // a camera bound by the walls of a room from 0 to rightWall - 1 and 0 to 10, following a player
        static (Camera, GameObject, Transform) CameraRoom(float rightWall, float middle)
        {
            // Orthographic size 5 makes the view 10 units tall, the same as the room's height.
            var cam = new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.orthographic = true; cam.orthographicSize = 5;
            var bounds = cam.gameObject.AddComponent<H2DCameraBoundsController>();
            var room = new GameObject("room").transform;
            // The walls are 2 thick, so their inner faces make the room: the left one centred at
            // -1 ends at 0, the right one centred at rightWall starts at rightWall - 1, the top
            // one centred at 11 starts at 10, and the bottom one centred at -1 ends at 0.
            bounds.摄像机锁定左边界 = Wall(room, -1, 5, 2, 20); bounds.摄像机锁定右边界 = Wall(room, rightWall, 5, 2, 20);
            bounds.摄像机锁定上边界 = Wall(room, middle, 11, 50, 2); bounds.摄像机锁定下边界 = Wall(room, middle, -1, 50, 2);
            // The player gets Followed as its target interface and a camera controller given this
            // camera.
            var player = new GameObject("player"); player.AddComponent<Followed>(); player.AddComponent<H2DCameraController>().摄像机 = cam;
            return (cam, player, room);
        }

        [Fact]
        public void CameraFollowsThePlayerInsideItsBounds()
        {
            // With rightWall 41 the room spans 0 to 40. A player at x 1 leaves the camera against
            // the left wall at half a view width; at x 20 it leads him to 21.5; at x 45 it stops
            // where its view meets the right wall.
            var (cam, player, room) = CameraRoom(41, 20);
            try
            {
                player.transform.position = new Vector3(1, 0, 0);
                for (int i = 0; i < 5; i++) EngineLoop.RunFrame();
                float half = 5 * Mathf.Min(cam.pixelWidth / cam.pixelHeight, 1.7558f);   // half the view (aspect capped)
                Assert.Equal(new Vector3(half, 5, 0), cam.transform.position);   // held inside the left and bottom walls
                player.transform.position = new Vector3(20, 3, 0);
                for (int i = 0; i < 60; i++) EngineLoop.RunFrame();
                Assert.Equal(21.5f, cam.transform.position.x, 2);       // 水平偏移 ahead of a player facing right
                player.transform.position = new Vector3(45, 3, 0);
                for (int i = 0; i < 60; i++) EngineLoop.RunFrame();
                Assert.Equal(40 - half, cam.transform.position.x, 2);
            }
            finally { Object.Destroy(cam.gameObject); Object.Destroy(player); Object.Destroy(room.gameObject); }
        }

        [Fact]
        public void CameraCentresOnBoundsNarrowerThanItsView()
        {
            // With rightWall 11 the room spans 0 to 10, so the camera sits at the room's middle
            // wherever the player is.
            var (cam, player, room) = CameraRoom(11, 5);
            try
            {
                player.transform.position = new Vector3(1, 0, 0);
                for (int i = 0; i < 5; i++) EngineLoop.RunFrame();
                Assert.Equal(5f, cam.transform.position.x, 2);       // the 10 wide room is narrower than the view
            }
            finally { Object.Destroy(cam.gameObject); Object.Destroy(player); Object.Destroy(room.gameObject); }
        }

        [Fact]
        public void TrailNodeDrawsAWeaponTrailWhileItsAnimationPlays()
        {
            // The previous prefab lookup is kept so the finally block can put it back; every name
            // other than 通用条带对象 still goes to it.
            var scripts = EngineLoop.PrefabScript;
            EngineLoop.PrefabScript = n => n == "通用条带对象" ? typeof(WeaponTrail) : scripts?.Invoke(n);
            var anim = new GameObject("model").AddComponent<Animation>();
            anim.AddClip(new AnimationClip { name = "m@攻击1_1", length = 1 }, "m@攻击1_1");
            var node = new GameObject("weapon").AddComponent<Assets.Script.Effect.AnimTrailEffectNode>();
            // The node watches the clip added above; the assert checks that the value set in 拖尾高度
            // reaches the trail it creates.
            node.生物动作实例 = anim; node.监听动作名 = "m@攻击1_1"; node.拖尾时间 = 0.5f; node.拖尾高度 = 2;
            try
            {
                // Moves the node 0.1 a frame so it has a path to draw while the one-second clip
                // plays.
                for (int i = 0; i < 30; i++) { node.transform.position = new Vector3(i * 0.1f, 0, 0); EngineLoop.RunFrame(); }
                var trail = node.GetComponentInChildren<WeaponTrail>();
                Assert.Equal(2f, trail.height);
            }
            finally { EngineLoop.PrefabScript = scripts; Object.Destroy(anim.gameObject); Object.Destroy(node.gameObject); }
        }

        /// <summary>
        /// An animation host whose clips are built by Add; the indexer returns null for any
        /// AnimType never added, and OnAnimChangeed keeps the last clip name it was told.
        /// </summary>
        class Model : IH2DCAnimation<H2DAnimController>
        {
            public readonly Animation Anim = new GameObject("model").AddComponent<Animation>();
            public readonly System.Collections.Generic.Dictionary<AnimType, AnimationClipInfo> Clips = new System.Collections.Generic.Dictionary<AnimType, AnimationClipInfo>();
            public bool Move, Ground = true; public string Changed;
            public void Add(AnimType t, float length, WrapMode mode, params string[] names)
            {
                // Each name gets its own slot in every array; speeds are set to 1 in the loop, and
                // cFade is left at its default.
                var info = new AnimationClipInfo { type = t, names = names, clip = new AnimationClip[names.Length], aSpeed = new float[names.Length], cFade = new float[names.Length], wMode = new WrapMode[names.Length] };
                for (int i = 0; i < names.Length; i++)
                {
                    Anim.AddClip(new AnimationClip { name = names[i], length = length, wrapMode = mode }, names[i]);
                    info.clip[i] = Anim.GetClip(names[i]); info.aSpeed[i] = 1; info.wMode[i] = mode;
                }
                Clips[t] = info;
            }
            public bool Init() => true; public bool Update() => true;
            public Animation AnimationInst => Anim; public bool Grounded => Ground; public bool Droping => false; public bool Moving => Move;
            public AnimationClipInfo this[AnimType t] => Clips.TryGetValue(t, out var i) ? i : null;
            public AnimType NowAnimType => 0; public int AnimSegment => 0; public bool IsNowSkill_PIG_1000KG => false;
            public bool ChangeAnim(AnimType a, bool s) => true; public bool ChangeAnim(AnimType a, int s) => true;
            public void OnAnimChangeed(string name) => Changed = name;
        }

        /// <summary>
        /// Idle plays first because Move is false and Ground true; Move switches the type to 跑1. A
        /// two-segment attack of 0.2 s Once clips then plays 攻击1_1, moves to segment 1 and 攻击1_2,
        /// and on ending falls back to 跑1 since the model is still moving.
        /// </summary>
        [Fact]
        public void AnimControllerPlaysTheClipsOfItsAnimTypeAndReturnsToRunOrIdle()
        {
            var m = new Model();
            m.Add(AnimType.待机1, 1, WrapMode.Loop, "m@待机1_1");
            m.Add(AnimType.跑1, 1, WrapMode.Loop, "m@跑1_1");
            m.Add(AnimType.攻击1, 0.2f, WrapMode.Once, "m@攻击1_1", "m@攻击1_2");
            var ac = new H2DAnimController(m);
            ac.Update();
            Assert.True(m.Anim.IsPlaying("m@待机1_1"));
            m.Move = true; ac.Update();
            Assert.Equal(AnimType.跑1, ac.NowAnimType);
            Assert.Equal("m@跑1_1", m.Changed);

            ac.NowAnimType = AnimType.攻击1; ac.Update();
            Assert.True(m.Anim.IsPlaying("m@攻击1_1"));
            for (int i = 0; i < 7; i++) { EngineLoop.RunFrame(); ac.Update(); }
            Assert.Equal(1, ac.Segment);                       // first segment over: the second plays
            Assert.True(m.Anim.IsPlaying("m@攻击1_2"));
            for (int i = 0; i < 8; i++) { EngineLoop.RunFrame(); ac.Update(); }
            Assert.Equal(AnimType.跑1, ac.NowAnimType);       // the attack ended while moving
        }
    }
}
