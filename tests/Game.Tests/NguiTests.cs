using System.Linq;
using Assets.Script.Tools;
using Assets.Script.U3DGUI;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class NguiTests
    {
        [Fact]
        public void InputExSubmitReachesItsHandlerWithTheTypedText()
        {
            // Starts with nothing selected, so Type has to give this field the focus itself.
            UICamera.selectedObject = null;
            var go = new GameObject("输入框");
            var input = go.AddComponent<UIInputEx>();
            string submitted = null;
            // The handler reads the text through UIInput.current, the input whose submit is being
            // handled.
            EventDelegate.Add(input.onSubmit, () => submitted = UIInput.current.value);

            Assert.True(UICamera.Type(go, "你好 world", true));
            Assert.Equal("你好 world", submitted);

            // A selection check that says no keeps the field from taking the focus, so nothing is typed.
            UICamera.selectedObject = null;
            // Only the selection check is added, so the earlier text stays and the refused "!"
            // never reaches the value.
            input.OnSelectCheck += selected => false;
            Assert.False(UICamera.Type(go, "!", true));
            Assert.Equal("你好 world", input.value);
        }

        [Fact]
        public void ImageNumberShowsTheDigitsOfItsText()
        {
            // The image number depends on the resource manager singleton, so one is created only
            // if no earlier test made it.
            if (SingletonMBT<UIResourceManager>.Inst == null) new GameObject("UIResourceManager").AddComponent<UIResourceManager>();
            var atlas = new GameObject("公用数字图包1").AddComponent<UIAtlas>();
            atlas.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored")) { mainTexture = new Texture2D(64, 16) { name = "数字" } };
            // Ten sprites 6 pixels wide, side by side and named 金0 to 金9; the Format "金" picks
            // them as prefix plus digit.
            for (int d = 0; d < 10; d++) atlas.spriteList.Add(new UISpriteData { name = "金" + d, x = d * 6, width = 6, height = 10 });
            U3DImageNumber.CommonNumberAtlas = atlas;

            var number = new GameObject("伤害").AddComponent<U3DImageNumber>();
            number.Format = "金";
            number.Text = "305";
            EngineLoop.RunFrame();
            var digits = number.GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform).ToList();
            // Each digit's child object is named after its digit, in the text's order.
            Assert.Equal(new[] { "3", "0", "5" }, digits.Select(t => t.name));
            Assert.True(digits[0].localPosition.x < digits[1].localPosition.x && digits[1].localPosition.x < digits[2].localPosition.x);

            // A new number gives back the old digits and shows only its own.
            number.Text = "12";
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "1", "2" }, number.GetComponentsInChildren<SpriteRenderer>().Select(r => r.name));
        }

        [Fact]
        public void SliderExShowsItsValueOnceItsAtlasesAreLoaded()
        {
            var go = new GameObject("经验条");
            var bar = NGUITools.AddChild(go).AddComponent<UISprite>();
            bar.type = UIBasicSprite.Type.Filled;
            var slider = go.AddComponent<UISliderEx>();
            slider.foregroundWidget = bar;
            // Registers the slider's interest in this atlas; until OnAtlasLoaded reports it, the
            // foreground stays transparent.
            slider.AddRefAtlas(UI图包类型.UI_主界面通用);
            EngineLoop.RunFrame();

            slider.value = 0.3f;
            // The fill follows the value even before the atlas arrives; only the alpha waits.
            Assert.Equal(0.3f, bar.fillAmount, 3);
            Assert.Equal(0f, bar.alpha);
            slider.OnAtlasLoaded(UI图包类型.UI_主界面通用);
            Assert.Equal(1f, bar.alpha);
        }
    }
}
