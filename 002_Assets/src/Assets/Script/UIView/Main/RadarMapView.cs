namespace Assets.Script.UIView.Main
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Assets.Script.Objects;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Objects.Movables;

    public class RadarMapView : MonoBehaviour
    {
        public const short ContentPixelHeight = 0x708;
        public const short ContentPixelWidth = 0xbb8;
        public UISprite 背景;
        public UIWidget 地图;
        private Dictionary<object, UIWidget> mHWs = new Dictionary<object, UIWidget>();
        private Dictionary<object, UIWidget> mMonsters = new Dictionary<object, UIWidget>();
        private Dictionary<object, UIWidget> mNpcs = new Dictionary<object, UIWidget>();
        private bool mNeedFollow;
        private UIWidget mLocalPlayer;
        private Vector2 mSceneSize = Vector2.zero;
        private global::Assets.Script.LuaSupport.LuaDataTable.场景类型 mSceneType = global::Assets.Script.LuaSupport.LuaDataTable.场景类型.max;
        private Dictionary<object, UIWidget> mPlayers = new Dictionary<object, UIWidget>();
        private Queue<object> mWaitGrounds = new Queue<object>();
        private Queue<object> mWaitHWs = new Queue<object>();
        private Queue<object> mWaitMonsters = new Queue<object>();
        private Queue<object> mWaitNpcs = new Queue<object>();
        private Queue<object> mWaitPlayers = new Queue<object>();
        private Queue<object> mWaitTransPoints = new Queue<object>();
        private Queue<object> mWaitWalls = new Queue<object>();
        private Dictionary<object, UIWidget> mTransPoints = new Dictionary<object, UIWidget>();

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
            if (this.mWaitGrounds.Count > 0)
            {
                obj = this.mWaitGrounds.Dequeue();
                while (obj != null)
                {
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

        private IEnumerator DoCreateGround(Rect obj)
        {
            float posYRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.y) / this.mSceneSize.y;
            float minRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.x) / this.mSceneSize.x;
            float maxRatio = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.width) / this.mSceneSize.x;
            float num4 = this.地图.height * posYRatio;
            float num5 = this.地图.width * minRatio;
            float num6 = this.地图.width * maxRatio;
            int width = (int) (num6 - num5);
            if (width <= 2)
            {
                width = 3;
            }
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "地面", null, UIBasicSprite.Type.Sliced, width, 2);
            yield return 0;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 3;
            sp.transform.localPosition = new Vector3(num5, num4);
        }

        private IEnumerator DoCreateWall(Rect obj)
        {
            float num = this.地图.height * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.y) / this.mSceneSize.y);
            float num2 = this.地图.height * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.height) / this.mSceneSize.y);
            float num3 = this.地图.width * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.x) / this.mSceneSize.x);
            float num4 = this.地图.width * (global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(obj.width) / this.mSceneSize.x);
            int width = (int) Mathf.Abs(num4 - num3);
            if (width <= 2)
            {
                width = 3;
            }
            int height = (int) Mathf.Abs(num2 - num);
            if (height <= 2)
            {
                height = 3;
            }
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "阻挡", null, UIBasicSprite.Type.Simple, width, height);
            yield return 0;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 4;
            sp.transform.localPosition = new Vector3(Mathf.Min(num3, num4), Mathf.Max(num, num2));
        }

        private IEnumerator DoCreateHW(HideWeaponObject obj)
        {
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "暗器敌", null, UIBasicSprite.Type.Simple, 0, 0);
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 10;
            this.mNeedFollow = false;
            yield return 0;
            if (this.mHWs.ContainsKey(obj) || !global::Assets.Script.Tools.AutoSingleT<HideWeaponManager>.Inst.Attached(obj))
            {
                Destroy(sp.gameObject);
            }
            else
            {
                this.mHWs.Add(obj, sp);
            }
            this.mNeedFollow = true;
        }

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
            float num = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
            float num2 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x - 0.5f) / this.mSceneSize.x;
            float num3 = this.地图.height * num;
            float num4 = this.地图.width * num2;
            Vector2 vector2 = new Vector2(((float) this.背景.width) * 0.5f - num4, -((float) this.背景.height) * 0.5f - num3);
            Vector2 centerPos = new Vector2(-vector2.x + (((float) this.背景.width) * 0.5f), -vector2.y - (((float) this.背景.height) * 0.5f));
            this.mLocalPlayer.transform.localPosition = new Vector3(centerPos.x, centerPos.y + this.mLocalPlayer.height);
            if (vector2.x > 0f)
            {
                vector2.x = 0f;
            }
            if (vector2.x < (((float) this.背景.width) - ((float) this.地图.width)))
            {
                vector2.x = ((float) this.背景.width) - ((float) this.地图.width);
            }
            if (vector2.y < 0f)
            {
                vector2.y = 0f;
            }
            if (vector2.y > (((float) this.地图.height) - ((float) this.背景.height)))
            {
                vector2.y = ((float) this.地图.height) - ((float) this.背景.height);
            }
            this.地图.transform.localPosition = vector2;
            this.StartCoroutine("DoFollowMe");
        }

        private IEnumerator DoCreateMonster(Monster obj)
        {
            UISprite sp = null;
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
            if (this.mMonsters.ContainsKey(obj) || !global::Assets.Script.Tools.AutoSingleT<MonsterManager>.Inst.Attached(obj))
            {
                Destroy(sp.gameObject);
            }
            else
            {
                this.mMonsters.Add(obj, sp);
            }
            this.mNeedFollow = true;
        }

        private IEnumerator DoCreateNpc(Npc obj)
        {
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "NPC", null, UIBasicSprite.Type.Simple, 0, 0);
            this.mNeedFollow = false;
            yield return 0;
            Vector3 localPosition = obj.CtrlTrans.localPosition;
            float num = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
            float num2 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
            float num3 = this.地图.height * num;
            float num4 = this.地图.width * num2;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 6;
            sp.transform.localPosition = new Vector3(num4 - (((float) sp.width) * 0.5f), num3 + (((float) sp.height) * 0.6f));
            this.mNpcs.Add(obj, sp);
            this.mNeedFollow = true;
        }

        private IEnumerator DoCreatePlayer(Player obj)
        {
            UISprite sp = null;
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
                if (this.mPlayers.ContainsKey(obj) || !global::Assets.Script.Tools.AutoSingleT<PlayerManager>.Inst.Attached(obj))
                {
                    Destroy(sp.gameObject);
                }
                else
                {
                    this.mPlayers.Add(obj, sp);
                }
                this.mNeedFollow = true;
            }
        }

        private IEnumerator DoCreateTP(SceneTransPoint obj)
        {
            UISprite sp = global::Assets.Script.UIHlp.SharedUIViewData.AddUISprite(this.地图.gameObject, global::Assets.Script.UIHlp.UI图包类型.UI_主界面通用, "传送阵", null, UIBasicSprite.Type.Simple, 0, 0);
            this.mNeedFollow = false;
            yield return 0;
            Vector3 localPosition = obj.transform.localPosition;
            float num = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
            float num2 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
            float num3 = this.地图.height * num;
            float num4 = this.地图.width * num2;
            sp.pivot = UIWidget.Pivot.TopLeft;
            sp.depth = 5;
            sp.transform.localPosition = new Vector3(num4 - (((float) sp.width) * 0.5f), num3 + (((float) sp.height) * 0.5f));
            this.mTransPoints.Add(obj, sp);
            this.mNeedFollow = true;
        }

        private IEnumerator DoFollowMe()
        {
            Transform trans = global::Assets.Script.Objects.Characters.LocalPlayer.Inst.CtrlTrans;
            while (null != this.mLocalPlayer)
            {
                yield return 10;
                Vector3 localPosition = trans.localPosition;
                float num = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
                float num2 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x - 0.5f) / this.mSceneSize.x;
                float num3 = this.地图.height * num;
                float num4 = this.地图.width * num2;
                Vector2 vector2 = new Vector2(((float) this.背景.width) * 0.5f - num4, -((float) this.背景.height) * 0.5f - num3);
                Vector2 centerPos = new Vector2(-vector2.x + (((float) this.背景.width) * 0.5f), -vector2.y - (((float) this.背景.height) * 0.5f));
                this.mLocalPlayer.transform.localPosition = new Vector3(centerPos.x, centerPos.y + this.mLocalPlayer.height);
                if (vector2.x > 0f)
                {
                    vector2.x = 0f;
                }
                if (vector2.x < (((float) this.背景.width) - ((float) this.地图.width)))
                {
                    vector2.x = ((float) this.背景.width) - ((float) this.地图.width);
                }
                if (vector2.y < 0f)
                {
                    vector2.y = 0f;
                }
                if (vector2.y > (((float) this.地图.height) - ((float) this.背景.height)))
                {
                    vector2.y = ((float) this.地图.height) - ((float) this.背景.height);
                }
                this.地图.transform.localPosition = vector2;
            }
        }

        private void OnDestroy()
        {
            this.StopAllCoroutines();
            if (null != global::Assets.Script.Logic.Models.InSceneLogicModel.Inst)
            {
                global::Assets.Script.Logic.Models.InSceneLogicModel.Inst.OnTransPointEnter -= new global::Assets.Script.Logic.Models.InSceneLogicModel.TPEventHandler(this.OnTransPointEntered);
            }
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Characters.PlayerManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.PlayerManager, global::Assets.Script.Objects.Characters.Player, string>.EventHandler(this.OnPlayersChanged);
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Characters.MonsterManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.MonsterManager, global::Assets.Script.Objects.Characters.Monster, string>.EventHandler(this.OnMonstersChanged);
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Characters.NpcManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.NpcManager, global::Assets.Script.Objects.Characters.Npc, int>.EventHandler(this.OnNpcsChanged);
            global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Movables.HideWeaponManager>.Inst.OnObjectChanged -= new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Movables.HideWeaponManager, global::Assets.Script.Objects.Movables.HideWeaponObject, string>.EventHandler(this.OnHideWeaponsChanged);
        }

        private void OnHideWeaponsChanged(global::Assets.Script.Objects.ObjectChangeType t, string k, HideWeaponObject o)
        {
            switch (t)
            {
                case global::Assets.Script.Objects.ObjectChangeType.attach:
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
                        foreach (object x in this.mHWs.Keys)
                        {
                            Destroy(this.mHWs[x].gameObject);
                        }
                        this.mHWs.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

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
                        foreach (object x in this.mMonsters.Keys)
                        {
                            Destroy(this.mMonsters[x].gameObject);
                        }
                        this.mMonsters.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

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
                        foreach (object x in this.mNpcs.Keys)
                        {
                            Destroy(this.mNpcs[x].gameObject);
                        }
                        this.mNpcs.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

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
                        foreach (object x in this.mPlayers.Keys)
                        {
                            Destroy(this.mPlayers[x].gameObject);
                        }
                        this.mPlayers.Clear();
                        this.mNeedFollow = true;
                    }
                    break;
            }
        }

        private void OnTransPointEntered(SceneTransPoint obj)
        {
            if (!this.mTransPoints.ContainsKey(obj))
            {
               this.StartCoroutine(this.DoAddSceneObj(MapObjectType.tp, obj));
            }
        }

        private IEnumerator Start()
        {
            UIPanel component = base.GetComponent<UIPanel>();
            while (null == component)
            {
                component = base.GetComponent<UIPanel>();
                yield return 0;
            }
            component.widgetsAreStatic = false;
            global::Assets.Script.Logic.Models.InSceneLogicModel inst = global::Assets.Script.Logic.Models.InSceneLogicModel.Inst;
            if (null != inst)
            {
                while (inst.Loading)
                {
                    yield return 0;
                }
                if (inst.Grounds == null)
                {
                    this.StopAllCoroutines();
                    Destroy(base.gameObject);
                    yield break;
                }
                this.mSceneType = inst.SceneType;
                this.mSceneSize.x = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(inst.SceneEdge.size.x);
                this.mSceneSize.y = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(Mathf.Abs(inst.SceneEdge.size.y));
                float num = this.mSceneSize.x / 3000f;
                float num2 = this.mSceneSize.y / 1800f;
                if ((num < 1f) || (num2 < 1f))
                {
                    this.地图.width = this.背景.width;
                    this.地图.height = this.背景.height;
                }
                else
                {
                    this.地图.width = (int) (((float) this.背景.width) * num);
                    this.地图.height = (int) (((float) this.背景.height) * num2);
                }
                for (int i = 0; i < inst.Grounds.Length; i++)
                {
                    this.StartCoroutine(this.DoAddSceneObj(MapObjectType.ground, inst.Grounds[i]));
                }
                this.StartCoroutine(this.DoCreateLocalPlayer());
                inst.OnTransPointEnter += new global::Assets.Script.Logic.Models.InSceneLogicModel.TPEventHandler(this.OnTransPointEntered);
                for (int i = 0; i < inst.关卡传送阵.Count; i++)
                {
                    if (inst.关卡传送阵[i].gameObject.activeSelf)
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.tp, inst.关卡传送阵[i]));
                    }
                }
                for (int i = 0; i < inst.场景传送阵.Count; i++)
                {
                    this.StartCoroutine(this.DoAddSceneObj(MapObjectType.tp, inst.场景传送阵[i]));
                }
                PlayerManager manager = global::Assets.Script.Tools.AutoSingleT<PlayerManager>.Inst;
                MonsterManager manager2 = global::Assets.Script.Tools.AutoSingleT<MonsterManager>.Inst;
                NpcManager manager3 = global::Assets.Script.Tools.AutoSingleT<NpcManager>.Inst;
                global::Assets.Script.Objects.Movables.HideWeaponManager manager4 = global::Assets.Script.Tools.AutoSingleT<global::Assets.Script.Objects.Movables.HideWeaponManager>.Inst;
                manager.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.PlayerManager, global::Assets.Script.Objects.Characters.Player, string>.EventHandler(this.OnPlayersChanged);
                Player[] allObjs = manager.AllObjs;
                for (int i = 0; i < allObjs.Length; i++)
                {
                    if (manager.Attached(allObjs[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.player, allObjs[i]));
                    }
                }
                manager2.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.MonsterManager, global::Assets.Script.Objects.Characters.Monster, string>.EventHandler(this.OnMonstersChanged);
                Monster[] monsterArray = manager2.AllObjs;
                for (int i = 0; i < monsterArray.Length; i++)
                {
                    if (manager2.Attached(monsterArray[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.monster, monsterArray[i]));
                    }
                }
                manager3.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Characters.NpcManager, global::Assets.Script.Objects.Characters.Npc, int>.EventHandler(this.OnNpcsChanged);
                Npc[] localArray = manager3.AllObjs;
                for (int i = 0; i < localArray.Length; i++)
                {
                    if (manager3.Attached(localArray[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.npc, localArray[i]));
                    }
                }
                manager4.OnObjectChanged += new global::Assets.Script.Objects.ObjectManager<global::Assets.Script.Objects.Movables.HideWeaponManager, global::Assets.Script.Objects.Movables.HideWeaponObject, string>.EventHandler(this.OnHideWeaponsChanged);
                global::Assets.Script.Objects.Movables.HideWeaponObject[] objectArray3 = manager4.AllObjs;
                for (int i = 0; i < objectArray3.Length; i++)
                {
                    if (manager4.Attached(objectArray3[i]))
                    {
                        this.StartCoroutine(this.DoAddSceneObj(MapObjectType.hw, objectArray3[i]));
                    }
                }
                this.mNeedFollow = true;
            }
        }

        private void Update()
        {
            if (this.mNeedFollow)
            {
                using (Dictionary<object, UIWidget>.KeyCollection.Enumerator enumerator = this.mPlayers.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Player current = enumerator.Current as Player;
                        if ((current != null) && !(null == current.Controller))
                        {
                            UIWidget widget = this.mPlayers[current];
                            Vector3 localPosition = current.CtrlTrans.localPosition;
                            float num = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.y) / this.mSceneSize.y;
                            float num2 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(localPosition.x) / this.mSceneSize.x;
                            float num3 = this.地图.height * num;
                            float num4 = this.地图.width * num2;
                            widget.transform.localPosition = new Vector3(num4, num3 + widget.height);
                        }
                    }
                }
                using (Dictionary<object, UIWidget>.KeyCollection.Enumerator enumerator2 = this.mMonsters.Keys.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        Monster current = enumerator2.Current as Monster;
                        if ((current != null) && !(null == current.Controller))
                        {
                            UIWidget widget2 = this.mMonsters[current];
                            Vector3 vector2 = current.CtrlTrans.localPosition;
                            float num5 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(vector2.y) / this.mSceneSize.y;
                            float num6 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(vector2.x) / this.mSceneSize.x;
                            float num7 = this.地图.height * num5;
                            float num8 = this.地图.width * num6;
                            widget2.transform.localPosition = new Vector3(num8, num7 + widget2.height);
                        }
                    }
                }
                using (Dictionary<object, UIWidget>.KeyCollection.Enumerator enumerator3 = this.mHWs.Keys.GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        HideWeaponObject current = enumerator3.Current as HideWeaponObject;
                        if ((current != null) && !(null == current.Controller))
                        {
                            UIWidget widget3 = this.mHWs[current];
                            Vector3 vector3 = current.CtrlTrans.localPosition;
                            float num9 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(vector3.y) / this.mSceneSize.y;
                            float num10 = global::Assets.Script.Shared.SharedGlobalParams.U3DUnit2Pixel(vector3.x) / this.mSceneSize.x;
                            float num11 = this.地图.height * num9;
                            float num12 = this.地图.width * num10;
                            widget3.transform.localPosition = new Vector3(num12, num11 + widget3.height);
                        }
                    }
                }
            }
        }
    }
}
