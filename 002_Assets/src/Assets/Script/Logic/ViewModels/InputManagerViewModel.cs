/*
 * Base for scripts that sit on a GameObject with an NGUIInputExtend field. Awake fetches that
 * component and routes its submit event through the parameterless OnInputSubmit, which forwards
 * the field's current text to the abstract overload. It also routes selection changes to
 * OnInputSelect, so subclasses supply the submit and value-change handlers and may override the
 * empty hooks.
 */
using UnityEngine;
using Assets.Script.UIView;
using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.LuaSupport;
using Assets.Script.Objects.Characters;

namespace Assets.Script.Logic.ViewModels
{
    public abstract class InputManagerViewModel : MonoBehaviour
    {
        protected NGUIInputExtend mInputUIView;

        
        protected abstract void OnInputValueChanged(string oldValue, string newValue);
        public abstract void OnInputSubmit(string value);

        private void Awake()
        {
            // The NGUIInputExtend component must be on the same GameObject; if it is missing, the
            // next line throws a NullReferenceException.
            mInputUIView = gameObject.GetComponent<NGUIInputExtend>();
            EventDelegate.Add(mInputUIView.onSubmit, new EventDelegate(OnInputSubmit));
            mInputUIView.OnInputSelect += OnInputSelect;
        }

        protected virtual void OnInputSelect(int start, int end)
        { 

        }

        public void OnInputSubmit()
        { 
            OnInputSubmit(mInputUIView.value);
        }

        protected virtual void Update()
        {

        }

        protected virtual bool ProcessEventBefore(Event ev)
        {
            return false;
        }
    }
}
