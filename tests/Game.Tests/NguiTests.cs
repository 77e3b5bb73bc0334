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
            UICamera.selectedObject = null;
            var go = new GameObject("输入框");
            var input = go.AddComponent<UIInputEx>();
            string submitted = null;
            EventDelegate.Add(input.onSubmit, () => submitted = UIInput.current.value);

            Assert.True(UICamera.Type(go, "你好 world", true));
            Assert.Equal("你好 world", submitted);

            // A selection check that says no keeps the field from taking the focus, so nothing is typed.
            UICamera.selectedObject = null;
            input.OnSelectCheck += selected => false;
            Assert.False(UICamera.Type(go, "!", true));
            Assert.Equal("你好 world", input.value);
        }

        [Fact]
        public void ToggleGroupKeepsOneChecked()
        {
            var a = new GameObject("a").AddComponent<UIToggle>();
            var b = new GameObject("b").AddComponent<UIToggle>();
            a.group = b.group = 7;
            a.startsActive = true;
            string last = null;
            EventDelegate.Callback onChange = () => { if (UIToggle.current.value) last = UIToggle.current.name; };
            EventDelegate.Add(a.onChange, onChange);
            EventDelegate.Add(b.onChange, onChange);
            EngineLoop.RunFrame();
            Assert.True(a.value);
            Assert.Equal("a", last);

            UICamera.Tap(b.gameObject);
            Assert.True(b.value);
            Assert.False(a.value);
            Assert.Equal("b", last);

            // Tapping the checked one of a group leaves it checked.
            UICamera.Tap(b.gameObject);
            Assert.True(b.value);
        }
    }
}
