/*
 * Builds a 2D world-map scene from a binary map file, then hands it to the attached scene logic
 * module and destroys itself. Start waits for the loading UI to fade in, looks up the scene,
 * creates a root object, and chains into LoadMap2DPublicRes. That routine frees unused assets,
 * sets up the camera, loads controller templates if asked, parses the map data through
 * ReadMapDatas, and reads the monster and chapter mapper tables. Each stage bumps counters that
 * FixedUpdate turns into a 0–1 Progress and Update pushes to the loading screen. OnLoadOvered
 * releases resources, waits for the loading UI to finish, notifies the logic module and removes
 * the loader.
 */
#region Using Libraries

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.Tools.Internal;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.Shared;
using Assets.Script.Objects;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.U3DGUI;
using Assets.Script.UIHlp;

using UnityEngine;

#endregion

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 2D地图场景异步载入器
    /// (制作大世界场景)
    /// @ 大世界地图
    /// @ 大世界精灵
    /// @ 大世界怪物
    /// @ 副本怪物
    /// </summary>
    public class AsyncMap2DLoader : MonoBehaviour
    {
        #region Inner Class and Type define
        /// <summary>
        /// 当前文件版本
        /// </summary>
        public const UInt16 Map2DDataFileVersion = 2;
        #endregion

        #region Public Field
        public static UInt16 NowDataFileVersion = Map2DDataFileVersion;

        /// <summary>
        /// 主界面中使用的特效列表
        /// </summary>
        public static List<String> MainSceneUsedEffect = new List<String>() 
        { 
            "升级",
            "状态名冒字",
            "经验图片字" 
        };

        /// <summary>
        /// 场景逻辑模块的接口实例
        /// </summary>
        public IAsyncMap2DLoaderLogic 场景逻辑模块;

        /// <summary>
        /// 章节场景ID,-1时是异常状态
        /// </summary>
        public int 场景ID = -1;

        /// <summary>
        /// 场景的总进度
        /// 确保一定是 0 ~ 1 的值
        /// </summary>
        public double Progress = 0;
        #endregion

        #region Private Field

        /// <summary>
        /// 共享世界材质
        /// </summary>
        private static Material SharedMaterial = null;

        /// <summary>
        /// 场景实际尺寸,由编辑器工具写入
        /// </summary>
        private Vector2 mSceneSize = Vector2.zero;

        /// <summary>
        /// 远景图原始尺寸,由编辑器工具写入
        /// </summary>
        private Vector2 mFarImageSize = Vector2.zero;

        /// <summary>
        /// 远景图文件名称
        /// </summary>
        private String mFarImageFile = String.Empty;

        /// <summary>
        /// 远景图文件装配空间
        /// </summary>
        private Rect mFarImageSpace = new Rect(0, 0, 0, 0);

        /// <summary>
        /// 图片总字节长度
        /// </summary>
        private long mImageSize = 0;

        /// <summary>
        /// 已经加载的图片字节长度
        /// </summary>
        private long mLoadedImgSize = 0;

        /// <summary>
        /// 地图方块数量
        /// </summary>
        private Int16 mBlockCount = 0;
        /// <summary>
        /// 已经加载的地图方块数量
        /// </summary>
        private Int16 mLoadedBlockCount = 0;

        /// <summary>
        /// 世界怪出生点列表
        /// </summary>
        private List<Map2DBPBlock> mBornPoints = new List<Map2DBPBlock>();

        /// <summary>
        /// 地面空间列表
        /// </summary>
        private List<Rect> mGroundList = new List<Rect>();

        /// <summary>
        /// 目标怪物数量
        /// </summary>
        private Int16 mEnemyCount = 0;
        /// <summary>
        /// 控制器块文件数量
        /// </summary>
        private Int16 mCtrlsCount = 0;
        /// <summary>
        /// 已载入控制器块文件数量
        /// </summary>
        private Int16 mLoadedCtrlCount = 0;
        /// <summary>
        /// 已载入控制器块数量
        /// </summary>
        private Int16 mLoadedCtrlsCount = 0;

        /// <summary>
        /// 地图数据文件.
        /// 下载.
        /// </summary>
        private WWW mMapDataFile = null;

        /// <summary>
        /// 场景图片深度偏移
        /// </summary>
        private float mNowImageDepth = 20f;
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Entry coroutine. 场景逻辑模块 and 场景ID must be assigned before this runs: the module is
        /// dereferenced without a check once the scene row is found.
        /// </summary>
        private IEnumerator Start()
        {
            // The material is static, so it is created only on the first load and then reused by
            // every later loader and every sprite it creates.
            if (null == SharedMaterial)
            {
                SharedMaterial = new Material(Shader.Find("Sprites/Default"));
                // Unity's standard Geometry queue is 2000, so sprites using this material are
                // queued to draw before ordinary opaque geometry.
                SharedMaterial.renderQueue = 1900;
            }

            // 等待所有界面的淡入
            if (null != LoadingSceneUIView.Inst)
            {
                // The heavy loading below only starts after the loading screen has had its full
                // fade-in time.
                yield return new WaitForSeconds(LoadingSceneUIView.Inst.淡入时间);
            }

            // An unknown 场景ID returns null. The loader then removes itself, waits one fixed step
            // so the deferred Destroy can take effect, and stops without building anything.
            SceneLuaTable.ValDesc data = SceneLuaTable.Inst[场景ID];
            if (null == data)
            {
                Destroy(gameObject);
                yield return new WaitForFixedUpdate();
                yield break;
            }

            // The root is named after the scene row, and every camera, map and collider object
            // created later is parented under it.
            GameObject rootObj = new GameObject(data.Name);
            场景逻辑模块.SceneRoot = rootObj.transform;

            // Not yielded: Start ends here while the rest of the load runs as its own coroutine on
            // this component.
            StartCoroutine(LoadMap2DPublicRes());
        }

        /// <summary>
        /// Runs the load stages in a fixed order: asset cleanup, camera, controller templates, map
        /// data, then mapper tables. Completion follows only after all of them have finished.
        /// </summary>
        private IEnumerator LoadMap2DPublicRes()
        {
            // 卸载资源是程序中耗时最多的模块消耗占总时间的60%
            // 尽量后置卸载资源调用区后台记载才不会卡顿
            AsyncOperation unloadAsyncOP = Resources.UnloadUnusedAssets();
            // Leaves the loop only when the operation reports done and its progress has reached at
            // least 0.9; until then it yields one frame at a time.
            while (!unloadAsyncOP.isDone || unloadAsyncOP.progress < 0.9F)
            {
                yield return 0;
            }

            // Collects managed garbage once the unused engine assets are released, before new
            // scene objects are allocated.
            GC.Collect();

            // The camera comes from a Resources prefab, and the same prefab is instantiated for
            // every scene.
            GameObject camAsset = Resources.Load("PrefabObject/Map2DMainCamera") as GameObject;
            GameObject camObj = Instantiate(camAsset) as GameObject;
            // When the module reports no main camera, the AudioListener and GUILayer are removed
            // from the new camera.
            if (!场景逻辑模块.MainCamera)
            {
                AudioListener lisner = camObj.GetComponent<AudioListener>();
                if (null != lisner)
                {
                    Destroy(lisner);
                }
                GUILayer layer = camObj.GetComponent<GUILayer>();
                if (null != layer)
                {
                    Destroy(layer);
                }
            }
            camAsset = null;

            // Waits one frame after instantiation before renaming and reparenting the camera.
            yield return 0;
            camObj.name = "MainCamera";
            if (null != 场景逻辑模块)
            {
                // A local z of -20 keeps the camera in front of the scene images, which sit at
                // positive z after the depth offset is added.
                camObj.transform.parent = 场景逻辑模块.SceneRoot;
                camObj.transform.localPosition = new Vector3(0, 0, -20);
                // The camera controller must exist on the prefab; the next line reads its Camera
                // component without a null check.
                场景逻辑模块.CameraController = camObj.GetComponent<H2DCameraBoundsController>();

                Camera cam = 场景逻辑模块.CameraController.GetComponent<Camera>();

                // 摄像机控制器默认是关闭状态提高场景初始载入时的渲染效率
                场景逻辑模块.CameraController.gameObject.SetActive(false);

                // The Camera component stays enabled, but its GameObject is inactive until the
                // scene logic reactivates it.
                cam.enabled = true;  // 开启摄像机

                // RightDir is the camera's local right axis expressed in world space, captured
                // once here for other code to share.
                SharedGlobalParams.RightDir = cam.transform.TransformDirection(Vector3.right);
                
                // Controller templates are loaded before the map data, so ControllsTemplate is
                // filled before NPCs are spawned from the map file.
                if (场景逻辑模块.CreateCtrlsTemplate)
                {
                    yield return StartCoroutine(DoLoadCtrlsTemplate());
                }

                // Map parsing only runs when the logic module is present; the mapper tables and
                // completion step below run either way.
                yield return StartCoroutine(LoadMap2DDataFile());
            }

            // The mapper tables are read after the map data; their entries go to the logic module,
            // not into the scene hierarchy.
            yield return StartCoroutine(DoLoadTaskMapper());

            // Started rather than yielded, because the completion routine ends by destroying this
            // loader.
            StartCoroutine(OnLoadOvered());
        }

        /// <summary>
        /// 载入场景资源
        /// 载入地面方块等显示资源
        /// 载入角色和怪物
        /// 包括:
        /// 大世界原始地形
        /// 世界怪列表
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadMap2DDataFile()
        {
            // The file name is the scene ID plus an extension: 场景ID 12 loads "12.m2d" from the map
            // root.
            mMapDataFile = StreamAssetHelper.LoadAsset(StreamAssetRoot.MAP2D_ROOT, "" + 场景ID + ".m2d");

            // Yielding the WWW suspends the coroutine until the download finishes.
            yield return mMapDataFile;

            if (null != 场景逻辑模块)
            {            
                // Map2D is the parent for every tile sprite, collider and transfer point that
                // ReadMapDatas creates.
                场景逻辑模块.Map2D = new GameObject("Map2D");
                场景逻辑模块.Map2D.transform.parent = 场景逻辑模块.SceneRoot;
                场景逻辑模块.Map2D.transform.localPosition = Vector3.zero;

                // The UIPanel with depth -1 gives the map layer a panel at a lower depth than
                // panels with depth 0 or more.
                UIPanel pan = 场景逻辑模块.Map2D.AddComponent<UIPanel>();
                pan.depth = -1;
            }

            // mMapDataFile is kept alive here and only disposed in OnLoadOvered.
            yield return StartCoroutine(ReadMapDatas(mMapDataFile.bytes));
        }

        /// <summary>
        /// 识别并删除缓存的模板
        /// </summary>
        /// <param name="obj"></param>
        private void ClearTemplateRes(GameObject obj)
        {
            // Goes through each direct child and destroys every renderer and UITexture under it,
            // together with their materials. Each child is activated first so that
            // GetComponentsInChildren also finds inactive descendants.
            if (null != obj)
            {
                for (int i = 0; i < obj.transform.childCount; i++)
                {
                    Transform child = obj.transform.GetChild(i);
                    child.gameObject.SetActive(true);
                    Renderer[] children = child.GetComponentsInChildren<Renderer>();
                    for (int j = 0; j < children.Length; j++)
                    {
                        // Renderer.materials returns per-renderer instances, so each one is
                        // destroyed explicitly before the renderer itself.
                        Material[] mts = children[j].materials;
                        for (int k = 0; k < mts.Length; k++)
                        {
                            Destroy(mts[k]);
                        }
                        Destroy(children[j]);
                    }
                    // UITexture components are handled separately; a texture's material is
                    // destroyed only when one is assigned.
                    UITexture[] c = child.GetComponentsInChildren<UITexture>();
                    for (int j = 0; j < c.Length; j++)
                    {
                        if (null != c[j].material)
                        {
                            Destroy(c[j].material);
                        }
                        Destroy(c[j]);
                    }
                }
            }
        }

        /// <summary>
        /// 从缓存中读取场景
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private IEnumerator ReadMapDatas(Byte[] buffer)
        {
            // readIndex is a byte cursor shared by every section below; each section must consume
            // exactly its bytes, or all later reads land on the wrong offsets.
            int readIndex = 0;
            // BitConverter reads in the platform's byte order. Only version 1 is parsed; with any
            // other value nothing is read and the coroutine simply ends.
            int mapDataVers = BitConverter.ToUInt16(buffer, readIndex);
            readIndex += 2;

            // The fixed header is version(2) + image bytes(8) + block count(2) + enemy count(2) +
            // scene width(4) + scene height(4), so readIndex is 22 after it.
            if (mapDataVers == 1)
            {
                // mImageSize, mBlockCount and mEnemyCount are the totals that FixedUpdate divides
                // by when computing progress.
                mImageSize = BitConverter.ToInt64(buffer, readIndex); // 图片总字节长度
                readIndex += 8;
                mBlockCount = BitConverter.ToInt16(buffer, readIndex); // 地图方块数量
                readIndex += 2;
                mEnemyCount = BitConverter.ToInt16(buffer, readIndex); // 目标怪物数量
                readIndex += 2;
                mSceneSize.x = BitConverter.ToSingle(buffer, readIndex);
                readIndex += 4;
                mSceneSize.y = BitConverter.ToSingle(buffer, readIndex);
                readIndex += 4;

                // The four invisible walls below fence the scene rectangle, whose top-left corner
                // is at the origin with y growing downward into negative values.
                if (null != 场景逻辑模块)
                {
                    readIndex += 2;

                    // The controller receives the scene size as raw file units; the walls below
                    // use the same size converted by PixelUnit2U3D.
                    场景逻辑模块.CameraController.场景尺寸 = mSceneSize;

                    // 墙体包围盒
                    Vector2 sceneSize = new Vector2(
                        SharedGlobalParams.PixelUnit2U3D(mSceneSize.x),
                        SharedGlobalParams.PixelUnit2U3D(mSceneSize.y));

                    // Each wall is one unit thick and 20 deep on layer 11. Position and scale are
                    // set while the object has no parent, so they are world values that stay in
                    // place when it is reparented.
                    GameObject lEdge = new GameObject("Map2DAABBLeft");
                    BoxCollider leftBox = lEdge.AddComponent<BoxCollider>();
                    ++mLoadedBlockCount;
                    // Each wall yields one fixed step after it is counted, so FixedUpdate can
                    // refresh Progress between pieces.
                    yield return new WaitForFixedUpdate();
                    // Worked example for a converted size of (30, 10): left wall at (-0.5, -5)
                    // with scale (1, 10, 20), top at (15, 0.5), right at (30.5, -5), bottom at
                    // (15, -10.5).
                    lEdge.transform.localScale = new Vector3(1f, 1f * sceneSize.y, 20f);
                    lEdge.transform.localPosition = new Vector3(-.5f, -sceneSize.y / 2f, 0f);
                    lEdge.layer = 11;
                    lEdge.isStatic = true;
                    lEdge.transform.parent = 场景逻辑模块.Map2D.transform;

                    GameObject tEdge = new GameObject("Map2DAABBTop");
                    BoxCollider topBox = tEdge.AddComponent<BoxCollider>();
                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                    tEdge.name = "Map2DAABBTop";
                    tEdge.transform.localScale = new Vector3(1f * sceneSize.x, 1f, 20f);
                    tEdge.transform.localPosition = new Vector3(sceneSize.x / 2f, .5f, 0f);
                    tEdge.layer = 11;
                    tEdge.isStatic = true;
                    tEdge.transform.parent = 场景逻辑模块.Map2D.transform;

                    GameObject rEdge = new GameObject("Map2DAABBRight");
                    BoxCollider rightBox = rEdge.AddComponent<BoxCollider>();
                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                    rEdge.transform.localScale = new Vector3(1f, 1f * sceneSize.y, 20f);
                    rEdge.transform.localPosition = new Vector3(sceneSize.x + .5f, -sceneSize.y / 2f, 0f);
                    rEdge.layer = 11;
                    rEdge.isStatic = true;
                    rEdge.transform.parent = 场景逻辑模块.Map2D.transform;

                    GameObject bEdge = new GameObject("Map2DAABBBottom");
                    BoxCollider bottomBox = bEdge.AddComponent<BoxCollider>();
                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                    bEdge.transform.localScale = new Vector3(1f * sceneSize.x, 1f, 20f);
                    bEdge.transform.localPosition = new Vector3(sceneSize.x / 2f, -sceneSize.y - .5f, 0f);
                    bEdge.layer = 11;
                    bEdge.isStatic = true;
                    bEdge.transform.parent = 场景逻辑模块.Map2D.transform;

                    // The controller gets the four wall colliders as its camera limits.
                    场景逻辑模块.CameraController.摄像机锁定左边界 = leftBox;
                    场景逻辑模块.CameraController.摄像机锁定右边界 = rightBox;
                    场景逻辑模块.CameraController.摄像机锁定上边界 = topBox;
                    场景逻辑模块.CameraController.摄像机锁定下边界 = bottomBox;

                    // The Rect's width and height hold the right and bottom coordinates, not
                    // sizes. In the 30×10 example it becomes x = 0, y = 0, width = 30, height =
                    // -10.
                    场景逻辑模块.SceneEdge = new Rect(
                        leftBox.bounds.max.x,
                        topBox.bounds.min.y,
                        rightBox.bounds.min.x,
                        bottomBox.bounds.max.y);
                }

                // texture holds the far image first, and later each packed image in turn; it is
                // reset to null after each use.
                Texture2D texture = null;

                // A far-image name length of 0 means there is no far image. In that case none of
                // its 24 bytes of rect and size data follow in the stream.
                ushort strLength = BitConverter.ToUInt16(buffer, readIndex); // 远景图文件名
                readIndex += 2;
                // 设置了远景文件名才载入
                if (strLength > 0)
                {
                    // The name is read as strLength bytes of UTF-8, followed by the margin rect
                    // (x, y, width, height) and the original image size, 4 bytes per float.
                    mFarImageFile = PlatformTools.BS2String_UTF8(buffer, readIndex, (int)strLength);
                    readIndex += strLength;
                    mFarImageSpace.x = BitConverter.ToSingle(buffer, readIndex);
                    readIndex += 4;
                    mFarImageSpace.y = BitConverter.ToSingle(buffer, readIndex);
                    readIndex += 4;
                    mFarImageSpace.width = BitConverter.ToSingle(buffer, readIndex);
                    readIndex += 4;
                    mFarImageSpace.height = BitConverter.ToSingle(buffer, readIndex);
                    readIndex += 4;
                    mFarImageSize.x = BitConverter.ToSingle(buffer, readIndex);
                    readIndex += 4;
                    mFarImageSize.y = BitConverter.ToSingle(buffer, readIndex);
                    readIndex += 4;

                    if (null != 场景逻辑模块)
                    {
                        // The controller gets the far image's size and border space together with
                        // the scene size it already received.
                        场景逻辑模块.CameraController.远景图尺寸 = mFarImageSize;
                        场景逻辑模块.CameraController.远景边界空白 = mFarImageSpace;
                    }

                    // Image files are loaded as asset bundles whose main asset is the texture.
                    WWW farImageRes = StreamAssetHelper.LoadAsset(StreamAssetRoot.TEXTURE_ROOT, "Map2D/" + mFarImageFile);
                    yield return farImageRes;
                    // On a failed load or an error string the far image is skipped with a log
                    // entry, and the parse continues with the next section.
                    AssetBundle ab = farImageRes.assetBundle;
                    if (null == farImageRes || null == ab)
                    {
                        Debug.LogError("远景图[" + mFarImageFile + "]载入失败！");
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(farImageRes.error))
                        {
                            Debug.LogError(farImageRes.error);
                        }
                        else
                        {
                            // The byte size of each image that loads successfully adds to
                            // mLoadedImgSize, which drives half of the overall progress.
                            mLoadedImgSize += farImageRes.size;

                            texture = ab.mainAsset as Texture2D;
                            GameObject imageObj = new GameObject();
                            SpriteRenderer spr = imageObj.AddComponent<SpriteRenderer>();
                            imageObj.name = "FarImage";
                            imageObj.isStatic = true;

                            if (null != 场景逻辑模块)
                            {
                                // The far image is parented to the camera controller rather than
                                // to Map2D, so it moves with the camera.
                                imageObj.transform.parent = 场景逻辑模块.CameraController.transform;
                            }
                            // The sprite always takes a fixed 1300×1000 region anchored at the
                            // texture's top-left (texture y starts at the bottom), with a centred
                            // pivot and 100 pixels per unit.
                            spr.sprite = Sprite.Create(texture, new Rect(0, texture.height - 1000, 1300f, 1000f),
                                new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(0f, 0f, 0f, 0f));
                            // The sprite and the renderer's GameObject are both named after the
                            // texture.
                            spr.sprite.name = spr.name = texture.name;
                            spr.sharedMaterial = SharedMaterial;
                            spr.sortingOrder = 0;

                            // A local z of 51 in front of the camera places the far image behind
                            // the map tiles, and its sorting order 0 is below the tiles' layer+1.
                            imageObj.transform.localPosition = new Vector3(0f, 0f, 51f);
                            imageObj.transform.localScale = new Vector3(1f, 1f, 1f);

                            texture = null;
                            // Unload(false) frees the bundle but keeps the texture that the sprite
                            // already uses.
                            ab.Unload(false);
                            farImageRes.Dispose();
                            farImageRes = null;

                            // The far image counts as one block; together with the four walls this
                            // gives the five extra blocks allowed for in FixedUpdate.
                            ++mLoadedBlockCount;
                        }
                    }
                }

                // count is reused as the element count of each list section that follows; each
                // count is a UInt16 read just before its list.
                UInt16 count = 0;

                // Bundles for packed images stay loaded until all packed items are built, then
                // they are released together.
                List<AssetBundle> imgPackerABList = new List<AssetBundle>();

                // 读取合包图片列表
                count = BitConverter.ToUInt16(buffer, readIndex);
                readIndex += 2;

                // Each packed item names one atlas image; PackerSpriteItem.Read advances readIndex
                // past the item's own fields, and the blocks that use its rect follow.
                for (int i = 0; i < count; i++)
                {
                    /**
                     * 图片集物件列表
                     * * 图片文件名称
                     * * 精灵方块列表
                     *   -> 方块 层级
                     *        位置
                     *        缩放比
                     */
                    PackerSpriteItem pakItem = PackerSpriteItem.Read(buffer, ref readIndex);

                    // texture is null at the start of every item because it is cleared at the end
                    // of each iteration, so each item loads its own image.
                    if (null == texture)
                    {
                        WWW imageRes = StreamAssetHelper.LoadAsset(StreamAssetRoot.TEXTURE_ROOT, "Map2D/" + pakItem.imgFileName);
                        yield return imageRes;
                        AssetBundle ab = imageRes.assetBundle;
                        if (null == imageRes || null == ab)
                        {
                            Debug.LogError("图片[" + pakItem.imgFileName + "]载入失败！");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(imageRes.error))
                            {
                                Debug.LogError(imageRes.error);
                            }
                            else
                            {
                                mLoadedImgSize += imageRes.size;

                                // The bundle goes into the list instead of being unloaded now,
                                // since sprites for this item are still being created from its
                                // texture.
                                imgPackerABList.Add(ab);

                                texture = ab.mainAsset as Texture2D;

                                imageRes.Dispose();
                                imageRes = null;
                            }
                        }
                    }

                    // Each block record takes 28 bytes: Int32 layer followed by six floats for
                    // position and scale.
                    UInt16 blockCount = BitConverter.ToUInt16(buffer, readIndex); // 方块数量
                    readIndex += 2;

                    // Block bytes are read even when the texture failed to load, which keeps the
                    // cursor aligned; sprites are created only when a texture exists.
                    for (int j = 0; j < blockCount; j++)
                    {
                        Vector3 pos = Vector3.zero;
                        Vector3 scale = Vector3.one;
                        Int32 layer = BitConverter.ToInt32(buffer, readIndex); // 方块层级
                        readIndex += 4;
                        pos.x = BitConverter.ToSingle(buffer, readIndex); // 方块位置 x
                        readIndex += 4;
                        pos.y = BitConverter.ToSingle(buffer, readIndex); // 方块位置 y
                        readIndex += 4;
                        pos.z = BitConverter.ToSingle(buffer, readIndex); // 方块位置 z
                        readIndex += 4;
                        scale.x = BitConverter.ToSingle(buffer, readIndex); // 缩放比 x
                        readIndex += 4;
                        scale.y = BitConverter.ToSingle(buffer, readIndex); // 缩放比 y
                        readIndex += 4;
                        scale.z = BitConverter.ToSingle(buffer, readIndex); // 缩放比 z
                        readIndex += 4;
                        // 靠原始法线坐标把方块捏在一起会呈现条纹效果
                        // 为了消除这样的问题需要制造一点重叠
                        // 所以在这个过程中方块大小乘系数1.002

                        if (null != texture)
                        {
                            GameObject imageObj = new GameObject();
                            SpriteRenderer spr = imageObj.AddComponent<SpriteRenderer>();
                            imageObj.name = pakItem.name;
                            imageObj.isStatic = true;

                            if (null != 场景逻辑模块)
                            {
                                imageObj.transform.parent = 场景逻辑模块.Map2D.transform;
                            }
                            // The item's rect, pivot and border select the atlas region, at 100
                            // pixels per unit.
                            spr.sprite = Sprite.Create(texture, pakItem.rect,
                                pakItem.pivot, 100, 0, SpriteMeshType.FullRect, pakItem.border);
                            spr.sprite.name = spr.name = texture.name + "/" + pakItem.name;
                            
                            // One fixed step passes per tile between creating the sprite and
                            // finishing its setup.
                            yield return new WaitForFixedUpdate();
                            spr.sharedMaterial = SharedMaterial;
                            // Sorting order is the file layer plus one, so layer 0 draws at 1,
                            // above the far image at 0.
                            spr.sortingOrder = layer + 1;
                            imageObj.transform.localScale = new Vector3(scale.x * 1.002f, scale.y * 1.002f, scale.z * 1.002f);
                            
                            scale.x *= SharedGlobalParams.PixelUnit2U3D(pakItem.rect.width);
                            scale.y *= SharedGlobalParams.PixelUnit2U3D(pakItem.rect.height);
                            
                            // mNowImageDepth (20) pushes every tile back: a block stored at z = 0
                            // ends up at local z = 20.
                            pos.z += mNowImageDepth;
                            imageObj.transform.localPosition = pos;

                            ++mLoadedBlockCount;
                        }
                    }

                    // Clears the texture so the next packed item loads its own image.
                    texture = null;
                }

                // All packed-image bundles are released here with Unload(false), after their
                // sprites exist.
                for (int i = 0; i < imgPackerABList.Count; i++)
                {
                    imgPackerABList[i].Unload(false);
                }

                // 读取独立物体列表
                count = BitConverter.ToUInt16(buffer, readIndex);
                readIndex += 2;

                // Each stand-alone image entry starts with a UInt16 name length. A length of 0
                // ends the entry with nothing else read; otherwise 36 more bytes follow the name.
                for (int i = 0; i < count; i++)
                {
                    strLength = BitConverter.ToUInt16(buffer, readIndex); // 图片文件名长度
                    readIndex += 2;
                    // 设置了文件名才载入
                    if (strLength > 0)
                    {
                        // Layout after the name: Int32 layer, then three position floats, three
                        // scale floats and two size floats.
                        string imageFile = PlatformTools.BS2String_UTF8(buffer, readIndex, (int)strLength); // 图片文件名
                        readIndex += strLength;
                        Vector3 pos = Vector3.zero;
                        Vector3 scale = Vector3.one;
                        Vector2 size = Vector2.zero;
                        Int32 layer = BitConverter.ToInt32(buffer, readIndex); // 方块层级
                        readIndex += 4;
                        pos.x = BitConverter.ToSingle(buffer, readIndex); // 方块位置 x
                        readIndex += 4;
                        pos.y = BitConverter.ToSingle(buffer, readIndex); // 方块位置 y
                        readIndex += 4;
                        pos.z = BitConverter.ToSingle(buffer, readIndex); // 方块位置 z
                        readIndex += 4;
                        scale.x = BitConverter.ToSingle(buffer, readIndex); // 缩放比 x
                        readIndex += 4;
                        scale.y = BitConverter.ToSingle(buffer, readIndex); // 缩放比 y
                        readIndex += 4;
                        scale.z = BitConverter.ToSingle(buffer, readIndex); // 缩放比 z
                        readIndex += 4;
                        size.x = BitConverter.ToSingle(buffer, readIndex); // 图片尺寸 x
                        readIndex += 4;
                        size.y = BitConverter.ToSingle(buffer, readIndex); // 图片尺寸 y
                        readIndex += 4;

                        // Each stand-alone image is a separate bundle, loaded, used and unloaded
                        // within its own iteration.
                        WWW imageRes = StreamAssetHelper.LoadAsset(StreamAssetRoot.TEXTURE_ROOT, "Map2D/" + imageFile);
                        yield return imageRes;
                        AssetBundle ab = imageRes.assetBundle;
                        if (null == imageRes || null == ab)
                        {
                            Debug.LogError("场景图[" + imageFile + "]载入失败！");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(imageRes.error))
                            {
                                Debug.LogError(imageRes.error);
                            }
                            else
                            {
                                mLoadedImgSize += imageRes.size;

                                texture = ab.mainAsset as Texture2D;
                                GameObject imageObj = new GameObject();
                                SpriteRenderer spr = imageObj.AddComponent<SpriteRenderer>();
                                imageObj.name = "Image";
                                imageObj.isStatic = true;

                                if (null != 场景逻辑模块)
                                {
                                    imageObj.transform.parent = 场景逻辑模块.Map2D.transform;
                                }
                                // The sprite covers a size.x × size.y region from the texture's
                                // top-left corner, with a centred pivot.
                                spr.sprite = Sprite.Create(texture, new Rect(0, texture.height - size.y, size.x, size.y),
                                    new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(0f, 0f, 0f, 0f));
                                spr.sprite.name = spr.name = texture.name;
                                spr.sharedMaterial = SharedMaterial;
                                // The sprite gets layer+1 as its order and the same 1.002 scale as
                                // the packed tiles.
                                spr.sortingOrder = layer + 1;
                                imageObj.transform.localScale = new Vector3(scale.x * 1.002f, scale.y * 1.002f, scale.z * 1.002f);

                                scale.x *= SharedGlobalParams.PixelUnit2U3D(size.x);
                                scale.y *= SharedGlobalParams.PixelUnit2U3D(size.y);

                                // The pivot is centred, so the position moves by half the
                                // converted extent in the direction of the scale's sign. If
                                // PixelUnit2U3D(size.x) gives 2 and scale.x is -1, pos.x decreases
                                // by 1; with a scale of 0 it stays unchanged.
                                if (scale.x > 0)
                                {
                                    pos.x += Mathf.Abs(scale.x) / 2f;
                                }
                                else if (scale.x < 0)
                                {
                                    pos.x -= Mathf.Abs(scale.x) / 2f;
                                }

                                if (scale.y > 0)
                                {
                                    pos.y += Mathf.Abs(scale.y) / 2f;
                                }
                                else if (scale.y < 0)
                                {
                                    pos.y -= Mathf.Abs(scale.y) / 2f;
                                }
                                // Same depth offset of 20 as the packed tiles.
                                pos.z += mNowImageDepth;
                                imageObj.transform.localPosition = pos;
                                imageObj.isStatic = true;

                                ++mLoadedBlockCount;

                                texture = null;
                                ab.Unload(false);
                                imageRes.Dispose();
                                imageRes = null;
                            }
                        }
                    }
                }

                // 读取地面列表
                count = BitConverter.ToUInt16(buffer, readIndex);
                readIndex += 2;

                // Each ground record is four floats (16 bytes). The ground is kept in mGroundList
                // and also drawn as a sprite on the radar map.
                for (int i = 0; i < count; i++)
                {
                    Single posX = BitConverter.ToSingle(buffer, readIndex); // 地面位置 x
                    readIndex += 4;
                    Single posY = BitConverter.ToSingle(buffer, readIndex); // 地面位置 y
                    readIndex += 4;
                    Single sizeX = BitConverter.ToSingle(buffer, readIndex); // 地面尺寸 x
                    readIndex += 4;
                    Single sizeY = BitConverter.ToSingle(buffer, readIndex); // 地面尺寸 y
                    readIndex += 4;
                    // The four floats fill the Rect's x, y, width and height in that order.
                    Rect rc = new Rect(posX, posY, sizeX, sizeY);

                    if (null != 场景逻辑模块)
                    {
                        // x and width get the same offset, and so do y and height, so rc.width -
                        // rc.x, used for the radar sprite width, does not change.
                        rc.x += 场景逻辑模块.WorldOffset.x;
                        rc.y += 场景逻辑模块.WorldOffset.y;
                        rc.width += 场景逻辑模块.WorldOffset.x;
                        rc.height += 场景逻辑模块.WorldOffset.y;

                        // The radar root is created lazily on layer 30 and then shared by every
                        // ground across loads.
                        if (null == RadarMapRenderTarget.RadarMapRoot)
                        {
                            RadarMapRenderTarget.RadarMapRoot = new GameObject("RadarMapRoot")
                                { layer = 30, isStatic = true }.transform;
                        }
                        // The sprite width in pixels is U3DUnit2Pixel(rc.width - rc.x); the 0.01
                        // scale on the next lines shrinks it for the radar view.
                        U3DSprite sp = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "地面",
                            8, RadarMapRenderTarget.RadarMapRoot, (int)SharedGlobalParams.U3DUnit2Pixel(rc.width - rc.x), 50, 30);
                        sp.CacheTrans.localPosition = new Vector3(rc.x, rc.y, 0);
                        sp.CacheTrans.localScale = new Vector3(.01f, .01f, .01f);
                        sp.gameObject.isStatic = true;
                    }

                    // The ground rect is stored even when no logic module exists; the rects are
                    // handed to the module as Grounds after the transfer points.
                    mGroundList.Add(rc);
                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                }

                // 读取有体积的地块
                count = BitConverter.ToUInt16(buffer, readIndex);
                // Solid blocks use the same 24-byte position-and-scale record as the tiles.
                readIndex += 2;
                for (int i = 0; i < count; i++)
                {
                    Vector3 pos = Vector3.zero;
                    Vector3 scale = Vector3.one;

                    pos.x = BitConverter.ToSingle(buffer, readIndex); // 方块位置 x
                    readIndex += 4;
                    pos.y = BitConverter.ToSingle(buffer, readIndex); // 方块位置 y
                    readIndex += 4;
                    pos.z = BitConverter.ToSingle(buffer, readIndex); // 方块位置 z
                    readIndex += 4;
                    scale.x = BitConverter.ToSingle(buffer, readIndex); // 缩放比 x
                    readIndex += 4;
                    scale.y = BitConverter.ToSingle(buffer, readIndex); // 缩放比 y
                    readIndex += 4;
                    scale.z = BitConverter.ToSingle(buffer, readIndex); // 缩放比 z
                    readIndex += 4;
                    // A unit cube primitive becomes a layer-11 move collider, with its size set by
                    // the transform scale.
                    GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    box.name = "MoveCollider";

                    // Without a logic module the cube is still created but left unparented at its
                    // default pose.
                    if (null != 场景逻辑模块)
                    {
                        box.transform.parent = 场景逻辑模块.Map2D.transform;
                        box.transform.localPosition = pos;
                        box.transform.localScale = scale;
                        box.layer = 11;
                        box.isStatic = true;
                    }

                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                }

                // 读取传送点列表
                count = BitConverter.ToUInt16(buffer, readIndex);
                readIndex += 2;
                // Each transfer point record: 2-byte type, Int32 target ID, UInt16 name length
                // with the name bytes, then 24 bytes of position and size.
                for (int i = 0; i < count; i++)
                {
                    // The type is read as a 2-byte char and cast directly to the enum.
                    传送点类型 type = (传送点类型)BitConverter.ToChar(buffer, readIndex); // 传送点类型
                    readIndex += 2;
                    Int32 id = BitConverter.ToInt32(buffer, readIndex); // 流转目标编号，写目标章节的ID
                    readIndex += 4;
                    String tpName = String.Empty;
                    // An empty name leaves tpName empty, and the cube is then named with an empty
                    // string.
                    UInt16 tpNameLen = BitConverter.ToUInt16(buffer, readIndex);
                    readIndex += 2;
                    if (tpNameLen > 0)
                    {
                        tpName = PlatformTools.BS2String_UTF8(buffer, readIndex, tpNameLen);
                        readIndex += tpNameLen;
                    }

                    Vector3 pos = Vector3.zero;
                    Vector3 scale = Vector3.one;

                    pos.x = BitConverter.ToSingle(buffer, readIndex); // 方块位置 x
                    readIndex += 4;
                    pos.y = BitConverter.ToSingle(buffer, readIndex); // 方块位置 y
                    readIndex += 4;
                    pos.z = BitConverter.ToSingle(buffer, readIndex); // 方块位置 z
                    readIndex += 4;
                    scale.x = BitConverter.ToSingle(buffer, readIndex); // 缩放比 x
                    readIndex += 4;
                    scale.y = BitConverter.ToSingle(buffer, readIndex); // 缩放比 y
                    readIndex += 4;
                    scale.z = BitConverter.ToSingle(buffer, readIndex); // 缩放比 z
                    readIndex += 4;
                    // Like the move colliders, the transfer point starts as a cube primitive.
                    GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    box.name = tpName;

                    if (null != 场景逻辑模块)
                    {
                        box.transform.parent = 场景逻辑模块.Map2D.transform;

                        // The transform keeps unit scale, and the stored scale becomes the
                        // BoxCollider size instead, so the trigger volume takes the file's size
                        // without scaling the object.
                        box.transform.localPosition = pos;
                        box.transform.localScale = Vector3.one;
                        // BoxCollider.size is in local units, and the transform scale is one, so
                        // the collider size matches the stored values.
                        BoxCollider cubeBox = box.collider as BoxCollider;
                        if (null != cubeBox)
                        {
                            cubeBox.size = scale;
                        }
                        box.layer = 12;
                        // A Rigidbody with no gravity and all motion frozen is added to the
                        // layer-12 point, so it stays where it was placed.
                        Rigidbody rbody = box.AddComponent<Rigidbody>();
                        rbody.useGravity = false;
                        rbody.constraints = RigidbodyConstraints.FreezeAll;
                        box.isStatic = true;

                        // Removing the mesh filter and renderer makes the point invisible; only
                        // its collider remains.
                        MeshFilter mf = box.GetComponent<MeshFilter>();
                        if (null != mf)
                        {
                            Destroy(mf);
                        }

                        MeshRenderer mr = box.GetComponent<MeshRenderer>();
                        if (null != mr)
                        {
                            Destroy(mr);
                        }
                    }

                    // Every transfer point gets a SceneTransPoint and a trigger collider, whether
                    // or not a logic module is present.
                    SceneTransPoint tp = box.AddComponent<SceneTransPoint>();
                    box.collider.isTrigger = true;

                    // A dungeon entrance stores the target ID as the chapter entry and is not a
                    // chapter-level transfer.
                    if (type == 传送点类型.副本入口) // 从地图到副本的入口
                    {
                        tp.章节关卡传送 = false;
                        tp.章节入口ID = id;
                    }
                    else if (type == 传送点类型.副本内) // 章节内的地图之间传送
                    {
                        // A transfer inside a dungeon is marked chapter-level and starts inactive.
                        tp.章节关卡传送 = true;
                        tp.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Any other type treats the ID as a scene row and stores that scene's
                        // name; an unknown ID only logs an error and leaves the point without a
                        // target name.
                        SceneLuaTable.ValDesc data = SceneLuaTable.Inst[id];
                        if (null != data)
                        {
                            tp.章节关卡传送 = false;
                            if (null != data)
                            {
                                tp.目标场景名称 = data.Name;
                            }
                        }
                        else
                        {
                            Debug.LogError("创建地图传送点时发现了不存在的目标场景ID:" + id);
                        }
                    }

                    if (null != 场景逻辑模块)
                    {
                        // The module gets every point together with its type.
                        场景逻辑模块.AddTransPoint(type, tp);
                    }

                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                }

                if (null != 场景逻辑模块)
                {
                    // The ground array is published only after all ground and transfer-point
                    // sections are read, so it contains the full list.
                    场景逻辑模块.Grounds = mGroundList.ToArray();
                }

                // 读取世界怪出生点列表
                count = BitConverter.ToUInt16(buffer, readIndex);
                readIndex += 2;
                // Each spawn point is three floats (12 bytes), wrapped in a Map2DBPBlock and kept
                // in mBornPoints.
                for (int i = 0; i < count; i++)
                {
                    Vector3 pos = Vector3.zero;
                    pos.x = BitConverter.ToSingle(buffer, readIndex); // 出生点位置 x
                    readIndex += 4;
                    pos.y = BitConverter.ToSingle(buffer, readIndex); // 出生点位置 y
                    readIndex += 4;
                    pos.z = BitConverter.ToSingle(buffer, readIndex); // 出生点位置 z
                    readIndex += 4;

                    Map2DBPBlock block = new Map2DBPBlock(pos);
                    mBornPoints.Add(block);

                    ++mLoadedBlockCount;
                    yield return new WaitForFixedUpdate();
                }

                // The two character sections are read only when the module asks for them. They are
                // the last sections in the file, so skipping them leaves no later data unread.
                if (null != 场景逻辑模块 && 场景逻辑模块.LoadCharaTemplate)
                {
                    #region 读取区域模型单独模板列表
                    // Each entry here is Int32 ID + three floats (16 bytes); the entries are
                    // consumed and counted toward mLoadedCtrlCount.
                    count = BitConverter.ToUInt16(buffer, readIndex);
                    readIndex += 2;
                    for (int i = 0; i < count; i++)
                    {
                        Int32 id = BitConverter.ToInt32(buffer, readIndex); // ID
                        readIndex += 4;
                        Vector3 pos = Vector3.zero;
                        pos.x = BitConverter.ToSingle(buffer, readIndex); // 位置 x
                        readIndex += 4;
                        pos.y = BitConverter.ToSingle(buffer, readIndex); // 位置 y
                        readIndex += 4;
                        pos.z = BitConverter.ToSingle(buffer, readIndex); // 位置 z
                        readIndex += 4;

                        // mLoadedCtrlCount is the numerator of the enemy part of progress, against
                        // mEnemyCount + 1.
                        ++mLoadedCtrlCount;
                    }
                    #endregion

                    #region 读取所有的怪物出生点列表
                    // Each monster spawn uses the same 16-byte layout as the previous section, and
                    // each spawn creates an NPC.
                    count = BitConverter.ToUInt16(buffer, readIndex);
                    readIndex += 2;
                    for (int i = 0; i < count; i++)
                    {
                        Int32 id = BitConverter.ToInt32(buffer, readIndex); // ID
                        readIndex += 4;
                        Vector3 pos = Vector3.zero;
                        pos.x = BitConverter.ToSingle(buffer, readIndex); // 位置 x
                        readIndex += 4;
                        pos.y = BitConverter.ToSingle(buffer, readIndex); // 位置 y
                        readIndex += 4;
                        pos.z = BitConverter.ToSingle(buffer, readIndex); // 位置 z
                        readIndex += 4;

                        // The count is raised and one fixed step passes before each NPC is
                        // created.
                        ++mLoadedCtrlCount;
                        yield return new WaitForFixedUpdate();
                        // The NPC is created through the shared NpcManager with its ID and spawn
                        // position as arguments.
                        AutoSingleT<NpcManager>.Inst.NewNpc(id, false, new object[] { id, pos });
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Instantiates, as inactive children of one template root, every controller prefab named
        /// in the Resources list file. Names already present under the root are skipped.
        /// </summary>
        private IEnumerator DoLoadCtrlsTemplate()
        {
            // The template root is reused when the module already has one, so templates from an
            // earlier load stay and are not duplicated.
            if (null != 场景逻辑模块 && null == 场景逻辑模块.CtrlsTemplate)
            {
                场景逻辑模块.CtrlsTemplate = new GameObject("ControllsTemplate");
            }

            // Both the list file and the prefabs are loaded from this Resources folder.
            string path = "PrefabObject/Controllers/";
            TextAsset fileList = Resources.Load<TextAsset>(path + "List");
            // Loading the list counts as one step, which is why FixedUpdate divides by mCtrlsCount
            // + 1.
            ++mLoadedCtrlsCount;

            if (null != fileList)
            {
                // Entries are separated by '#', and empty entries are dropped: "A#B##C" gives
                // three names.
                String[] segs = fileList.text.Split(
                    "#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // mCtrlsCount is set only after the list is read; until then the controller part
                // of progress is 1/1.
                mCtrlsCount = (short)segs.Length;

                for (int i = 0; i < segs.Length; i++)
                {
                    if (null != 场景逻辑模块)
                    {
                        // A child with this name already exists, so the prefab is neither loaded
                        // nor instantiated again.
                        if (null != 场景逻辑模块.CtrlsTemplate.transform.Find(segs[i]))
                        {
                            continue;
                        }

                        // The instance is renamed to the prefab's name, without Unity's "(Clone)"
                        // suffix, so the Find check above matches it on later loads.
                        GameObject asset = Resources.Load(path + segs[i]) as GameObject;
                        GameObject obj = Instantiate(asset) as GameObject;
                        obj.name = asset.name;

                        if (null != obj)
                        {
                            obj.transform.parent = 场景逻辑模块.CtrlsTemplate.transform;

                            // Templates are stored inactive, so they do not run or render until
                            // copied.
                            obj.SetActive(false);
                        }
                    }

                    // Skipped and newly instantiated names both count as progress: with three
                    // names the counter ends at 1 + 3 = 4, and 4/4 gives 1.
                    ++mLoadedCtrlsCount;
                    yield return new WaitForFixedUpdate();
                }
            }

            // Only the local reference to the list asset is cleared.
            fileList = null;
        }

        /// <summary>
        /// 载入独立怪物关卡表
        /// </summary>
        /// <returns></returns>
        private IEnumerator DoLoadTaskMapper()
        {
            // The monster mapper file is chosen by the local player's job, using the job value's
            // ToString as the extension.
            string jobFn = "MonsterMapper." + LocalPlayer.Inst.Job.ToString();
            WWW mapperFile = StreamAssetHelper.LoadAsset(StreamAssetRoot.MAP2D_ROOT, jobFn);
            yield return mapperFile;
            int readIndex = 0;
            // Both mapper files use the same layout: Int16 count, then 9-byte records of two Int32
            // values and one byte. A count of 2 takes 2 + 2×9 = 20 bytes; a zero or negative count
            // reads no records.
            int count = BitConverter.ToInt16(mapperFile.bytes, readIndex);

            readIndex += 2;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // The two IDs and the byte are passed to AddMonsterMapper in the order they
                    // are read.
                    Int32 mid = BitConverter.ToInt32(mapperFile.bytes, readIndex);

                    readIndex += 4;
                    Int32 cid = BitConverter.ToInt32(mapperFile.bytes, readIndex);

                    readIndex += 4;
                    byte ii = mapperFile.bytes[readIndex];

                    readIndex += 1;

                    if (null != 场景逻辑模块)
                    {
                        场景逻辑模块.AddMonsterMapper(mid, cid, ii);
                    }
                }
            }

            // The first file is disposed before the same variable is reused for the chapter
            // mapper.
            mapperFile.Dispose();
            // The instance-to-chapter table always loads from the fixed name
            // "InstChapterMapper.0", whatever the job.
            mapperFile = StreamAssetHelper.LoadAsset(StreamAssetRoot.MAP2D_ROOT, "InstChapterMapper.0");
            yield return mapperFile;

            readIndex = 0;
            // readIndex is reset because this is a new buffer.
            count = BitConverter.ToInt16(mapperFile.bytes, readIndex);
            
            readIndex += 2;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    Int32 iid = BitConverter.ToInt32(mapperFile.bytes, readIndex);

                    readIndex += 4;
                    Int32 cid = BitConverter.ToInt32(mapperFile.bytes, readIndex);

                    readIndex += 4;
                    byte ii = mapperFile.bytes[readIndex];

                    readIndex += 1;

                    if (null != 场景逻辑模块)
                    {
                        场景逻辑模块.AddInst2ChapterMapper(iid, cid, ii);
                    }
                }
            }

            // Both mapper downloads are disposed before this routine returns.
            mapperFile.Dispose();
            mapperFile = null;
        }
        #endregion

        #region Update
        /// <summary>
        /// Rebuilds Progress from the counters every physics step; the loading coroutines yield
        /// WaitForFixedUpdate so this runs between their pieces.
        /// </summary>
        private void FixedUpdate()
        {
            #region 计算场景总读取进度
            // 更新场景总体载入进度
            double phpNum = 0.0;

            // Image progress stays 0 until the header has set a positive total byte count.
            if (mImageSize > 0)
            {
                phpNum = (double)mLoadedImgSize / (double)mImageSize;
            }
            double blockNum = 0;
            // Five is added to the divisor for the four walls and the far image, which are counted
            // as blocks. With mBlockCount 100 and 105 blocks loaded, the ratio is exactly 1.
            int max = mBlockCount + 5; // 用来消除百分比溢出
            if (mBlockCount > 0)
            {
                blockNum = (double)mLoadedBlockCount / (double)max;
            }
            // Adding 1 avoids a division by zero when the file lists no enemies: with mEnemyCount
            // 0, the ratio is mLoadedCtrlCount / 1.
            max = mEnemyCount + 1;
            double enemyNum = (double)mLoadedCtrlCount / (double)max;
            max = mCtrlsCount + 1;
            double ctrlNum = (double)mLoadedCtrlsCount / (double)max;

            // The weights add to 1 (0.1 + 0.5 + 0.3 + 0.1). With controllers done, images half
            // loaded, blocks at 0.6 and enemies at 0, Progress is 0.1 + 0.25 + 0.18 + 0 = 0.53.
            Progress = ctrlNum * 0.1 + phpNum * 0.5 + blockNum * 0.3 + enemyNum * 0.1;

            // Any ratio can exceed 1 when more items are counted than the header declared, so the
            // sum is capped at 1.
            if (Progress > 1)
            {
                Progress = 1;
            }
            #endregion
        }
        #endregion

        #region Update
        private void Update()
        {
            if (null != LoadingSceneUIView.Inst)
            {
                // The loading screen is updated every frame, while Progress itself only changes in
                // fixed steps.
                LoadingSceneUIView.Inst.SetProgress((float)Progress);
            }
        }
        #endregion

        /// <summary>
        /// 场景资源载入完成
        /// </summary>
        /// <returns></returns>
        private IEnumerator OnLoadOvered()
        {
            // The map data buffer has been kept since LoadMap2DDataFile and is released first.
            if (null != mMapDataFile)
            {
                mMapDataFile.Dispose();
                mMapDataFile = null;
            }

            // The same wait as the first cleanup, this time freeing assets that became unused
            // while building the scene.
            AsyncOperation unloadAsyncOP = Resources.UnloadUnusedAssets();
            while (!unloadAsyncOP.isDone || unloadAsyncOP.progress < 0.9F)
            {
                yield return 0;
            }

            GC.Collect();

            // Waits for the loading screen's closing routine; without a loading screen it waits
            // one fixed step instead.
            if (null != LoadingSceneUIView.Inst)
            {
                yield return StartCoroutine(LoadingSceneUIView.Inst.OnOvered());
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }

            // The module is told the scene is ready only after the loading UI has finished.
            if (null != 场景逻辑模块)
            {
                场景逻辑模块.OnSceneLoaded();
            }

            // Destroying the loader also ends its coroutines and stops the Update and FixedUpdate
            // progress updates.
            Destroy(gameObject);
        }
    }
}
