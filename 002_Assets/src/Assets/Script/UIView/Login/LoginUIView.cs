/*
 * Runs the login screen, with an optional patch step before it. InitView picks the update or login
 * panel from 更新流程 and loads the background texture. OnImageLoaded then either fades straight into
 * login through DoEnterLogin, or starts DoFillGameObject and DoStart side by side; DoStart waits
 * on the mPreResLoaded flag that DoFillGameObject sets. In the update path a worker thread fetches
 * a version text, DoDownloadVersionFile parses it into shared global settings, and DoUpdateAssets
 * downloads a zip pack and extracts it under the client root before login is shown. The login
 * buttons do nothing until OnStartLogin sets mLoginStarted.
 */
using Assets.Script;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.Tools.Logger;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Assets.Script.Logic.Models;
using Assets.Script.Shared;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Threading;

namespace Assets.Script.UIView.Login
{
    public class LoginUIView : UISingleViewFadePanel<LoginUIView>
    {
        #region 更新服地址
        /// <summary>
        /// Base of every update-server URL. The version file path and the pack folders are appended
        /// to it directly, so it must end with a slash.
        /// </summary>
        public static string 更新服地址 = "https://203.0.113.10:9090/";
        #endregion

        #region 各面板对象
        public UIPanel 更新面板;
        public UILabel 更新状态;
        public UILabel 更新进度;
        public UISlider 更新进度条;
        /// <summary>
        /// Inspector flag that decides whether startup runs the patch step before login; InitView,
        /// DoStart and OnImageLoaded all branch on it.
        /// </summary>
        public Boolean 更新流程;
        /// <summary>
        /// When set, DestroyImpl releases every atlas this view loaded.
        /// </summary>
        public Boolean 手动删除资源;

        public UIPanel 登陆面板;

        public UIInput 账号输入框;
        public UIInput 密码输入框;

        public UIWidget 背景图;

        public GameObject 注册按钮;

        public GameObject 登陆按钮;

        public GameObject SDK登陆按钮;
        public GameObject SDK切换按钮;
        public GameObject SDK退出按钮;

        /// <summary>
        /// Version file name without its extension; ConnectPatchServer appends ".txt".
        /// </summary>
        public string 版本名 = string.Empty;

        public string 背景图文件名 = "LoginBackground.jpg";

        public UISprite 登陆图包;
        public UISprite 更新图包;

        public UILabel 版本号;

        #region 游戏Logo
        public GameObject 格斗西游;
        public GameObject 斗战西游;
        #endregion
        #endregion

        /// <summary>
        /// The pack download in progress. It is set at the start of DoUpdateAssets and cleared on
        /// failure or after extraction, and UpdateBefore mirrors its progress while it is set.
        /// </summary>
        private WWW mPakFile;

        /// <summary>
        /// Set when version parsing or the download fails; DoStart skips the pack download if
        /// parsing already set it.
        /// </summary>
        private Boolean mUpdateFailed = false;

        /// <summary>
        /// Pack size text from the fourth line of the version file, compared against the formatted
        /// downloaded byte count.
        /// </summary>
        private String mLastPackSizeStr = string.Empty;

        /// <summary>
        /// Gate for OnLogin and OnLoginWX; it becomes true only in OnStartLogin.
        /// </summary>
        private Boolean mLoginStarted = false;

        private Boolean mPreResLoaded = false;

        #region 用到的图包文件名
        [UIAtlasName]
        public UI图包类型[] 用到的图包名;
        #endregion

        /// <summary>
        /// Deduplicated atlas ids and the atlases loaded for them, kept index-aligned: the atlas
        /// for mUsedAtlasNameList[i] sits at mUsedAtlasList[i].
        /// </summary>
        private List<Int32> mUsedAtlasNameList = new List<Int32>();
        private List<UIAtlas> mUsedAtlasList = new List<UIAtlas>();

        public UISprite[] 用到图包的对象;

        public UILabel[] 用到字体的对象;

        /// <summary>
        /// The worker thread in ConnectPatchServer writes the text, then raises the flag that
        /// DoStart polls on the main thread. If the text is still empty once the flag is raised,
        /// the fetch returned nothing.
        /// </summary>
        private string mPatchVersionInfo = string.Empty;
        private Boolean mPatchServerConnected = false;

        public delegate void EventHandler();
        /// <summary>
        /// Raised once the pack is downloaded and the resource stream list has reloaded. It is also
        /// raised when the version text is missing or has too few lines.
        /// </summary>
        public event EventHandler OnUpdateSucessed;

        /// <summary>
        /// 当前是否更新完毕
        /// </summary>
        /// <value><c>true</c> if updated; otherwise, <c>false</c>.</value>
        public Boolean Updated
        {
            get
            {
                // Counts as updated once the update panel is inactive. When 更新流程 is false this
                // already holds right after InitView.
                return !更新面板.gameObject.activeSelf;
            }
        }

        protected override bool InitView()
        {
            if (!base.InitView())
                return false;

            PlatformSDKInterface.LoginLocked = false;

            账号输入框.gameObject.SetActive(false);
            密码输入框.gameObject.SetActive(false);

            注册按钮.SetActive(false);
            登陆按钮.SetActive(false);
            SDK登陆按钮.SetActive(true);
            // SDK切换按钮 is shown only for SDK_ID 1010; OnStartLogin and OnAndroidSwitchAccount
            // branch on the same id.
            if (PlatformSDKInterface.SDK_ID == 1010)
            {
                SDK切换按钮.SetActive(true);
            }
            else
            {
                SDK切换按钮.SetActive(false);
            }
            SDK退出按钮.SetActive(false);

            斗战西游.SetActive(false);
            格斗西游.SetActive(true);

            // The background stays invisible until OnImageLoaded assigns the texture and sets
            // alpha to 1.
            背景图.alpha = 0;
            背景图.width = (Int32)NGUI2DRootPanel.UIViewPortSize.x;
            背景图.height = (Int32)NGUI2DRootPanel.UIViewPortSize.y;

            #region 更新进度
            // Both panels start transparent and only the one matching 更新流程 is active; the fades in
            // DoStart or DoEnterLogin later raise its alpha.
            if (!更新流程)
            {
                登陆面板.alpha = 0;
                登陆面板.gameObject.SetActive(true);
                更新面板.alpha = 0;
                更新面板.gameObject.SetActive(false);
            }
            else
            {
                登陆面板.alpha = 0;
                登陆面板.gameObject.SetActive(false);
                更新面板.alpha = 0;
                更新面板.gameObject.SetActive(true);
            }
            #endregion

            // A texture already cached by the loading scene is reused; otherwise it is loaded with
            // OnImageLoaded as the callback. That callback is what starts the rest of the flow.
            if (LoadingSceneUIView.LoginUsedTextureList.ContainsKey(背景图文件名))
            {
                OnImageLoaded(LoadingSceneUIView.LoginUsedTextureList[背景图文件名]);
            }
            else
            {
                UIResourceManager.LoadTexture(背景图文件名, new UIResourceManager.TexEventHandler(OnImageLoaded));
            }

            版本号.text = string.Empty;

            return true;
        }

        public void StartupProg(Byte now, Byte max)
        {
            // The fraction is clamped to 1. For example, now 3 and max 4 give 0.75, shown as
            // 75.00% with the count 3/4.
            var value = (Single)now / (Single)max;
            if (value > 1f)
            {
                value = 1f;
            }

            更新进度条.value = value;
            更新进度.text = string.Format("{0}:{1:F2}%", SharedShowStrings.载入中, value * 100);
            更新状态.text = string.Format("{0}({1}/{2})", SharedShowStrings.游戏资源载入, now, max);
        }

        #region 准备资源/准备界面

        private IEnumerator DoFillGameObject() {
            var logic = LoginLogicModel.Inst;
            var uiResMgr = SingletonMBT<UIResourceManager>.Inst;

            while (!uiResMgr.FontPacketLoaded) yield return 0;

            // Fonts must be ready first; the timing log covers only the atlas finder and atlas
            // packet load.
            var precStart = Time.realtimeSinceStartup;

            yield return StartCoroutine(logic.DoLoadResourceFinder(ResourceType.UIAtlas));

            UIResourceManager.LoadAtlasPacket();

            while (!SingletonMBT<UIResourceManager>.Inst.AtlasPacketLoaded) yield return 0;

            Debug.Log("-----" + (Time.realtimeSinceStartup - precStart).ToString() + "-----");

            // Clearing both lists lets a rerun start without stale entries. Duplicate ids are
            // dropped so each atlas loads once, e.g. ids [3,5,3] load atlases 3 and 5.
            mUsedAtlasNameList.Clear();
            mUsedAtlasList.Clear();
            for (int i = 0; i < 用到的图包名.Length; i++)
            {
                int tmpNameId = (int)用到的图包名[i];
                if (!mUsedAtlasNameList.Contains(tmpNameId))
                {
                    mUsedAtlasNameList.Add(tmpNameId);
                }
            }
            for (int i = 0; i < mUsedAtlasNameList.Count; i++)
            {
                // Atlases load one at a time and each callback appends, which keeps mUsedAtlasList
                // in the same order as mUsedAtlasNameList.
                yield return StartCoroutine(uiResMgr.DoLoadAtlas(mUsedAtlasNameList[i], (_, a) => { mUsedAtlasList.Add(a); }));
            }
            if (mUsedAtlasList.Count > 0)
            {
                // 用到图包的对象 and 用到的图包名 are paired by index, so the id array must have at least as
                // many entries as the sprite array.
                for (int i = 0; i < 用到图包的对象.Length; i++)
                {
                    int tmpNameId = (int)用到的图包名[i];
                    if (mUsedAtlasNameList.Contains(tmpNameId))
                    {
                        用到图包的对象[i].atlas = mUsedAtlasList[mUsedAtlasNameList.IndexOf(tmpNameId)];
                    }
                }
            }

            for (int i = 0; i < 用到字体的对象.Length; i++)
            {
                用到字体的对象[i].ambigiousFont = uiResMgr[动态字体类型.SIMHEI];
            }

            // Set only after every atlas and font has been assigned; DoStart is waiting for it.
            mPreResLoaded = true;
        }

        #endregion

        #region Startup - 单例

        private IEnumerator DoStart(){
            // Idles until the UI root exists and DoFillGameObject has finished.
            var uiRoot = SingletonMBT<NGUI2DRootPanel>.Inst;

            while (null == uiRoot || null == uiRoot.mUIRoot || !mPreResLoaded) yield return 0;

            //播放更新动画 
            if (更新流程)
            {
                // Each frame adds deltaTime/淡入时间, so the fade lasts about 淡入时间 seconds; at 0.5 s
                // and 50 fps it adds 0.04 per frame over 25 frames. Alpha is then pinned to
                // exactly 1.
                while (更新面板.alpha < 1)
                {
                    yield return 0;
                    更新面板.alpha += Time.deltaTime * (1f / 淡入时间);
                }
                更新面板.alpha = 1;

                // The screen stays locked while the version text is fetched off the main thread,
                // and the coroutine yields every frame until ConnectPatchServer raises
                // mPatchServerConnected.
                ScreenLockedView.Lock(ScreenLockedType.conn_srv, 2f, 60f);
                mPatchServerConnected = false;
                Thread patchThread = new Thread(ConnectPatchServer);
                patchThread.Start(this);

                while (!mPatchServerConnected)
                {
                    yield return 0;
                }

                patchThread.Abort();
                patchThread = null;
                ScreenLockedView.Unlock(ScreenLockedType.conn_srv);
                // Empty text opens a retry/exit dialog, and this coroutine then waits
                // indefinitely; ReConnect stops it and runs DoStart again.
                if (String.IsNullOrEmpty(mPatchVersionInfo))
                {
                    OCDelegate.Inst.OnOpenConnectFailedDialog(SharedShowStrings.连接失败.ToString(), SharedShowStrings.连接服务器失败.ToString() + "，" + SharedShowStrings.请检查您的网络 + "！"
                        , SharedShowStrings.重试连接.ToString(), SharedShowStrings.退回桌面.ToString());
                    while (true) yield return 0;
                }


                // Parsing may set mUpdateFailed, which skips the pack download; login still
                // follows. The full pack is requested, since diffBundle is false.
                DoDownloadVersionFile();

                if (!mUpdateFailed)
                {
                    yield return StartCoroutine(DoUpdateAssets(false));
                }

                // Waits for LoginLogicModel to finish loading. The update panel then fades out
                // concurrently with the login panel's fade-in below.
                var logic = LoginLogicModel.Inst;
                while (null != logic && logic.Loading) yield return 0;

                StartCoroutine(DoUpdateOvered());
            }

            登陆面板.alpha = 0;
            登陆面板.gameObject.SetActive(true);

            yield return StartCoroutine(DoShowNotice());

            while (登陆面板.alpha < 1)
            {
                yield return 0;
                登陆面板.alpha += Time.deltaTime * (1f / 淡入时间);
            }
            登陆面板.alpha = 1;

            OnStartLogin();
        }

        #endregion

        /// <summary>
        /// Mirror of the fade-in, subtracting deltaTime/淡出时间 each frame. Deactivating the panel at
        /// the end makes Updated return true.
        /// </summary>
        private IEnumerator DoUpdateOvered() {
            while (更新面板.alpha > 0)
            {
                yield return 0;
                更新面板.alpha -= Time.deltaTime * (1f / 淡出时间);
            }
            更新面板.alpha = 0;
            更新面板.gameObject.SetActive(false);
        }

        #region 更新流程
        private void DoDownloadVersionFile()
        {
            Debug.Log(mPatchVersionInfo);
            if (String.IsNullOrEmpty(mPatchVersionInfo))
            {
                string errMsg = SharedShowStrings.连接更新服务器失败 + "," + SharedShowStrings.无法获取最新版本 + "!";
                更新进度.text = SharedShowStrings.错误.ToString();
                更新状态.text = errMsg;
                Debug.LogError(errMsg);
                if (null != OnUpdateSucessed)
                {
                    OnUpdateSucessed();
                }
                mUpdateFailed = true;
            }
            else
            {
                // Splitting on both CR and LF with empty entries removed accepts either line
                // ending. The lines come in fixed order: login host:port, startup atlas progress
                // maximum, bundle version, pack size text, assets version, then up to three
                // optional lines holding two scales and a pay prefix.
                String[] args = mPatchVersionInfo.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // A file with fewer than five lines counts as a failure.
                if (args.Length >= 5)
                {
                    string str = args[0];
                    // A line such as host:8080 splits into two parts. A line with extra colons
                    // yields more parts and leaves the login host and port unchanged.
                    string[] asr = str.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    int prt = 0;

                    if (asr.Length == 2 && int.TryParse(asr[1], out prt))
                    {
                        SharedGlobalParams.LoginHost = asr[0];
                        SharedGlobalParams.LoginPort = prt;
                    }

                    if (int.TryParse(args[1], out prt))
                    {
                        // Casting to Byte keeps only the low eight bits, so 300 becomes 44.
                        LogicModel.StartupAtlasMaxProg = (Byte)prt;
                    }

                    SharedGlobalParams.BundleVersion = args[2];

                    mLastPackSizeStr = args[3];

                    if (int.TryParse(args[4], out prt))
                    {
                        SharedGlobalParams.AssetsVersion = prt;
                    }

                    版本号.text = SharedShowStrings.版本号 + ":" + SharedGlobalParams.BundleVersion;

                    if (args.Length >= 6)
                    {
                        // When parsing fails, float.TryParse writes 0 into the shared field.
                        float.TryParse(args[5], out SharedGlobalParams.HideScreenMainBtnScale);
                    }

                    if (args.Length >= 7)
                    {
                        float.TryParse(args[6], out SharedGlobalParams.PayMoneyScale);
                    }

                    if (args.Length >= 8)
                    {
                        SharedGlobalParams.PayPrefix = args[7];
                    }
                }
                else
                {
                    if (null != OnUpdateSucessed)
                    {
                        OnUpdateSucessed();
                    }
                    mUpdateFailed = true;
                }
            }
        }

        /// <summary>解压进度: 已解出的字节数占包大小的百分比, 显示在更新进度条上</summary>
        private void 数据解压(ref float prog, int done, int total)
        {
            // Percent of the pack's size written so far, capped at 99.9 so it never shows
            // complete; e.g. 2048 of 4096 bytes gives 50. A zero or negative total gives 0.
            prog = total > 0 ? Math.Min(99.9f, done * 100f / total) : 0f;
            更新进度条.value = prog / 100f;
            更新进度.text = string.Format("{0}:{1:F2}%", SharedShowStrings.解压中, prog);
        }

        private IEnumerator DoUpdateAssets(Boolean diffBundle)
        {
            bool loaded = false;
            // The download starts at once, and UpdateBefore shows its progress every frame while
            // mPakFile is set.
            mPakFile = new WWW(PatchURLPaths.GetUpdatePackRoot(diffBundle) + SharedGlobalParams.PackageName);

            while (!mPakFile.isDone)
            {
                // Polling stops once the formatted downloaded size equals the size text from the
                // version file. The next loop still waits for isDone either way.
                if (UStringUtil.GetSizeString(mPakFile.bytesDownloaded) == mLastPackSizeStr.Trim())
                {
                    break;
                }
                yield return 0;
            }

            while (!mPakFile.isDone)
            {
                yield return 0;
            }

            // On error the pack is dropped and mUpdateFailed is set; DoStart then goes on to login
            // without extracting anything.
            if (!string.IsNullOrEmpty(mPakFile.error))
            {
                更新进度.text = SharedShowStrings.错误.ToString();
                更新状态.text = mPakFile.error;
                Debug.LogError(mPakFile.error);
                mUpdateFailed = true;
                mPakFile = null;
                yield break;
            }

            更新进度条.value = 0.0f;
            // 下载完毕更新进度条
            更新进度.text = SharedShowStrings.下载进度 + ":" + UStringUtil.GetSizeString(mPakFile.bytesDownloaded)+ "/" + mLastPackSizeStr.Trim();
            更新状态.text = SharedShowStrings.更新状态 + ":" + SharedShowStrings.下载完毕;

            // Asset data is cleared and paths adjusted before the resource stream list reloads.
            // The coroutine waits for the reload callback before raising OnUpdateSucessed.
            AssetDataManager.ClearData();
            PatchResourceManager.ModifyPath();

            ResourceStreamList.LoadResStream(() =>
            {
                loaded = true;
            });

            while (!loaded)
            {
                yield return 0;
            }

            if (null != OnUpdateSucessed)
            {
                OnUpdateSucessed();
            }

            更新进度.text = SharedShowStrings.解压中.ToString();
            CommonLog.Log(SharedShowStrings.开始解压文件 + ":" + SharedGlobalParams.PackageName);
            更新状态.text = SharedShowStrings.解压文件 + ":" + SharedGlobalParams.PackageName;
            {
                // The archive is read from the downloaded bytes in memory, and entries are
                // streamed to files under ClientRootPath. Nothing in this block yields, so the
                // whole extraction finishes within one frame.
                byte[] tFileData = mPakFile.bytes;
                Int64 tFileBytes = mPakFile.size;
                int downloadedSpace = 0;
                float time = Time.realtimeSinceStartup;
                using (ZipInputStream tInputStream = new ZipInputStream(new MemoryStream(tFileData)))
                {
                    ZipEntry tEntry;
                    while ((tEntry = tInputStream.GetNextEntry()) != null)
                    {
                        // An entry whose resolved path falls outside ClientRootPath is logged and
                        // not written.
                        if (!IsInsideClientRoot(SharedGlobalParams.ClientRootPath, SharedGlobalParams.ClientRootPath + tEntry.Name))
                        {
                            CommonLog.Log(SharedShowStrings.解压文件 + ":" + tEntry.Name);
                            continue;
                        }
                        if (tEntry.IsDirectory)
                        {
                            continue;
                        }
                        // The read loop below can end only when Read returns no bytes, because
                        // 数据解压 caps progress at 99.9. That exit also clears loop, so each entry is
                        // written once.
                        bool loop = true;
                        while (loop)
                        {
                            string tFilePath = SharedGlobalParams.ClientRootPath + tEntry.Name;
                            // The directory part is everything before the last '/', so entry names
                            // are expected to use forward slashes. Missing directories are created
                            // first.
                            string tFileDirPath = (tFilePath.Substring(0, tFilePath.LastIndexOf("/")));
                            if (!Directory.Exists(tFileDirPath))
                            {
                                Directory.CreateDirectory(tFileDirPath);
                            }
                            // FileMode.Create overwrites an existing file at the same path.
                            using (FileStream tOutputStream = new FileStream(tFilePath, FileMode.Create))
                            {
                                int count = 0;
                                // Reads go in 4096-byte chunks. downloadedSpace sums bytes across
                                // all entries, so progress is measured over the whole pack rather
                                // than this entry.
                                byte[] data = new byte[4096];
                                float tEntryProg = 0.0f;
                                while (tEntryProg < 100.0)
                                {
                                    count = tInputStream.Read(data, 0, data.Length);
                                    if (count > 0)
                                    {
                                        tOutputStream.Write(data, 0, count);
                                        downloadedSpace += count;
                                    }
                                    else
                                    {
                                        loop = false;
                                        break;
                                    }
                                    数据解压(ref tEntryProg, downloadedSpace, mPakFile.size);
                                }
                            }
                        }
                    }
                }
                float timeCur = Time.realtimeSinceStartup - time;
                更新状态.text = SharedShowStrings.更新状态+ ":" + SharedShowStrings.解压完毕 + "...(" + timeCur + ")";
            }
            // Clearing mPakFile stops UpdateBefore from overwriting the progress display.
            mPakFile = null;

            yield return 0;
        }

        private static bool IsInsideClientRoot(string root, string filePath)
        {
            // Both paths are made absolute and compared as an ordinal prefix. An empty root
            // resolves to the current directory, and names with .. that climb out of the root fail
            // the check. The root gets a trailing separator, so a root of /data/app rejects
            // /data/app2/x.
            string rootFull = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            if (!rootFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !rootFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                rootFull += Path.DirectorySeparatorChar;
            }
            string fileFull = Path.GetFullPath(filePath);
            return fileFull.StartsWith(rootFull, StringComparison.Ordinal);
        }

        /// <summary>
        /// Shows the version and, unless SDK_ID is 1010, starts SDK login at once. After this the
        /// login buttons respond.
        /// </summary>
        private void OnStartLogin()
        {
            版本号.text = SharedShowStrings.版本号+ ":" + SharedGlobalParams.BundleVersion;
            if (PlatformSDKInterface.SDK_ID != 1010)
            { 
                PlatformSDKInterface.SDKLogin(true);
            }
            mLoginStarted = true;
        }

        #endregion

        private IEnumerator DoEnterLogin(){
            登陆面板.alpha = 0;
            登陆面板.gameObject.SetActive(true);

            yield return StartCoroutine(DoShowNotice());

            while (登陆面板.alpha < 1)
            {
                yield return 0;
                登陆面板.alpha += Time.deltaTime * (1f / 淡入时间);
            }
            登陆面板.alpha = 1;

            OnStartLogin();
        }

        private IEnumerator DoShowNotice()
        {
            // If Popup returns nothing, or something that is not a NoticeDialog, the cast gives
            // null and the loop is skipped. Otherwise the login panel is held at zero alpha until
            // the dialog reference compares equal to null.
            var dialog = PopupDialogView.Popup(弹框类型.公告) as NoticeDialog;
            while (null != dialog)
            {
                登陆面板.alpha = 0;
                yield return 0;
            }
        }

        private Boolean OnImageLoaded(Texture tex)
        {
            Debug.Log("-----OnImageLoaded : " + tex.name);
            // Returns false without starting any flow when the background widget is gone.
            if (null == 背景图)
            {
                return false;
            }

            // Caches the texture in the loading scene's list so a later InitView can reuse it.
            if (!LoadingSceneUIView.LoginUsedTextureList.ContainsKey(背景图文件名))
            {
                LoadingSceneUIView.LoginUsedTextureList.Add(背景图文件名, tex);
            }
            背景图.mainTexture = tex;
            背景图.alpha = 1f;
            背景图.enabled = true;

            if (!更新流程)
            {
                StartCoroutine(DoEnterLogin());
            }
            else
            {
                // Reset so that DoStart waits for this new DoFillGameObject run; the two
                // coroutines run side by side.
                mPreResLoaded = false;
                StartCoroutine(DoFillGameObject());
                StartCoroutine(DoStart());
            }

            return true;
        }

        public void ReConnect()
        {
            // Stopping every coroutine ends a DoStart that is parked after a failed connection.
            // mPreResLoaded keeps its value, so a restart after DoFillGameObject has finished goes
            // straight to the update step.
            StopAllCoroutines();
            StartCoroutine(DoStart());
        }

        protected override bool CheckCanFadeIn()
        {
            // Fade-in waits until OnImageLoaded has enabled the background; the loading scene view
            // is then closed.
            if (!背景图.enabled)
            {
                return false;
            }

            if (null != LoadingSceneUIView.Inst)
            {
                LoadingSceneUIView.Inst.OnClose();
            }

            return base.CheckCanFadeIn();
        }

        private void OnLogin()
        {
            Debug.Log("~~OnLoginBtnClicked!!!");
            if (!mLoginStarted)
            {
                return;
            }
            Debug.Log("~~OnLoginBtnClicked and Start Login!!!");
            // Ignored until OnStartLogin has run.
            PlatformSDKInterface.SDKLogin(true);
        }

        private void OnLoginWX()
        {
            Debug.Log("~~OnLoginBtnClicked!!!");
            if (!mLoginStarted)
            {
                return;
            }
            Debug.Log("~~OnLoginBtnClicked and Start Login!!!");
            // Same gate as OnLogin, but passes false to SDKLogin.
            PlatformSDKInterface.SDKLogin(false);
        }

        private void OnToRegister()
        {
            PopupDialogView.Popup(弹框类型.注册账号);
        }

        protected override void UpdateBefore()
        {
            base.UpdateBefore();
            // While a pack download is tracked, this reflects its progress every frame; e.g.
            // progress 0.42 shows 42.00%.
            if (null != mPakFile)
            {
                更新进度条.value = mPakFile.progress;
                更新进度.text = string.Format("{0}:{1:F2}%", SharedShowStrings.下载进度, mPakFile.progress * 100);
            }
        }

        #region 销毁资源
        protected override void DestroyImpl()
        {
            // Releases every atlas id recorded by DoFillGameObject, but only when 手动删除资源 is set.
            if (手动删除资源)
            {
                UIResourceManager uiResMgr = SingletonMBT<UIResourceManager>.Inst;
                mUsedAtlasList.Clear();
                if (null != uiResMgr)
                {
                    for (Int32 i = 0; i < mUsedAtlasNameList.Count; i++)
                    {
                        uiResMgr.RemoveAtlas((UI图包类型)mUsedAtlasNameList[i]);
                    }
                }
                mUsedAtlasNameList.Clear();
            }
        }
        #endregion

        private static void ConnectPatchServer(object client)
        {
            // Runs on the worker thread started in DoStart. The URL is the update-server base,
            // then Android/, then 版本名 with .txt.
            LoginUIView loginView = client as LoginUIView;

            string versionFileName = loginView.版本名 + ".txt";
            string versionUpdateJsonFile = LoginUIView.更新服地址 + @"Android/" + versionFileName;

            // The text is stored before the flag is set, because DoStart reads mPatchVersionInfo
            // as soon as it sees the flag.
            loginView.mPatchVersionInfo = PlatformTools.DownloadWebString(versionUpdateJsonFile);
            loginView.mPatchServerConnected = true;
        }

        /// <summary>
        /// 安卓切换账号按钮事件
        /// </summary>
        private void OnAndroidSwitchAccount()
        {
            // For SDK_ID 1010 this logs in again through OnLoginWX, which passes false to
            // SDKLogin; other SDKs use their switch-account call.
            if (PlatformSDKInterface.SDK_ID == 1010)
            {
                OnLoginWX();
            }
            else
            {
                PlatformSDKInterface.SDKSwitchLogin();
            }
        }

        /// <summary>
        /// 安卓退出游戏按钮事件
        /// </summary>
        private void OnAndroidExitGame()
        {
            PlatformSDKInterface.SDKExitGame();
        }
    }

    /// <summary>更新包的地址: 在更新服上与版本文件同在 Android/ 下, 差异包在 Diff/, 整包在 Full/</summary>
    public static class PatchURLPaths
    {
        public static string GetUpdatePackRoot(bool diffBundle)
        {
            return LoginUIView.更新服地址 + "Android/" + (diffBundle ? "Diff/" : "Full/");
        }
    }
}
