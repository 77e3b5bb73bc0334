/*
 * Writes a throwaway asset folder with packet lists for the UI, atlas and font, and maps prefab
 * names to scripts through EngineLoop.PrefabScript. It then drives the UI layer frame by frame: a
 * screen opening and closing under the root, popups taking turns, a prompt held back while a
 * loading screen is up, ScrollTableView reusing its rows, and SimpleRichText parsing markup. Every
 * test except the scroll-table one calls LoadUI first to get the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Scrolling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// 参数个数 records how many parameters the screen was opened with, and stays -1 until SetParam
    /// runs.
    /// </summary>
    public class UiTestView : UISingleViewFadePanel<UiTestView>
    {
        public int 参数个数 = -1;
        protected override void SetParam(params object[] ps) { 参数个数 = ps.Length; }
    }

    [Collection("Engine")]
    public class UiFrameworkTests
    {
        // The packets in the engine stand-in's bundle form, and the script index that names each prefab's script.
        static readonly Dictionary<string, Type> ScriptIndex = new Dictionary<string, Type>
        {
            { "NGUI2DRootPanel", typeof(NGUI2DRootPanel) },
            { "人物属性界面", typeof(UiTestView) },
            { "场景Loading界面", typeof(UiTestView) },
            { "确认提示", typeof(PopupDialogView) },
        };
        /// <summary>
        /// The temporary folder is static, so it is made once per process and reused by every later
        /// LoadUI call.
        /// </summary>
        static string assets;

        static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

        static NGUI2DRootPanel LoadUI()
        {
            // Only the first call writes the packet files; later calls point at the same folder.
            if (assets == null)
            {
                assets = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(assets);
                // Each line of the packet names a prefab followed by its type, GameObject.
                File.WriteAllText(Path.Combine(assets, "UIPacket.pg"), string.Join("\n", ScriptIndex.Keys.Select(k => k + " GameObject")));
                File.WriteAllText(Path.Combine(assets, "AtlasPacket.pg"), "UI_主界面通用 UIAtlas\n");
                File.WriteAllText(Path.Combine(assets, "FontPacket.pg"), "SIMHEI UIFont\n");
            }
            StreamAssetHelper.WWWAssetPath = assets + "/";
            // Prefab names missing from ScriptIndex get no script.
            EngineLoop.PrefabScript = n => ScriptIndex.TryGetValue(n, out var t) ? t : null;
            UIResourceManager.LoadAtlasPacket();
            UIResourceManager.LoadUIPacket();
            // Two frames let the packets load before the root is looked for.
            Frames(2);
            // Reuses a root left by an earlier test, or loads one.
            return SingletonMBT<NGUI2DRootPanel>.Inst ?? SharedUIViewData.LoadRootView(null);
        }

        [Fact]
        public void ScreenComesUpUnderTheRootWithItsScriptAndGoesOnClose()
        {
            var root = LoadUI();
            // The two parameters make 参数个数 2, and opening the same screen again returns the
            // existing view.
            var view = SharedUIViewData.LoadUIViewRes<UiTestView>(界面类型.人物属性界面, 1, 2);
            Assert.Same(root.transform, view.transform.parent);
            Assert.Equal("人物属性界面", view.name);
            Assert.Equal(2, view.参数个数);
            Assert.Same(view, SharedUIViewData.LoadUIViewRes<UiTestView>(界面类型.人物属性界面));
            Frames(10);
            Assert.Same(view, UISingleViewFadePanel<UiTestView>.Inst);
            // After ten frames the fade-in is complete and the panel's alpha is 1.
            Assert.Equal(1f, view.RootPanel.alpha);

            root.CloseUI(界面类型.人物属性界面);
            Frames(10);
            // UnityEngine.Object's == compares a destroyed object equal to null, so this checks
            // that the screen was destroyed.
            Assert.True(view == null);
            Assert.Null(root[界面类型.人物属性界面]);
        }

        [Fact]
        public void PopupRunsTheChosenButtonAndTheNextOneWaitsItsTurn()
        {
            LoadUI();
            var pressed = new List<弹框按钮>();
            PopupDialogView.ButtonEventHandler handler = (t, ps) => { pressed.Add(t); return true; };
            var first = PopupDialogView.Popup(弹框类型.确认提示, handler, "标题", "要退出吗");
            Assert.Equal("要退出吗", first.内容.内容);
            // While the first dialog is up, a second Popup returns null and its dialog waits its
            // turn, so WaitDialogCount is 1.
            Assert.Null(PopupDialogView.Popup(弹框类型.确认提示, handler, "第二个"));
            Assert.Equal(1, PopupDialogView.WaitDialogCount);
            Frames(10);

            UICamera.Tap(first.取消按钮.gameObject);
            Assert.Equal(new[] { 弹框按钮.取消 }, pressed.ToArray());
            // Once the first dialog closes, the waiting one comes up and the count drops back to
            // 0.
            Frames(10);
            Assert.True(first == null);
            var second = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Single();
            Assert.Equal("第二个", second.内容.内容);
            Assert.Equal(0, PopupDialogView.WaitDialogCount);

            UICamera.Tap(second.确认按钮.gameObject);
            Assert.Equal(new[] { 弹框按钮.取消, 弹框按钮.确认 }, pressed.ToArray());
            Frames(10);
        }

        [Fact]
        public void PromptReadiedWhileTheSceneLoadsComesUpOnceItHasLoaded()
        {
            var root = LoadUI();
            SharedUIViewData.LoadUIViewRes<UiTestView>(界面类型.场景Loading界面);
            // While the loading screen is open, this brings up no prompt.
            root.ReadyVipExpChanged();
            Assert.Empty(root.GetComponentsInChildren<PopupDialogView>());

            root.CloseUI(界面类型.场景Loading界面);
            // With the loading screen closed, CheckAutoLastUIs brings up the held prompt, titled
            // 查看VIP特权.
            root.CheckAutoLastUIs();
            Assert.Equal("查看VIP特权", root.GetComponentsInChildren<PopupDialogView>().Single().标题.text);
            PopupDialogView.CloseDialogs();
            Frames(10);
        }

        [Fact]
        public void ScrollTableShowsRowsForItsItemsAndReusesThemWhenScrolled()
        {
            // Builds a table with no root: a 200 by 100 clip region and rows 50 high.
            var table = new GameObject("列表").AddComponent<ScrollTableView>();
            table.滚动视图 = new GameObject("视口").AddComponent<ScrollViewport>();
            table.滚动视图.panel.baseClipRegion = new Vector4(0, 0, 200, 100);
            table.transform.parent = table.滚动视图.transform;
            table.元素尺寸 = new Vector2(200, 50);
            table.单元模板 = new GameObject("模板");
            var shown = new Dictionary<GameObject, int>();
            // Each add event carries the item's value in ps[0], so shown maps every row object to
            // the value it displays.
            table.OnItemOpt += (index, opt, item, ps) => { if (opt == TableItemOpt.add) shown[item] = (int)ps[0]; };

            for (int i = 0; i < 10; i++) table.AddItem(i * 100);
            // The 100-high view holds two 50-high rows, and one more row is kept, so ten items use
            // three rows showing 0, 100 and 200.
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(new[] { 0, 100, 200 }, table.Rows.Select(r => shown[r]).OrderBy(v => v));

            // The same three row objects now show items 5 to 7, and the row for 500 sits at y
            // -250, which is 5 × 50 down.
            table.ScrollToIndex(5, false);
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(new[] { 500, 600, 700 }, table.Rows.Select(r => shown[r]).OrderBy(v => v));
            Assert.Equal(5, table.ScrollOnIndex);
            Assert.Equal(-250f, table.Rows.Single(r => shown[r] == 500).transform.localPosition.y);
        }

        [Fact]
        public void RichTextTurnsMarkupIntoColouredLabelsLinksAndSprites()
        {
            LoadUI();
            var rich = new GameObject("富文本").AddComponent<SimpleRichText>();
            rich.视图尺寸 = new Vector2(100, 0);
            rich.字号 = 20;
            // The markup includes a coloured run, a line break, a link closed by aend, and an
            // image given as atlas/sprite.
            rich.SetText("<font color=\"ff0000\">红字</font>普通文字<br><a href=\"ITEM=3\">[物品]</a></aend><image id=\"UI_主界面通用/图标\">");

            var labels = rich.Units.OfType<UILabel>().ToList();
            // At size 20 a 100-wide line fits five characters; 红字 takes two, so 普通文 fills the line
            // and 字 wraps onto the next one.
            Assert.Equal(new[] { "红字", "普通文", "字", "[物品]" }, labels.Select(l => l.text));
            Assert.Equal(Color.red, labels[0].color);
            Assert.Equal(Color.white, labels[1].color);
            Assert.True(labels[2].transform.localPosition.y < labels[1].transform.localPosition.y);
            // The link text becomes a UIHyperLinkLabel holding the href as its data, and the
            // image's sprite is the part after the slash.
            var link = Assert.IsType<UIHyperLinkLabel>(labels[3]);
            Assert.Equal("ITEM=3", link.链接数据);
            Assert.Equal("图标", rich.Units.OfType<UISprite>().Single().spriteName);
        }
    }
}
