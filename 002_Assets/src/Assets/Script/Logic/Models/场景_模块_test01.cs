/*
 * Sets up a test scene without a server: it fills the local player's info with a fixed id, name,
 * job 1, level 1 and position (100, -1000), then builds the player's controller from that info.
 */
using Assets.Script.Controllers;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Logic.Models
{
	class 场景_模块_test01:LogicModelBase<场景_模块_test01>
	{
		protected override bool InitImpl()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo();
            LocalPlayer.Inst.BaseInfo.actorId = "1";
            LocalPlayer.Inst.BaseInfo.Name = "localuser";
            LocalPlayer.Inst.BaseInfo.Job = 1;
            LocalPlayer.Inst.BaseInfo.X = 100;
            LocalPlayer.Inst.BaseInfo.Y = -1000;
            LocalPlayer.Inst.BaseInfo.Lv = 1;
            LocalPlayer.Inst.BuildController();

            return true;
        }
    }
}
