/*
 * Shows a small popup at a tapped scene point that lists the NPCs and players there, and routes a
 * tap on an entry to the matching follow-up view. SetParam places and mirrors the popup, sorts the
 * players by level and fills the name slots. It also records in mObjects which character each slot
 * stands for. OnSelectObj reads that map to decide what to open and always closes the popup
 * afterwards. mPlayerList is kept so that a tap on any object not in the map can open the full
 * player list.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Task;
using Assets.Script.UIView.Main;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Script.UIView.Popup
{
    public class SceneObjectDialog : TouchWaitTouchedDialog
    {
        public GameObject 旋转底板;

        /// <summary>
        /// Name slots, indexed in parallel with 摆擂状态 and 修炼状态. The parent of each label is the slot
        /// object that is shown or hidden and used as the mObjects key.
        /// </summary>
        public UILabel[] 对象名;

        public GameObject[] 摆擂状态;

        public GameObject[] 修炼状态;

        public UISprite 圈圈;

        private List<Player> mPlayerList;

        private static Comparison<Player> pk;

        /// <summary>
        /// Maps each filled slot's object to its character. It is rebuilt on every SetParam call
        /// that gets three parameters.
        /// </summary>
        private Dictionary<GameObject, ICharacter> mObjects = new Dictionary<GameObject, ICharacter>();

        protected override void SetParam(params object[] ps)
        {
            // Expects exactly world position, NPC list and player list, in that order. Any other
            // count returns early and leaves the previous contents untouched.
            if (ps.Length != 3)
            {
                return;
            }
            // Cleared first because Dictionary.Add throws on a key that is already present, and
            // the same slot objects are used again on each call.
            this.mObjects.Clear();
            Vector3 worldPos = (Vector3)ps[0];
            List<Npc> npcs = ps[1] as List<Npc>;
            this.mPlayerList = (ps[2] as List<Player>);
            // Sorts in descending order of level, so levels 10, 30, 20 become 30, 20, 10. Equal
            // levels compare as 0, and List.Sort does not keep their original order.
            this.mPlayerList.Sort(delegate (Player p1, Player p2)
            {
                if (p1.Lvl > p2.Lvl)
                {
                    return -1;
                }
                if (p1.Lvl < p2.Lvl)
                {
                    return 1;
                }
                return 0;
            }
            );
            // Converts the scene position to NGUI space. When it lies right of centre (x > 0),
            // scaleX becomes −1 and the base is mirrored horizontally.
            Vector3 position = NGUIUtil.U3DWorldPos2NGUIWorldPos(worldPos);
            base.transform.position = position;
            float scaleX = 1f;
            if (position.x > 0f)
            {
                scaleX = -1f;
            }
            Vector3 localScale = this.旋转底板.transform.localScale;
            localScale.x = scaleX;
            this.旋转底板.transform.localScale = localScale;
            // NPCs fill slots first, then players. With one NPC, five players and six slots, slot
            // 0 gets the NPC and slots 1–3 get players 0–2. Slots 4 and 5 are skipped because
            // entries remain, so only indexes 0–3 ever receive an entry. A slot is hidden only
            // once both lists are used up.
            int npcIndex = 0;
            int playerIndex = 0;
            for (int i = 0; i < this.对象名.Length; i++)
            {
                // Every slot label gets the same x scale as the base, whether it is filled or not.
                localScale = this.对象名[i].transform.localScale;
                localScale.x = scaleX;
                this.对象名[i].transform.localScale = localScale;
                if (npcIndex < npcs.Count)
                {
                    if (i >= 4)
                    {
                        continue;
                    }
                    this.对象名[i].text = npcs[npcIndex].Name;
                    this.对象名[i].transform.parent.gameObject.SetActive(true);
                    this.mObjects.Add(this.对象名[i].transform.parent.gameObject, npcs[npcIndex]);
                    this.摆擂状态[i].SetActive(false);
                    this.修炼状态[i].SetActive(false);
                    npcIndex++;
                }
                else if (playerIndex < this.mPlayerList.Count)
                {
                    if (i >= 4)
                    {
                        continue;
                    }
                    Player player = this.mPlayerList[playerIndex];
                    // A player entry shows the name and, on a second line, the level followed by
                    // the 级 suffix.
                    this.对象名[i].text = this.mPlayerList[playerIndex].ActorName + "\n" + this.mPlayerList[playerIndex].Lvl.ToString() + SharedShowStrings.级.ToString();
                    this.对象名[i].transform.parent.gameObject.SetActive(true);
                    this.mObjects.Add(this.对象名[i].transform.parent.gameObject, player);
                    if (null != player)
                    {
                        // localScale here is the label's scale with x set to scaleX, so the status
                        // icons mirror along with the label.
                        this.摆擂状态[i].transform.localScale = localScale;
                        this.摆擂状态[i].SetActive(player.InState(ActorState.Ring));
                        this.修炼状态[i].transform.localScale = localScale;
                        this.修炼状态[i].SetActive(player.InState(ActorState.OfflineWorks));
                    }
                    else
                    {
                        this.摆擂状态[i].SetActive(false);
                        this.修炼状态[i].SetActive(false);
                    }
                    playerIndex++;
                }
                else
                {
                    this.对象名[i].transform.parent.gameObject.SetActive(false);
                }
            }
        }

        protected override object[] GetParams(弹框按钮 t)
        {
            return base.GetParams(t);
        }

        private void OnSelectObj(GameObject go)
        {
            // A tapped object that is not a filled slot opens the player list instead, but only if
            // the main view exists.
            if (this.mObjects.ContainsKey(go))
            {
                ICharacter character = this.mObjects[go];
                if (null != character)
                {
                    if (character.IsPlayer)
                    {
                        Player player = character as Player;
                        if (null != player)
                        {
                            // A player whose BaseInfo reports InRing opens the ring view bound to
                            // that player. Otherwise the player function list opens with the actor
                            // ID and name.
                            if (null != player && null != player.BaseInfo && player.BaseInfo.InRing)
                            {
                                RingRoomView ringRoomView = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面, null);
                                ringRoomView.BindPlayer(player);
                            }
                            else
                            {
                                PopupDialogView.Popup(弹框类型.玩家功能列表, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject, new object[]
                                {
                                    player.ActorID,
                                    player.ActorName
                                });
                            }
                        }
                    }
                    else if (character.IsNpc)
                    {
                        Npc npc = character as Npc;
                        // The NPC menu opens only when the NPC's table entry has at least one task
                        // or function. Otherwise the tap just closes the popup.
                        NpcLuaTable.ValDesc valDesc = NpcLuaTable.Inst[npc.NpcID];
                        if (null != valDesc && ((valDesc.TaskData.Count > 0) || (valDesc.Functions != null && valDesc.Functions.Length > 0)))
                        {
                            PopupDialogView.Popup(弹框类型.NPC功能列表, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject, new object[]
                            {
                                npc
                            });
                        }
                    }
                }
            }
            else if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                PopupDialogView.Popup(弹框类型.更多玩家列表, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject, new PopupDialogView.ButtonEventHandler(UISingleViewFadePanel<NoFightMainView>.Inst.OnPopupPlayerFuncs), new object[]
                {
                    this.mPlayerList
                });
            }
            // Runs for every outcome, including taps that open nothing.
            this.OnClose();
        }
    }
}
