/*
 * Turns a trigger volume into a teleport point in the scene. Start runs only when
 * InSceneLogicModel.Inst exists: it requests the portal effect asynchronously and puts a radar
 * sprite under the shared RadarMapRoot, and OnEffectLoaded later attaches a copy of the effect.
 * OnTriggerEnter reacts only to the local player's controller. It stops the player, then sends an
 * enter request, sends a scene request, or opens the single-player copy view.
 * SharedScenesInfo.LoadScenePageName is shared state that stops that view from reopening until
 * OnTriggerExit clears it.
 */
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Objects
{
    public class SceneTransPoint : MonoBehaviour, ITransPoint
    {
        /// <summary>
        /// 是否是章节传送点
        /// </summary>
        public bool 章节关卡传送 = false;

        /// <summary>
        /// 目标场景名称
        /// </summary>
        public string 目标场景名称;

        /// <summary>
        /// 章节副本入口ID，仅是章节关卡传送的传送点可填写此内容
        /// </summary>
        public int 章节入口ID = -1;

        /// <summary>
        /// 传送点特效对象
        /// </summary>
        private GameObject mEffect;

        /// <summary>
        /// Radar-map marker, created in Start only inside a scene and destroyed in OnDestroy.
        /// </summary>
        private U3DGUI.U3DSprite mRadarFlag;

        private void Start()
        {
            //战斗内不生效
            if (null == Logic.Models.InSceneLogicModel.Inst)
            {
                // Returning here leaves mEffect and mRadarFlag null, so no effect or marker exists
                // for this point.
                return;
            }
            string 模型 = string.Empty;
            if (章节关卡传送)
            {
                模型 = "场景传送阵";
            }
            else
            {
                模型 = "场景传送阵";
            }

            // Loading is asynchronous, so the effect appears only when OnEffectLoaded is called
            // back.
            Loader.EffectResourceManager.OnLoadEffect(模型, OnEffectLoaded);
            // All points share one radar root: the first point to start creates it on layer 30,
            // marked static, and later points reuse it.
            if (null == Effects.RenderTargert.RadarMapRenderTarget.RadarMapRoot)
            {
                Effects.RenderTargert.RadarMapRenderTarget.RadarMapRoot = new GameObject("RadarMapRoot")
                {
                    layer = 30,
                    isStatic = true
                }.transform;
            }
            mRadarFlag = U3DGUI.U3DSprite.CreateSprite(UIHlp.UI图包类型.UI_主界面通用, "传送阵", 7,
                Effects.RenderTargert.RadarMapRenderTarget.RadarMapRoot, 0, 0, 30);
            // The marker takes this point's local position as its position under the radar root.
            mRadarFlag.CacheTrans.localPosition = transform.localPosition;
            mRadarFlag.CacheTrans.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            mRadarFlag.Pivot = U3DGUI.U3DSprite.Pivot_CenterBottom;
            mRadarFlag.gameObject.isStatic = true;
        }

        private void OnEffectLoaded(GameObject loaded, params object[] ps)
        {
            if (null == loaded)
                return;
            Transform t = loaded.transform;
            if (null != t)
            {
                // The loaded asset is cloned, so each point owns its own effect instance.
                mEffect = Instantiate(loaded) as GameObject;
                Transform et = mEffect.transform;
                mEffect.SetActive(true);
                mEffect.name = t.name;
                // Parenting to this point makes the effect move with it and be destroyed along
                // with it.
                et.parent = transform;
                if (章节关卡传送)
                {
                    // Chapter points place their effect 0.2 units below the point.
                    et.localPosition = new Vector3(0, -0.2f, 0);
                }
                else
                {
                    et.localPosition = Vector3.zero;
                }
                //缩放注意
                et.localScale = Tools.SingletonMBT<UIView.NGUI2DRootPanel>.Inst.transform.localScale;
                et.localRotation = Shared.SharedGlobalParams.IdentityQuat;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // The collider counts only if its parent is the local player's controller object.
            if (null != other.transform.parent && other.transform.parent.gameObject == Assets.Script.Objects.Characters.LocalPlayer.Inst.Controller)
            {
                //玩家自动寻路中，如果目标非此传送点，直接忽略
                if (Controllers.H2DLocalPlayerController.LocalPlayerController.AutoMoving && Controllers.H2DLocalPlayerController.LocalPlayerController.FindWayTransPoint != this)
                {
                    return;
                }
                // Halts the player where it stands before any request is sent.
                Assets.Script.Objects.Characters.LocalPlayer.Inst.OnStopMove(Assets.Script.Objects.Characters.LocalPlayer.Inst.CtrlTrans.localPosition, true);
                Controllers.H2DLocalPlayerController.LocalPlayerController.StopMove();
                //通知服务器我要传送
                if (章节关卡传送)
                {
                    // Chapter points send an enter request wrapped in a screen-locking message,
                    // and no scene name or ID goes with it.
                    Network.TcpIP.TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterTransPoint>.Create());
                }
                else
                {
                    if (-1 == 章节入口ID)
                    {
                        // The scene table maps the name to an ID. A -1 result, or no row for that
                        // ID, logs an error and sends nothing.
                        int 目标场景ID = LuaSupport.LuaDataTable.SceneLuaTable.Inst[目标场景名称];
                        if (-1 == 目标场景ID || null == LuaSupport.LuaDataTable.SceneLuaTable.Inst[目标场景ID])
                        {
                            Debug.LogError("传送点中出现未知的场景名称:" + 目标场景名称);
                            return;
                        }
                        // Requests the move as a current-channel chat message of "@g " plus the
                        // ID, so scene 12 gives "@g 12".
                        Network.TcpIP.TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_Chat>
                            .Create(聊天频道.当前, string.Empty, string.Empty, "@g " + 目标场景ID.ToString(),
                                string.Empty, null));
                    }
                    else
                    {
                        // The view opens only if no page is recorded yet and this entry ID has a
                        // copy scene, so standing inside or re-entering before leaving does not
                        // open it twice.
                        if (string.IsNullOrEmpty(Shared.SharedScenesInfo.LoadScenePageName) && UIView.CopyScene.SingledCopySceneView.HasCopyScene(章节入口ID))
                        {
                            var cv = UIHlp.SharedUIViewData.LoadUIViewRes<UIView.CopyScene.SingledCopySceneView>(UIHlp.界面类型.单人副本界面);
                            cv.章节入口ID = 章节入口ID;
                            // Recording the page name is what blocks later triggers from loading
                            // the view again.
                            Shared.SharedScenesInfo.LoadScenePageName = UIHlp.界面类型.单人副本界面.ToString();

                        }
                        // This branch only opens UI and sends no server message.
                        return;
                    }
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Only non-chapter points clear the guard, which lets the copy view open on the next
            // entry. Chapter points leave it unchanged.
            if (!章节关卡传送)
            {
                Shared.SharedScenesInfo.LoadScenePageName = string.Empty;
            }
        }

        private void OnDestroy()
        {
            // mRadarFlag is null when Start returned early outside a scene.
            if (null != mRadarFlag)
            {
                U3DGUI.U3DSprite.DestroySprite(mRadarFlag);
            }
        }
    }
}
