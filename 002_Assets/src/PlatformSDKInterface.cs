/*
 * Bridge between the game and the Android activity. Static methods forward init, login, logout,
 * payment, toolbar and role-info requests to the current Unity activity through
 * AndroidJavaObject.Call, and the private On* handlers receive string results that update the
 * shared Logined and LoginLocked flags and move the login or in-scene models. Configuration is
 * read once from the "PlatformSDK" text resource. Its first line becomes SDK_ID, which picks the
 * argument lists for login, payment and role info. mActivity must be set by Awake or SDKInit
 * before any other static call.
 */
using Assets.Script.CDebug;
using Assets.Script.Logic.Models;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;
using System;
using System.Timers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Assets.Script.LuaSupport;
using Assets.Script.Logic.ViewModels;

public class SDKConst
{
	public const int appid = 0;
	public const string appKey = "";
	public const int type = 0;
}

public class PlatformSDKInterface : MonoBehaviour
{
	public delegate void SDKEventHandler(bool succ);

    /// <summary>
    /// Set to true once OnSDKLogin has sent the SDK login message to the server.
    /// </summary>
    public static bool LoginSender { get; set; }
    private static string APP_ID = string.Empty;
    private static string APP_KEY = string.Empty;
    private static string SECRET_KEY = string.Empty;
    private static string MERCHANT_ID = string.Empty;
    private static string PAYMENT_KEY = string.Empty;
    private static string SERVER_SEQ_NUM = string.Empty;
    private static string BUNDLE_IDENTIFIER = string.Empty;
    private static string KEY_STORE = string.Empty;
    private static string KEY_STORE_PWD = string.Empty;
    /// <summary>
    /// Filled from the first field of the OnStartLogin data; the 1008 payment branch appends it to
    /// the order string.
    /// </summary>
    private static string SDKUserID = string.Empty;

    /// <summary>
    /// Stored by SDKInit; OnInitOvered calls it with true and OnInitFailed with false.
    /// </summary>
    private static SDKEventHandler OnInited;
	private static PlatformSDKInterface Inst;
	private static AndroidJavaObject mActivity;
	/// <summary>
	/// 是否登录成功
	/// </summary>
	private static bool Logined;
	/// <summary>
	/// SDKLogin sets this after starting a login and only logs its current value, so it does not
	/// block a second call. Failure, cancel, session loss, logout, init failure and exit-cancel
	/// callbacks clear it.
	/// </summary>
	public static bool LoginLocked;

    /// <summary>
    /// TryParse leaves this at 0 when the first config line is missing or not numeric.
    /// </summary>
    public static int SDK_ID;
    /// <summary>
    /// Makes the 1008 branch of SDKSaveRoleInfo send saveGameInfo only once per process.
    /// </summary>
    static bool HWUserInfoSaved;

	void Awake()
	{
        Inst = this;
		TryInstanceActivity();
	}

    /// <summary>
    /// Guarded by mActivity being null, so the config resource is parsed once after the activity is
    /// found. If the activity lookup returns null, both steps run again on the next call.
    /// </summary>
    private static void TryInstanceActivity()
    {
        if (null == mActivity)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                mActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            if (mActivity == null)
            {
                Debug.LogError("~~~~``mActivity == null!!!!!");
            }
            else
            {
                Debug.Log("android activity instanced!!!");
            }

            //显示当前包使用的SDK信息
            TextAsset textasset = Resources.Load<TextAsset>("PlatformSDK");
            Debug.Log("PlatformSDK loaded");
            // Only "\r\n" separates lines. A file with "\n" endings yields a single line, TryParse
            // then fails, and SDK_ID stays 0.
            string[] lines = textasset.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            // Lines map in order to SDK_ID, APP_ID, APP_KEY, SECRET_KEY, MERCHANT_ID, PAYMENT_KEY
            // and SERVER_SEQ_NUM. Any missing line leaves its field as it was.
            if (lines.Length > 0)
                int.TryParse(lines[0], out SDK_ID);
            if (lines.Length > 1)
                APP_ID = lines[1];
            if (lines.Length > 2)
                APP_KEY = lines[2];
            if (lines.Length > 3)
                SECRET_KEY = lines[3];
            if (lines.Length > 4)
                MERCHANT_ID = lines[4];
            if (lines.Length > 5)
                PAYMENT_KEY = lines[5];
            if (lines.Length > 6)
                SERVER_SEQ_NUM = lines[6];
        }
    }

    public static void GameResLoaded()
    {
    }

	/// <summary>
	/// The server connection is closed even when not logged in. The SDK logout is requested only
	/// when logged in, and its result arrives in OnStartLogout.
	/// </summary>
	public static void BackToLogin()
	{
		AutoSingleT<TcpIPNetwork>.Inst.Close(false);
		if (GetCurrentLoginState() != 1)
			return;
        SDKLogout(1);
	}

	public static int GetCurrentLoginState()
	{
		return Logined ? 1 : 0;
	}

	public static string GetUserID()
	{
		return string.Empty;
	}

	/* 进行SDK 初始化控制
     */
	public static void SDKInit(SDKEventHandler callback, string callObjName)
	{
        // Runs first so the config fields are loaded before they are passed to startInit in this
        // fixed order of seven arguments.
        TryInstanceActivity();
        OnInited = callback;
        mActivity.Call("startInit", new object[7]{callObjName, APP_ID, APP_KEY, SECRET_KEY, MERCHANT_ID, PAYMENT_KEY, SERVER_SEQ_NUM});
	}

	public static void SDKLogin(bool isQQ = true)
	{
		if (LoginLocked)
			Debug.LogWarning("SDKLogin:LoginLocked");
		else
			Debug.LogWarning("******SDKLogin:LoginNotLocked");
		// Drops any open connection and logs out an existing SDK session before starting a new
		// login.
		AutoSingleT<TcpIPNetwork>.Inst.Close(false);
		if (GetCurrentLoginState() != 0)
			SDKLogout(1);
        // For SDK_ID 1010, startLogin gets "yes" or "no" from isQQ; other SDKs call it with no
        // arguments.
        if (SDK_ID == 1010)
        {
            mActivity.Call("startLogin", new object[1] { isQQ ? "yes" : "no" });
        }
        else
        {
            mActivity.Call("startLogin");
        }
		// Connects to the login server now so OnSDKLogin can send the SDK credentials as soon as
		// the login callback arrives.
		AutoSingleT<TcpIPNetwork>.Inst.ConnectLoginServer(SharedGlobalParams.LoginHost, SharedGlobalParams.LoginPort);
		LoginLocked = true;
	}

	public static void SDKShowToolBar()
	{
		mActivity.Call("showFlyingIcon", new object[1]{true});
	}

	public static void SDKHideToolBar()
	{
		mActivity.Call("showFlyingIcon", new object[1]{false});
	}

	public static void SDKShowUserCenter()
	{
		mActivity.Call("showMemberCenter");
	}

	public static void SDKPause()
	{
	}

	/* 发起支付前调用
	*  返回:
	*        int 0
	*/
	public static int SDKUniPayAsyn(string cooOrderSerial, int productId, string productName, float productPrice, int productCount, int zoneID, string serverName, string roleID, string roleName, int vipLv, int lv)
	{
        int page = 0;

        // The price passed on is the total. Example: 2 items at 6 gives 12, and for 1010 this is
        // further multiplied by PayMoneyScale (with a scale of 10, 120).
        if (SDK_ID == 1010)
        {
            productPrice = productCount * productPrice * SharedGlobalParams.PayMoneyScale;
        }
        else
        {
            productPrice = productCount * productPrice;
        }
        
        //平台计费点
        string extern_ = string.Empty;
        // Every branch builds the order string from PayPrefix with cooOrderSerial and roleID. 1008
        // appends "z" plus SDKUserID, and 1003 also passes the player's gold as an extra last
        // argument.
        switch (SDK_ID)
        {
            case 1003:
                mActivity.Call("startPay", productPrice, productName, productId.ToString(), string.Format(SharedGlobalParams.PayPrefix, cooOrderSerial, roleID), serverName, zoneID.ToString(), roleName, GetUserID(), roleID, vipLv, lv, LocalPlayer.Inst.ConsumeInfo.Gold);
                break;
            case 1008:
                extern_ = string.Format(SharedGlobalParams.PayPrefix, cooOrderSerial, roleID) + "z" + SDKUserID;
                mActivity.Call("startPay", productPrice, productName, productId.ToString(), extern_, serverName, zoneID.ToString(), roleName, GetUserID(), roleID, vipLv, lv);
                break;
            default:
                extern_ = string.Format(SharedGlobalParams.PayPrefix, cooOrderSerial, roleID);
                mActivity.Call("startPay", productPrice, productName, productId.ToString(), extern_, serverName, zoneID.ToString(), roleName, GetUserID(), roleID, vipLv, lv);
                break;
        }
		return page;
	}

	/* 退出时调用 可以登出之后切换帐号重新登录 
	*  入参:
	*        int param 参数 
	*  返回:
	*        int 0
	*/
	public static int SDKLogout(int param)
	{
        int page = 0;
        // The result arrives through OnStartLogout or OnLogoutFailed.
        mActivity.Call("startLogout");
		return page;
	}

	public static void SDKSwitchLogin()
	{
		mActivity.Call("startSwitchLogin");
	}

	public static void SDKExitGame()
	{
		mActivity.Call("startExitGame");
	}

	/// <summary>
	/// SDK IDs 1008, 1004 and 1006 each send a different argument list, and only 1004 includes
	/// ActorID. Other IDs send nothing. The server values come from SharedServerList.Selected, so a
	/// server must already be selected.
	/// </summary>
	public static void SDKSaveRoleInfo()
	{
        if (SDK_ID == 1008)
        {
            if (!HWUserInfoSaved)
            {
                LocalPlayer localPlayer = LocalPlayer.Inst;
                mActivity.Call("saveGameInfo", new object[4] { localPlayer.Lvl, localPlayer.ActorName, SingletonT<SharedServerList>.Inst.Selected.serverName, SingletonT<SharedServerList>.Inst.Selected.serverId });
                HWUserInfoSaved = true;
            }
        }
        else if (SDK_ID == 1004)
        {
            LocalPlayer localPlayer = LocalPlayer.Inst;
            mActivity.Call("saveGameInfo", new object[5] { localPlayer.Lvl, localPlayer.ActorName, localPlayer.ActorID, SingletonT<SharedServerList>.Inst.Selected.serverName, SingletonT<SharedServerList>.Inst.Selected.serverId });
        }
        else if (SDK_ID == 1006)
        {
            LocalPlayer localPlayer = LocalPlayer.Inst;
            mActivity.Call("saveGameInfo", new object[4] { localPlayer.Lvl, localPlayer.ActorName, SingletonT<SharedServerList>.Inst.Selected.serverName, SingletonT<SharedServerList>.Inst.Selected.serverId });
        }
	}

	//AndroidPluginCallBack相关
	void OnInitOvered(string data)
	{
		Debug.Log("SDK：初始化完成:" + data);
        // The callback is not cleared after use, so a later init result would call it again.
        if (OnInited != null)
            OnInited(true);
	}

	void OnInitFailed(string data)
	{
		Debug.Log("SDK：初始化失败:" + data);
		LoginLocked = false;
        if (OnInited != null)
            OnInited(false);
	}

	/// <summary>
	/// Returns to the login scene from inside a game scene, or resets the login model's state if
	/// that is the active one.
	/// </summary>
	void OnSessionInvalid(string data)
	{
		Debug.Log("SDK：会话失败:" + data);
		Logined = false;
		if (null != InSceneLogicModel.Inst)
			InSceneLogicModel.Inst.BackToLoginScene(弹框按钮.确认);
		else if (null != LoginLogicModel.Inst)
			LoginLogicModel.Inst.ChangeState(LoginLogicModel.状态类型.登陆);
		LoginLocked = false;
	}

	/* SDK登录成功回调
	*  入参:
	*        string data 用户ID#token#appId#用户昵称
	*/
	void OnStartLogin(string data)
	{
        Debug.Log("SDK：登陆成功:" + data);
        string[] SDKinfo = data.Split("#".ToCharArray());
        SDKUserID = SDKinfo[0];
        string sessionToken = SDKinfo[1];
        string appId = SDKinfo[2];
        string userName = SDKinfo[3];
        mActivity.Call("setInitLocation", 3);
		Logined = true;
		OnSDKLogin(SDKUserID, sessionToken);
	}

	/* SDK 登陆正在执行回调
	*  入参:
	*        String data 默认传递 "Login Proc Running"
	*        
	*/
	void OnLoginProc(string data)
	{
		Debug.Log("SDK：登陆正在执行，不要重复操作:" + data);
	}

	/* SDK登录失败回调
	*  入参:
	*        code 错误码 data 登陆时未知错误
	*        message 错误消息
	*/
	void OnLoginFailed(string data)
	{
		Debug.Log("SDK：登陆失败:" + data);
		Logined = false;
		LoginLocked = false;
	}

	/* SDK登录取消回调
	*  入参:
	*        code 错误码 data 登陆时用户取消
	*        message 错误消息
	*/
	void OnLoginCanceled(string data)
	{
		Debug.Log("SDK：登陆取消:" + data);
		Logined = false;
		LoginLocked = false;
	}

	/* SDK支付成功回调
	*  入参:
	*        String data 默认传递 订单号
	*/
	void OnStartPay(string data)
	{
		Debug.Log("SDK：支付成功:" + data);
	}

	/* SDK 支付取消回调
	*  入参:
	*        String data 默认传递 订单号
	*/
	void OnPayCanceled(string data)
	{
		Debug.Log("SDK：支付取消:" + data);
	}

	/* SDK 已购买过该商品不允许重购回调
	*  入参:
	*        String data 默认传递 订单号
	*/
	void OnAlreadyPaying(string data)
	{
		Debug.Log("SDK：您已经购买过，无需购买:" + data);
	}

	/* SDK 购买过程同时指向两次及以上的情况回调
	*  入参:
	*        String data 默认传递 订单号+"|"+产品ID
	*/
	void OnErrorPayingNotRepet(string data)
	{
		Debug.Log("SDK：正在执行购买过程，不要重复操作:" + data);
	}

	/* SDK 没有登录SDK的情况下发起支付回调
	*  入参:
	 *  String data 默认传递 订单号+"|"+产品ID
	*/
	void OnErrorPayingOffline(string data)
	{
		Debug.Log("SDK：您还没有登陆，请先登陆后在进行支付:" + data);
	}

	/* SDK验证信息正常，但支付结果失败回调
	*  入参:
	*        String data 默认传递 订单号
	*/
	void OnPayFailed(string data)
	{
		Debug.Log("SDK：支付失败:" + data);
	}

	/* SDK 支付结果未知
	*  入参:
	*        String data 默认传递 订单号
	*/
	void OnPayResultUnknow(string data)
	{
		Debug.Log("SDK：支付结果未知 :" + data);
	}

	/* SDK 切换登陆（普通登陆）成功
	*  入参:
	*        String data 切换登陆成功返回userId
	*/
	void OnSwitchLoginSuccessed(string data)
	{
		Debug.Log("SDK：切换账号成功 :" + data);
	}

	/* SDK 切换登陆（普通登陆）失败
*  入参:
*        String data 切换登陆失败
*/
	void OnSwitchLoginFailed(string data)
	{
		Debug.Log("SDK：切换账号失败 :" + data);
	}

	/* SDK 切换登陆被取消回调
	*/
	void OnSwitchLoginCanceled(string data)
	{
		Debug.Log("SDK：切换账号被取消 :" + data);
	}

	/* SDK 登出成功
	*  入参:
	*        String data 默认传递 "Logout"
	*/
	void OnStartLogout(string data)
	{
		Debug.Log("SDK：登出成功:" + data);
		Logined = false;
		SDKHideToolBar();
		if (null != InSceneLogicModel.Inst)
			InSceneLogicModel.Inst.BackToLoginScene(弹框按钮.确认);
		else if (null != LoginLogicModel.Inst)
			LoginLogicModel.Inst.ChangeState(LoginLogicModel.状态类型.登陆);
		LoginLocked = false;
	}

	/* SDK 登出失败
	*  入参:
	*        String data 默认传递 logoutId
	*/
	void OnLogoutFailed(string data)
	{
		Debug.Log("SDK：登出失败:" + data);
	}

	/* SDK 用户点击取消退出回调接口
	*  入参:
	*        String data 默认传递 "Exit Game Cancel"
	*        
	*/
	void OnExitGameCanceled(string data)
	{
		Debug.Log("SDK：退出游戏被取消:" + data);
		LoginLocked = false;
	}

	/* SDK 获取用户信息成功回调
	*  入参:
	*        String uid 用户ID
	*        String username 用户昵称
	*        String isAuth 是否认证 0 未认证 ，1 已认证
	*        String realName 真实姓名
	*        String email 邮箱
	*        String phone 手机
	*        String idcard 身份证
	*/
	void OnGetUserInfo(string data)
	{
		Debug.Log("SDK：获取用户信息成功:" + data);
		string[] dataArray = data.Split("#".ToCharArray());
		string uid = dataArray[0];
		string username = dataArray[1];
		string isAuth = dataArray[2];
		string realName = dataArray[3];
		string email = dataArray[4];
		string phone = dataArray[5];
		string idcard = dataArray[6];
	}

	/* SDK 获取用户信息失败回调
	*  入参:
	*        String data 默认传递 "UserInfo Failed"
	*/
	void OnGetUserInfoFailed(string data)
	{
		Debug.Log("SDK：获取用户信息失败:" + data);
	}

	/* SDK 注册实名成功回调
	*  入参:
	*        String data 默认传递 "Real name registration succeeded!"
	*/
	void OnRealNameRegisterOK(string data)
	{
		Debug.Log("SDK：注册实名成功:" + data);
	}	

	/* SDK 注册实名失败回调
	*  入参:
	*        String data 默认传递 "Real name registration failed!"
	*/
	void OnRealNameRegisterFailed(string data)
	{
		Debug.Log("SDK：注册实名失败:" + data);
	}	

	/* SDK 实名认证查询 认证信息正确
	*  入参:
	*        String data 默认传递 "Real name registration succeeded!"
	*/
	void OnAntiAddictionQuery_YES(string data)
	{
		Debug.Log("SDK：实名认证查询:成年." + data);
	}

	/* SDK 实名认证查询认证信息不正确
	*  入参:
	*        String data 默认传递 "Real name registration failed!"
	*/
	void OnAntiAddictionQuery_NO(string data)
	{
		Debug.Log("SDK：实名认证查询:未成年." + data);
	}

	/* SDK 实名认证查询 无此用户数据
	*  入参:
	*        String data 默认传递 "Real name registration failed!"
	*/
	void OnAntiAddictionQuery_NoExist(string data)
	{
		Debug.Log("SDK：实名认证查询:无此用户数据." + data);
	}

	/* SDK 实名认证查询认证接口调用失败
	*  入参:
	*        String data 默认传递 "Real name registration failed!"
	*/
	void OnAntiAddictionQueryFailed(string data)
	{
		Debug.Log("SDK：实名认证查询失败:" + data);
	}

	/// <summary>
	/// Does nothing unless LoginLogicModel exists. It reconnects if the socket opened by SDKLogin
	/// has dropped, then sends the SDK user id, token and SDK_ID wrapped in a lock-screen message.
	/// </summary>
	private static void OnSDKLogin(string uni, string token)
	{
		if (null != LoginLogicModel.Inst)
		{
            if (!AutoSingleT<TcpIPNetwork>.Inst.Connected)
            {
                AutoSingleT<TcpIPNetwork>.Inst.ConnectLoginServer(SharedGlobalParams.LoginHost, SharedGlobalParams.LoginPort);
            }
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_LoginSDK>.Create(uni, token, SDK_ID));
            Debug.Log("connect to " + SharedGlobalParams.LoginHost + ":" + SharedGlobalParams.LoginPort + "Logining[" + uni + "-" + token + "]");
			LoginSender = true;
		}
	}

	/// <summary>
	/// Unity reports the Android back button as Escape, so each press asks the SDK to exit; a
	/// cancel comes back via OnExitGameCanceled.
	/// </summary>
	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
			return;

		SDKExitGame();
	}
}
