/*
 * Draws a scrolling minimap of the current scene with NGUI sprites: ground strips, walls, transfer
 * points, NPCs, players, monsters, HideWeaponObject markers and a marker for the local player.
 * Start waits for the scene model, sizes 地图 from the scene size, queues the static geometry and
 * every object already attached, and subscribes to the object managers so later attach, detach,
 * remove and clear events add or destroy markers. Every marker goes through DoAddSceneObj, which
 * feeds per-type queues into creation coroutines that take at least one frame. Update then moves
 * player, monster and mHWs markers each frame, while DoFollowMe scrolls 地图 to keep the local
 * player centred.
 */
namespace Assets.Script.UIView.Main
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Assets.Script.Objects;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Objects.Movables;

    /// <summary>
    /// Every marker sprite is created as a child of 地图's game object, so moving 地图 in
    /// DoCreateLocalPlayer and DoFollowMe scrolls all markers together, while the code uses 背景's
    /// width and height as the size of the visible window.
    /// </summary>
    public class RadarMapView : MonoBehaviour
    {
        /// <summary>
        /// 0x708 is 1800 and 0xbb8 is 3000, the same pixel sizes Start divides the scene size by,
        /// though Start writes them as literals rather than using these constants.
        /// </summary>
        public const short ContentPixelHeight = 0x708;
        public const short ContentPixelWidth = 0xbb8;
        public UISprite 背景;
        public UIWidget 地图;
        /// <summary>
        /// Each marker dictionary maps a scene object to its sprite. A key appears only after the
        /// creation coroutine's one-frame wait, and the change handlers use its presence to decide
        /// whether to queue a new marker or destroy an existing one.
        /// </summary>
        private Dictionary<object, UIWidget> mHWs = new Dictionary<object, UIWidget>();
        private Dictionary<object, UIWidget> mMonsters = new Dictionary<object, UIWidget>();
        private Dictionary<object, UIWidget> mNpcs = new Dictionary<object, UIWidget>();
        /// <summary>
        /// Gates Update's repositioning. Creation and removal code clear it while they work and set
        /// it again afterwards; being one shared flag, the most recent write wins, so one finishing
        /// creation turns it back on even if another is still waiting.
        /// </summary>
        private bool mNeedFollow;
        /// <summary>
        /// DoFollowMe keeps looping only while this is non-null, which for a Unity object also
        /// means not yet destroyed.
        /// </summary>
        private UIWidget mLocalPlayer;
        /// <summary>
        /// Scene size in pixels, set by Start before any marker is queued. Every map position is a
        /// pixel coordinate divided by this and multiplied by 地图's size.
        /// </summary>
        private Vector2 mSceneSize = Vector2.zero;
        /// <summary>
        /// Holds max until Start copies the scene's type; DoCreatePlayer reads it to choose the
        /// sprite for other players.
        /// </summary>
        private global::Assets.Script.LuaSupport.LuaDataTable.场景类型 mSceneType = global::Assets.Script.LuaSupport.LuaDataTable.场景类型.max;
        private Dictionary<object, UIWidget> mPlayers = new Dictionary<object, UIWidget>();
        /// <summary>
        /// Pending objects per MapObjectType, filled and drained by DoAddSceneObj; ground and wall
        /// entries are boxed Rect values, the others are the scene objects themselves.
        /// </summary>
        private Queue<object> mWaitGrounds = new Queue<object>();
        private Queue<object> mWaitHWs = new Queue<object>();
        private Queue<object> mWaitMonsters = new Queue<object>();
        private Queue<object> mWaitNpcs = new Queue<object>();
        private Queue<object> mWaitPlayers = new Queue<object>();
        private Queue<object> mWaitTransPoints = new Queue<object>();
        private Queue<object> mWaitWalls = new Queue<object>();
        private Dictionary<object, UIWidget> mTransPoints = new Dictionary<object, UIWidget>();

        /// <summary>
        /// Enqueues one object, then drains every queue in a fixed order, waiting for each creation
        /// coroutine before taking the next item. Because StartCoroutine runs a call up to its
        /// first yield, a new call normally dequeues its own object at once; anything still queued
        /// is picked up by whichever running call reaches that queue next.
        /// </summary>
        private IEnumerator DoAddSceneObj(MapObjectType t, object obj)
        {
            Queue<object> queue = null;
            switch (t)
            {
                case MapObjectType.player:
                    queue = this.mWaitPlayers;
                    break;

                case MapObjectType.monster:
                    queue = this.mWaitMonsters;
                    break;

                case MapObjectType.npc:
                    queue = this.mWaitNpcs;
                    break;

                case MapObjectType.hw:
                    queue = this.mWaitHWs;
                    break;

                case MapObjectType.tp:
                    queue = this.mWaitTransPoints;
                    break;

                case MapObjectType.ground:
                    queue = this.mWaitGrounds;
                    break;

                case MapObjectType.wall:
                    queue = this.mWaitWalls;
                    break;
            }
            queue.Enqueue(obj);
            // Grounds go first, then walls, players, monsters, NPCs, mHWs entries and transfer
            // points, so within one call static geometry is created before moving markers.
            if (this.mWaitGrounds.Count > 0)
            {
                obj = this.mWaitGrounds.Dequeue();
                // The loop also stops at a null entry; anything queued behind it waits for a later
                // call.
                while (obj != null)
                {
                    // Unboxes the Rect; Start queues ground entries only as Rect values from
                    // sceneModel.Grounds.
                    yield return this.StartCoroutine(this.DoCreateGround((Rect) obj));
                    if (this.mWaitGrounds.Count > 0)
                    {
                        obj = this.mWaitGrounds.Dequeue();
                        continue;
                    }
                    break;
                }
            }
            if (this.mWaitWalls.Count > 0)
            {
                obj = this.mWaitWalls.Dequeue();
                while (obj != null)
                {
                    yield return this.StartCoroutine(this.DoCreateWall((Rect) obj));
                    if (this.mWaitWalls.Count > 0)
                    {
                        obj = this.mWaitWalls.Dequeue();
                        continue;
                    }
                    break;
                }
            }
            // Same drain pattern as grounds; the as casts below hand each creator the type its
            // queue is filled with by the change handlers and Start.
            if (this.mWaitPlayers.Count > 0)
            {
                obj = this.mWaitPlayers.Dequeue();
                while (obj != null)
                {
                    yield return this.StartCoroutine(this.DoCreatePlayer(obj as Player));
                    if (this.mWaitPlayers.Count > 0)
                    {
                        obj = this.mWaitPlayers.Dequeue();
                        continue;
                    }
                    break;
                }
            }
            if (this.mWaitMonsters.Count > 0)
            {
                obj = this.mWaitMonsters.Dequeue();
                while (obj != null)
                {
                    yield return this.StartCoroutine(this.DoCreateMonster(obj as Monster));
                    if (this.mWaitMonsters.Count > 0)
                    {
                        obj = this.mWaitMonsters.Dequeue();
                        continue;
                    }
                    break;
                }
            }
            if (this.mWaitNpcs.Count > 0)
            {
                obj = this.mWaitNpcs.Dequeue();
                while (obj != null)
                {
                    yield return this.StartCoroutine(this.DoCreateNpc(obj as Npc));
                    if (this.mWaitNpcs.Count > 0)
                    {
                        obj = this.mWaitNpcs.Dequeue();
                        continue;
                    }
                    break;
                }
            }
            if (this.mWaitHWs.Count > 0)
            {
                obj = this.mWaitHWs.Dequeue();
                while (obj != null)
                {
                    yield return this.StartCoroutine(this.DoCreateHW(obj as HideWeaponObject));
                    if (this.mWaitHWs.Count > 0)
                    {
                        obj = this.mWaitHWs.Dequeue();
                        continue;
                    }
                    break;
                }
            }
            if (this.mWaitTransPoints.Count > 0)
            {
                obj = this.mWaitTransPoints.Dequeue();
                while (obj != null)
                {
                    yield return this.StartCoroutine(this.DoCreateTP(obj as SceneTransPoint));
                    if (this.mWaitTransPoints.Count > 0)
                    {
                        obj = this.mWaitTransPoints.Dequeue();
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the Rect with x as the left edge, width as the right edge's x and y as the height
        /// on the map, each turned into a fraction of the scene size and scaled to 地图. Example:
        /// mSceneSize.x 3000, 地图.width 600, U3DUnit2Pixel giving 300 and 900 yields minX 60, maxX
        /// 180 and a strip 120 wide.
        /// </summary>
        private IEnumerator DoCreateGround(Rect obj)
        {
            float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.y) / this.mSceneSize.y;
            float minRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.x) / this.mSceneSize.x;
            float maxRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.width) / this.mSceneSize.x;
            float posY = this.地图.height * posYRatio;
            float minX = this.地图.width * minRatio;
            float maxX = this.地图.width * maxRatio;
            // A strip of 2 pixels or less, or a negative one, becomes 3 wide so it still shows; 60
            // to 61 gives 1, drawn as 3.
            int width = (int) (maxX - minX);
            if (width <= 2)
            {
                width = 3;
            }
            // Sliced sprite two pixels high: a thin line at the ground's height.
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "地面", null, UIBasicSprite.Type.Sliced, width, 2);
            // Pivot, depth and position are applied one frame after the sprite is added;
            // DoAddSceneObj waits on this coroutine, so the next queued item starts only after
            // this one is placed.
            yield return 0;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 3;
            sp.transform.localPosition = new Vector3(minX, posY);
        }

        /// <summary>
        /// Treats the Rect as two corners, (x, y) and (width, height), each scaled to 地图 pixels, so
        /// the corners may come in either order. Example: corners (40, -20) and (10, -60) give
        /// width 30, height 40 and a top-left of (10, -20).
        /// </summary>
        private IEnumerator DoCreateWall(Rect obj)
        {
            float posY1 = this.地图.height * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.y) / this.mSceneSize.y);
            float posY2 = this.地图.height * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.height) / this.mSceneSize.y);
            float posX1 = this.地图.width * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.x) / this.mSceneSize.x);
            float posX2 = this.地图.width * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.width) / this.mSceneSize.x);
            int width = (int) Mathf.Abs(posX2 - posX1);
            if (width <= 2)
            {
                width = 3;
            }
            // As with width, a height of 2 or less is drawn as 3 so thin walls stay visible.
            int height = (int) Mathf.Abs(posY2 - posY1);
            if (height <= 2)
            {
                height = 3;
            }
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "阻挡", null, UIBasicSprite.Type.Simple, width, height);
            yield return 0;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 4;
            // With a TopLeft pivot the sprite extends right and down from its position (NGUI's y
            // grows upward), so the corner used is the smaller x with the larger y.
            sp.transform.localPosition = new Vector3(Mathf.Min(posX1, posX2), Mathf.Max(posY1, posY2));
        }

        // A marker made a frame ago is kept only while its object is still in the scene and has none yet.
        private void AddMarker(Dictionary<object, UIWidget> markers, object obj, bool attached, UISprite sp)
        {
            // Destroying here keeps one marker per object: the same object may be queued twice
            // before its first marker is stored, or it may detach during the wait.
            if (markers.ContainsKey(obj) || !attached)
            {
                Destroy(sp.gameObject);
            }
            else
            {
                markers.Add(obj, sp);
            }
        }

        /// <summary>
        /// Drawn at depth 10, above every other marker. Its position is not set here; Update moves
        /// it each frame once it is in mHWs.
        /// </summary>
        private IEnumerator DoCreateHW(HideWeaponObject obj)
        {
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "暗器敌", null, UIBasicSprite.Type.Simple, 0, 0);
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 10;
            this.mNeedFollow = false;
            yield return 0;
            // Attached is asked again after the frame because a detach during the wait finds no
            // mHWs entry to remove.
            this.AddMarker(this.mHWs, obj, global::Assets.Script.Tools.AutoSingleT<HideWeaponManager>.Inst.Attached(obj), sp);
            this.mNeedFollow = true;
        }

        /// <summary>
        /// Restarts following for a new local player marker. StopCoroutine by name only stops a
        /// coroutine started by name, which is why DoFollowMe is started with the string form at
        /// the end.
        /// </summary>
        private IEnumerator DoCreateLocalPlayer()
        {
            this.StopCoroutine("DoFollowMe");
            if (null != this.mLocalPlayer)
            {
                UnityEngine.Object.Destroy(this.mLocalPlayer.gameObject);
            }
            this.mLocalPlayer = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "自己", null, UIBasicSprite.Type.Simple, 0, 0);
            yield return 0;
            this.mLocalPlayer.pivot = UIWidget.Pivot.TopLeft;
            this.mLocalPlayer.depth = 9;
            Transform ctrlTrans = global::Assets.Script.Objects.Characters.LocalPlayer.Inst.CtrlTrans;
            Vector3 localPosition = ctrlTrans.localPosition;
            float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
            // The x is read 0.5 scene units left of the controller before conversion; DoFollowMe
            // uses the same shift, Update does not.
            float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x - 0.5f) / this.mSceneSize.x;
            float posY = this.地图.height * posYRatio;
            float posX = this.地图.width * posXRatio;
            // mapPos shifts 地图 so the player's point lands in the middle of 背景; centerPos undoes
            // that shift and equals (posX, posY). Example: 背景 300x180, posX 450, posY -300 gives
            // mapPos (-300, 210), and the marker's top-left goes to (450, -300 + its height),
            // putting its bottom-left on the point.
            Vector2 mapPos = new Vector2(this.背景.width * 0.5f - posX, -((float) this.背景.height) * 0.5f - posY);
            Vector2 centerPos = new Vector2(-mapPos.x + (this.背景.width * 0.5f), -mapPos.y - (this.背景.height * 0.5f));
            this.mLocalPlayer.transform.localPosition = new Vector3(centerPos.x, centerPos.y + this.mLocalPlayer.height);
            // Clamps scrolling at the map edges: x in [背景.width - 地图.width, 0], y in [0, 地图.height
            // - 背景.height]. Start makes 地图 at least as large as 背景 in both directions, so both
            // ranges are valid. With 地图 600x360 the example's y of 210 becomes 180 and x stays
            // -300.
            if (mapPos.x > 0f)
            {
                mapPos.x = 0f;
            }
            if (mapPos.x < (((float) this.背景.width) - this.地图.width))
            {
                mapPos.x = ((float) this.背景.width) - this.地图.width;
            }
            if (mapPos.y < 0f)
            {
                mapPos.y = 0f;
            }
            if (mapPos.y > (((float) this.地图.height) - this.背景.height))
            {
                mapPos.y = ((float) this.地图.height) - this.背景.height;
            }
            this.地图.transform.localPosition = mapPos;
            this.StartCoroutine("DoFollowMe");
        }

        private IEnumerator DoCreateMonster(Monster obj)
        {
            UISprite sp = null;
            // The enemy table entry for EnemyID decides between the BOSS sprite and the 怪物 sprite;
            // both get the same depth and follow rules.
            global::Assets.Script.LuaSupport.LuaDataTable.EnemyLuaTable.ValDesc desc = global::Assets.Script.LuaSupport.LuaDataTable.EnemyLuaTable.Inst[obj.EnemyID];
            if (desc.IsBoss)
            {
                sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "BOSS", null, UIBasicSprite.Type.Simple, 0, 0);
            }
            else
            {
                sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "怪物", null, UIBasicSprite.Type.Simple, 0, 0);
            }
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 7;
            this.mNeedFollow = false;
            yield return 0;
            this.AddMarker(this.mMonsters, obj, global::Assets.Script.Tools.AutoSingleT<MonsterManager>.Inst.Attached(obj), sp);
            this.mNeedFollow = true;
        }

        /// <summary>
        /// NPC markers are placed once, from the NPC's position one frame after the sprite is made,
        /// and Update never moves them.
        /// </summary>
        private IEnumerator DoCreateNpc(Npc obj)
        {
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "NPC", null, UIBasicSprite.Type.Simple, 0, 0);
            this.mNeedFollow = false;
            yield return 0;
            Vector3 localPosition = obj.CtrlTrans.localPosition;
            float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
            float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
            float posY = this.地图.height * posYRatio;
            float posX = this.地图.width * posXRatio;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 6;
            // Centres the sprite horizontally on the point and puts its top 0.6 of its height
            // above it. Example: a 20x20 sprite at (100, -50) gets top-left (90, -38).
            sp.transform.localPosition = new Vector3(posX - (sp.width * 0.5f), posY + (sp.height * 0.6f));
            // Stored with Dictionary.Add, which throws if the NPC already has an entry, and
            // without the Attached check AddMarker makes.
            this.mNpcs.Add(obj, sp);
            this.mNeedFollow = true;
        }

        private IEnumerator DoCreatePlayer(Player obj)
        {
            UISprite sp = null;
            // In 竞技场, 切磋 and 擂台 scenes other players get the same 怪物 sprite as monsters; in every
            // other scene type they get 队友.
            if (((this.mSceneType == global::Assets.Script.LuaSupport.LuaDataTable.场景类型.竞技场) || (this.mSceneType == global::Assets.Script.LuaSupport.LuaDataTable.场景类型.切磋)) || (this.mSceneType == global::Assets.Script.LuaSupport.LuaDataTable.场景类型.擂台))
            {
                sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "怪物", null, UIBasicSprite.Type.Simple, 0, 0);
            }
            else
            {
                sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "队友", null, UIBasicSprite.Type.Simple, 0, 0);
            }
            if (null != sp)
            {
                sp.pivot = UIWidget.Pivot.TopLeft;
                sp.depth = 8;
                this.mNeedFollow = false;
                yield return 0;
                this.AddMarker(this.mPlayers, obj, global::Assets.Script.Tools.AutoSingleT<PlayerManager>.Inst.Attached(obj), sp);
                this.mNeedFollow = true;
            }
        }

        /// <summary>
        /// Transfer point markers are placed once and never moved or removed by this view.
        /// </summary>
        private IEnumerator DoCreateTP(SceneTransPoint obj)
        {
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "传送阵", null, UIBasicSprite.Type.Simple, 0, 0);
            this.mNeedFollow = false;
            yield return 0;
            Vector3 localPosition = obj.transform.localPosition;
            float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
            float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
            float posY = this.地图.height * posYRatio;
            float posX = this.地图.width * posXRatio;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 5;
            // Centres the sprite on the point both ways. Example: a 20x20 sprite at (100, -50)
            // gets top-left (90, -40).
            sp.transform.localPosition = new Vector3(posX - (sp.width * 0.5f), posY + (sp.height * 0.5f));
            this.mTransPoints.Add(obj, sp);
            this.mNeedFollow = true;
        }

        /// <summary>
        /// Repeats DoCreateLocalPlayer's centring and clamping every frame while the local player
        /// marker exists.
        /// </summary>
        private IEnumerator DoFollowMe()
        {
            // The controller transform is read once, so the loop keeps tracking this transform for
            // its whole life.
            Transform trans = global::Assets.Script.Objects.Characters.LocalPlayer.Inst.CtrlTrans;
            while (null != this.mLocalPlayer)
            {
                // Yielding an int is not a special wait in Unity, so 10 resumes the loop on the
                // next frame, not after ten.
                yield return 10;
                Vector3 localPosition = trans.localPosition;
                float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
                float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x - 0.5f) / this.mSceneSize.x;
                float posY = this.地图.height * posYRatio;
                float posX = this.地图.width * posXRatio;
                Vector2 mapPos = new Vector2(this.背景.width * 0.5f - posX, -((float) this.背景.height) * 0.5f - posY);
                Vector2 centerPos = new Vector2(-mapPos.x + (this.背景.width * 0.5f), -mapPos.y - (this.背景.height * 0.5f));
                this.mLocalPlayer.transform.localPosition = new Vector3(centerPos.x, centerPos.y + this.mLocalPlayer.height);
                if (mapPos.x > 0f)
                {
                    mapPos.x = 0f;
                }
                if (mapPos.x < (((float) this.背景.width) - this.地图.width))
                {
                    mapPos.x = ((float) this.背景.width) - this.地图.width;
                }
                if (mapPos.y < 0f)
                {
                    mapPos.y = 0f;
                }
                if (mapPos.y > (((float) this.地图.height) - this.背景.height))
                {
                    mapPos.y = ((float) this.地图.height) - this.背景.height;
                }
                this.地图.transform.localPosition = mapPos;
            }
        }

        /// <summary>
        /// Removing a delegate that was never added is a no-op in C#, so this also works when Start
        /// left early and never subscribed.
        /// </summary>
        private void OnDestroy()
        {
            this.StopAllCoroutines();
            if (null != global::Assets.Script.Logic.Models.InSceneLogicModel.Inst)
            {
                // Only touched when the scene model exists, matching Start, which subscribes only
                // in that case.
                global::Assets.Script.Logic.Models.InSceneLogicModel.Inst.OnTransPointEnter -= new global::Assets.Script.Logic.Models.InSceneLogicModel.TPEventHandler(this.OnTransPointEntered);
            }
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Characters.PlayerManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.PlayerManager, global::Assets.Script.Objects.Characters.Player, string>.EventHandler(this.OnPlayersChanged);
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Characters.MonsterManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.MonsterManager, global::Assets.Script.Objects.Characters.Monster, string>.EventHandler(this.OnMonstersChanged);
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Characters.NpcManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.NpcManager, global::Assets.Script.Objects.Characters.Npc, int>.EventHandler(this.OnNpcsChanged);
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Movables.HideWeaponManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Movables.HideWeaponManager, global::Assets.Script.Objects.Movables.HideWeaponObject, string>.EventHandler(this.OnHideWeaponsChanged);
        }

        /// <summary>
        /// attach queues a marker only when none exists yet; detach and remove destroy the marker
        /// if present; clear destroys them all. Other change types are ignored.
        /// </summary>
        private void OnHideWeaponsChanged(global::Assets.Script.Objects.ObjectChangeType t, string k, HideWeaponObject o)
        {
            switch (t)
            {
                case global::Assets.Script.Objects.ObjectChangeType.attach:
                    // A marker still in its creation frame is not in mHWs yet, so a repeated
                    // attach can queue it twice; AddMarker discards the extra.
                    if (!this.mHWs.ContainsKey(o))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.hw, o));
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.detach:
                case global::Assets.Script.Objects.ObjectChangeType.remove:
                    if (this.mHWs.ContainsKey(o))
                    {
                        this.mNeedFollow = false;
                        Destroy(this.mHWs[o].gameObject);
                        this.mHWs.Remove(o);
                        this.mNeedFollow = true;
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.clear:
                    if (this.mHWs.Count > 0)
                    {
                        this.mNeedFollow = false;
                        // Sprites are destroyed while walking the keys and the dictionary is
                        // cleared only after the loop, because changing a Dictionary during
                        // enumeration throws.
                        foreach (object key in this.mHWs.Keys)
                        {
                            Destroy(this.mHWs[key].gameObject);
                        }
                        this.mHWs.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same rules as OnHideWeaponsChanged, for monster markers.
        /// </summary>
        private void OnMonstersChanged(global::Assets.Script.Objects.ObjectChangeType t, string k, Monster o)
        {
            switch (t)
            {
                case global::Assets.Script.Objects.ObjectChangeType.attach:
                    if (!this.mMonsters.ContainsKey(o))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.monster, o));
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.detach:
                case global::Assets.Script.Objects.ObjectChangeType.remove:
                    if (this.mMonsters.ContainsKey(o))
                    {
                        this.mNeedFollow = false;
                        Destroy(this.mMonsters[o].gameObject);
                        this.mMonsters.Remove(o);
                        this.mNeedFollow = true;
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.clear:
                    if (this.mMonsters.Count > 0)
                    {
                        this.mNeedFollow = false;
                        // Destroy first, clear after the loop, for the same enumeration reason as
                        // the mHWs case.
                        foreach (object key in this.mMonsters.Keys)
                        {
                            Destroy(this.mMonsters[key].gameObject);
                        }
                        this.mMonsters.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same rules as OnHideWeaponsChanged, for NPC markers.
        /// </summary>
        private void OnNpcsChanged(global::Assets.Script.Objects.ObjectChangeType t, int k, Npc o)
        {
            switch (t)
            {
                case global::Assets.Script.Objects.ObjectChangeType.attach:
                    if (!this.mNpcs.ContainsKey(o))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.npc, o));
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.detach:
                case global::Assets.Script.Objects.ObjectChangeType.remove:
                    if (this.mNpcs.ContainsKey(o))
                    {
                        this.mNeedFollow = false;
                        Destroy(this.mNpcs[o].gameObject);
                        this.mNpcs.Remove(o);
                        this.mNeedFollow = true;
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.clear:
                    if (this.mNpcs.Count > 0)
                    {
                        this.mNeedFollow = false;
                        foreach (object key in this.mNpcs.Keys)
                        {
                            Destroy(this.mNpcs[key].gameObject);
                        }
                        this.mNpcs.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same rules as OnHideWeaponsChanged, for player markers.
        /// </summary>
        private void OnPlayersChanged(global::Assets.Script.Objects.ObjectChangeType t, string k, Player o)
        {
            switch (t)
            {
                case global::Assets.Script.Objects.ObjectChangeType.attach:
                    if (!this.mPlayers.ContainsKey(o))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.player, o));
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.detach:
                case global::Assets.Script.Objects.ObjectChangeType.remove:
                    if (this.mPlayers.ContainsKey(o))
                    {
                        this.mNeedFollow = false;
                        Destroy(this.mPlayers[o].gameObject);
                        this.mPlayers.Remove(o);
                        this.mNeedFollow = true;
                    }
                    break;

                case global::Assets.Script.Objects.ObjectChangeType.clear:
                    if (this.mPlayers.Count > 0)
                    {
                        this.mNeedFollow = false;
                        foreach (object key in this.mPlayers.Keys)
                        {
                            Destroy(this.mPlayers[key].gameObject);
                        }
                        this.mPlayers.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds a marker for a transfer point the scene model reports, unless one is already
        /// stored.
        /// </summary>
        private void OnTransPointEntered(SceneTransPoint obj)
        {
            if (!this.mTransPoints.ContainsKey(obj))
            {
               this.StartCoroutine(this.DoAddSceneObj(MapObjectType.tp, obj));
            }
        }

        /// <summary>
        /// Runs as a coroutine so it can wait frames for the panel and for scene loading before
        /// building anything.
        /// </summary>
        private IEnumerator Start()
        {
            UIPanel panel = base.GetComponent<UIPanel>();
            // Polls once per frame until a UIPanel is on this game object.
            while (null == panel)
            {
                panel = base.GetComponent<UIPanel>();
                yield return 0;
            }
            // Markers move every frame, so the panel must not treat its widgets as static.
            panel.widgetsAreStatic = false;
            global::Assets.Script.Logic.Models.InSceneLogicModel sceneModel = global::Assets.Script.Logic.Models.InSceneLogicModel.Inst;
            // Without a scene model nothing is built and mNeedFollow stays false, leaving an empty
            // view.
            if (null != sceneModel)
            {
                // Scene data such as Grounds and SceneEdge is read only after loading finishes.
                while (sceneModel.Loading)
                {
                    yield return 0;
                }
                // A scene without ground data gets no minimap: the view stops its coroutines and
                // destroys itself.
                if (sceneModel.Grounds == null)
                {
                    this.StopAllCoroutines();
                    Destroy(base.gameObject);
                    yield break;
                }
                this.mSceneType = sceneModel.SceneType;
                this.mSceneSize.x = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(sceneModel.SceneEdge.size.x);
                // The y size is taken as an absolute value so the ratio divisor is positive even
                // when SceneEdge's height is negative.
                this.mSceneSize.y = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(Mathf.Abs(sceneModel.SceneEdge.size.y));
                // If either dimension is under 3000x1800 pixels, 地图 is just 背景's size; otherwise
                // each side grows by its own ratio. Example: 背景 300x180 and a 6000x2700 scene give
                // 地图 600x270; a 2400x3600 scene gives 300x180.
                float widthScale = this.mSceneSize.x / 3000f;
                float heightScale = this.mSceneSize.y / 1800f;
                if ((widthScale < 1f) || (heightScale < 1f))
                {
                    this.地图.width = this.背景.width;
                    this.地图.height = this.背景.height;
                }
                else
                {
                    this.地图.width = (int) (this.背景.width * widthScale);
                    this.地图.height = (int) (this.背景.height * heightScale);
                }
                // Grounds are queued before anything else so the static map is drawn first.
                for (int i = 0; i < sceneModel.Grounds.Length; i++)
                {
                    this.StartCoroutine(this.DoAddSceneObj(MapObjectType.ground, sceneModel.Grounds[i]));
                }
                // Creates the local player marker and centres 地图 on it; this also starts
                // DoFollowMe.
                this.StartCoroutine(this.DoCreateLocalPlayer());
                sceneModel.OnTransPointEnter += new global::Assets.Script.Logic.Models.InSceneLogicModel.TPEventHandler(this.OnTransPointEntered);
                // Only active 关卡传送阵 entries are shown now; inactive ones can arrive later through
                // OnTransPointEntered. Every 场景传送阵 entry is shown.
                for (int i = 0; i < sceneModel.关卡传送阵.Count; i++)
                {
                    if (sceneModel.关卡传送阵[i].gameObject.activeSelf)
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.tp, sceneModel.关卡传送阵[i]));
                    }
                }
                for (int i = 0; i < sceneModel.场景传送阵.Count; i++)
                {
                    this.StartCoroutine(this.DoAddSceneObj(MapObjectType.tp, sceneModel.场景传送阵[i]));
                }
                PlayerManager playerManager = global::Assets.Script.Tools.AutoSingleT<PlayerManager>.Inst;
                MonsterManager monsterManager = global::Assets.Script.Tools.AutoSingleT<MonsterManager>.Inst;
                NpcManager npcManager = global::Assets.Script.Tools.AutoSingleT<NpcManager>.Inst;
                global::Assets.Script.Objects.Movables.HideWeaponManager hwManager = global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Movables.HideWeaponManager>.Inst;
                // Each manager is subscribed before its current objects are listed, so an object
                // attached later arrives by event; overlaps are filtered by the dictionary checks
                // and AddMarker.
                playerManager.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.PlayerManager, global::Assets.Script.Objects.Characters.Player, string>.EventHandler(this.OnPlayersChanged);
                // Objects the manager holds but has not attached are skipped here and wait for an
                // attach event.
                Player[] players = playerManager.AllObjs;
                for (int i = 0; i < players.Length; i++)
                {
                    if (playerManager.Attached(players[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.player, players[i]));
                    }
                }
                monsterManager.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.MonsterManager, global::Assets.Script.Objects.Characters.Monster, string>.EventHandler(this.OnMonstersChanged);
                Monster[] monsters = monsterManager.AllObjs;
                for (int i = 0; i < monsters.Length; i++)
                {
                    if (monsterManager.Attached(monsters[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.monster, monsters[i]));
                    }
                }
                npcManager.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.NpcManager, global::Assets.Script.Objects.Characters.Npc, int>.EventHandler(this.OnNpcsChanged);
                Npc[] npcs = npcManager.AllObjs;
                for (int i = 0; i < npcs.Length; i++)
                {
                    if (npcManager.Attached(npcs[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.npc, npcs[i]));
                    }
                }
                hwManager.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Movables.HideWeaponManager, global::Assets.Script.Objects.Movables.HideWeaponObject, string>.EventHandler(this.OnHideWeaponsChanged);
                global::Assets.Script.Objects.Movables.HideWeaponObject[] hws = hwManager.AllObjs;
                for (int i = 0; i < hws.Length; i++)
                {
                    if (hwManager.Attached(hws[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.hw, hws[i]));
                    }
                }
                // Lets Update start moving markers; until now it did nothing.
                this.mNeedFollow = true;
            }
        }

        /// <summary>
        /// Repositions player, monster and mHWs markers from their controllers each frame while
        /// mNeedFollow is set; NPC, transfer point, ground and wall markers are not touched here.
        /// </summary>
        private void Update()
        {
            if (this.mNeedFollow)
            {
                foreach (object key in this.mPlayers.Keys)
                {
                    Player player = key as Player;
                    // Entries whose Controller is missing or destroyed keep their last position.
                    if ((player != null) && !(null == player.Controller))
                    {
                        UIWidget widget = this.mPlayers[player];
                        Vector3 localPosition = player.CtrlTrans.localPosition;
                        float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
                        float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
                        float posY = this.地图.height * posYRatio;
                        float posX = this.地图.width * posXRatio;
                        // With the TopLeft pivot, adding the widget height puts the sprite's
                        // bottom-left corner on the object's point; unlike the local player, no
                        // 0.5 x shift is applied.
                        widget.transform.localPosition = new Vector3(posX, posY + widget.height);
                    }
                }
                foreach (object key in this.mMonsters.Keys)
                {
                    Monster monster = key as Monster;
                    if ((monster != null) && !(null == monster.Controller))
                    {
                        UIWidget widget = this.mMonsters[monster];
                        Vector3 localPosition = monster.CtrlTrans.localPosition;
                        float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
                        float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
                        float posY = this.地图.height * posYRatio;
                        float posX = this.地图.width * posXRatio;
                        widget.transform.localPosition = new Vector3(posX, posY + widget.height);
                    }
                }
                foreach (object key in this.mHWs.Keys)
                {
                    HideWeaponObject hw = key as HideWeaponObject;
                    if ((hw != null) && !(null == hw.Controller))
                    {
                        UIWidget widget = this.mHWs[hw];
                        Vector3 localPosition = hw.CtrlTrans.localPosition;
                        float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
                        float posXRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
                        float posY = this.地图.height * posYRatio;
                        float posX = this.地图.width * posXRatio;
                        widget.transform.localPosition = new Vector3(posX, posY + widget.height);
                    }
                }
            }
        }
    }
}
