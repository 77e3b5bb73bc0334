/*
 * Carries a notice with a mode and a text, either read from the server stream or built locally.
 * IsError is true only for the 错误信息 mode.
 */
using System;
using System.IO;

using UnityEngine;

using Assets.Script.Shared;


namespace Assets.Script.Network.Messages
{/// <summary>
    ///  提示信息
    /// </summary>
    public class S2C_Prompt : IS2C_Msg
    {

        public S2CPromptMode mode;
        private String msg;

        public S2C_Prompt(){
        }

        override public int MessageID
        {
            get { return (int)MessageType.S2CPrompt; }
        }
        public override bool CanDroped { get { return true; } }
        public String Hints
        {
            get { return this.msg; }
        }
        public bool IsError
        {
            get { return this.mode == S2CPromptMode.错误信息; }
        }

        public override string ToString()
        {
            return string.Format("[{0}]:{1}", this.mode.ToString(), this.msg);
        }

        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_Prompt m = new S2C_Prompt();
            int _mode = -1;

            // Reads an int mode and then a string. An int outside the enum still casts, and simply
            // matches no named mode.
            Script.Tools.StreamUtils.Read(buffer, out _mode);
            m.mode = (S2CPromptMode)_mode;
            Script.Tools.StreamUtils.Read(buffer, out m.msg);

            return m;
        }

        /// <summary>
        /// Builds a prompt without any stream, so local code can produce the same message type that
        /// the server sends.
        /// </summary>
        public static IS2C_Msg Builder(S2CPromptMode mode, string hints)
        {
            return new S2C_Prompt(){ mode = mode, msg = hints };
        }
    }
}
