using System.Collections.Generic;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Intro;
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
            info.Pos = new Vector3(4f, -6f, 0f);

            Assert.Equal(400.0, info.X, 3);
            Assert.Equal(600.0, info.Y, 3);
            var back = info.Pos;
            Assert.Equal(4f, back.x, 3);
            Assert.Equal(-6f, back.y, 3);
            Assert.Equal(AutoSingleT<SharedGlobalParams>.Inst.ControllerDetph, back.z);
        }

        class LeftPanel : IntroBasePanel
        {
            public readonly List<object[]> Shown = new List<object[]>();
            public override void SetParams(params object[] ps) { Shown.Add(ps); }
        }

        [Fact]
        public void AnIntroTextReachesThePanelOfItsAreaWhileThatPanelLives()
        {
            var go = new GameObject("左侧提示");
            var panel = go.AddComponent<LeftPanel>();
            panel.区域 = IntroPanelArea.left;
            EngineLoop.RunFrame();

            AutoSingleT<IntroTextManager>.Inst.AddLeftIntro("任务完成");
            AutoSingleT<IntroTextManager>.Inst.AddIntroTimer("中间提示", 2f);

            Assert.Single(panel.Shown);
            Assert.Equal("任务完成", panel.Shown[0][0]);

            Object.Destroy(go);
            EngineLoop.RunFrame();
            Assert.Null(AutoSingleT<IntroTextManager>.Inst[IntroPanelArea.left]);
        }
    }
}
