/*
 * Checks two shared pieces. The first is how BaseCharacterInfo converts scene units to server
 * pixels and back. The second is the ObjectManager life cycle, driven through a stub scene object
 * whose controller can be made buildable on demand. The manager's OnObjectChanged event is
 * recorded to check the order of add, attach, detach and remove.
 */
using System.Collections.Generic;
using Assets.Script.Network.Messages;
using Assets.Script.Objects;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class SharedTests
    {
        [Fact]
        public void ACharacterPlacedInTheSceneReportsItsServerPixelsAndItsPositionComesBack()
        {
            var info = new BaseCharacterInfo();
            // Scene units are scaled by 100 and Y flips sign: (4, -6) reads as X 400 and Y 600.
            info.Pos = new Vector3(4f, -6f, 0f);

            Assert.Equal(400.0, info.X, 3);
            Assert.Equal(600.0, info.Y, 3);
            var back = info.Pos;
            Assert.Equal(4f, back.x, 3);
            Assert.Equal(-6f, back.y, 3);
            // Reading Pos back does not return the z that was set (0); it returns
            // SharedGlobalParams' ControllerDetph.
            Assert.Equal(AutoSingleT<SharedGlobalParams>.Inst.ControllerDetph, back.z);
        }

        /// <summary>
        /// BuildController returns Ready, so the test decides when attaching can succeed, and
        /// DestroyObject records that it was called.
        /// </summary>
        class SceneObj : ISceneObject
        {
            public bool Ready, Destroyed;
            public GameObject Controller { get; set; }
            public Transform CtrlTrans { get { return null; } }
            public Vector2 Position2D { get; set; }
            public Vector3 Position { get; set; }
            public int FaceDirection { get { return 1; } }
            public int ModelID { get; set; }
            public string ModelName { get { return "obj"; } }
            public int AnimGroupID { get { return 0; } }
            public bool InScreen { get { return true; } }
            public bool BuildController() { return Ready; }
            public bool DestoryController() { return true; }
            public bool DestroyObject() { Destroyed = true; return true; }
        }

        /// <summary>
        /// Gives the test access to the manager's Add, Find and Remove under int keys.
        /// </summary>
        class SceneObjs : ObjectManager<SceneObjs, SceneObj, int>
        {
            public bool Put(int k, SceneObj o) { return Add(k, o, true); }
            public SceneObj Get(int k) { return Find(k); }
            public bool Drop(int k) { return Remove(k); }
        }

        [Fact]
        public void ASceneObjectIsAddedAttachedWhenItsControllerCanBeBuiltFoundAndRemoved()
        {
            var objs = new SceneObjs();
            var changes = new List<ObjectChangeType>();
            objs.OnObjectChanged += (t, k, o) => changes.Add(t);
            var a = new SceneObj();

            Assert.True(objs.Put(7, a));
            // A second Put under key 7 fails and leaves the first object in place.
            Assert.False(objs.Put(7, new SceneObj()));
            Assert.Same(a, objs.Get(7));
            // The object is added but stays detached while its controller cannot be built;
            // AttachNoActiveObjects attaches it once Ready is set.
            Assert.False(objs.Attached(a));
            a.Ready = true;
            objs.AttachNoActiveObjects();
            Assert.True(objs.Attached(a));

            // Remove detaches the object, destroys it and forgets its key, raising detach and then
            // remove.
            Assert.True(objs.Drop(7));
            Assert.True(a.Destroyed);
            Assert.Null(objs.Get(7));
            Assert.Equal(0, objs.Count);
            Assert.Equal(new[] { ObjectChangeType.add, ObjectChangeType.attach, ObjectChangeType.detach, ObjectChangeType.remove }, changes.ToArray());
        }
    }
}
