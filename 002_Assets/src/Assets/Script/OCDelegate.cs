/*
 * Keeps one shared component that offers static folder helpers and handles the answer to a
 * failed-connection prompt. Inst creates a host object on first use; Awake and OnDestroy keep the
 * static reference pointing at the live component.
 */
using System.IO;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using UnityEngine;

namespace Assets.Script
{
    public class OCDelegate : MonoBehaviour
    {
        private static OCDelegate mInst = null;
        private void Awake()
        {
            mInst = this;
        }
        private void OnDestroy()
        {
            mInst = null;
        }


        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path"></param>
        public static void CreateDirectorie(string path)
        {
            // Creates any missing parent folders and does nothing if the folder already exists.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="path"></param>
        public static void RemoveDirectorie(string path)
        {
            // A missing folder is skipped; otherwise it is deleted with all its contents.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public static OCDelegate Inst
        {
            get
            {
                if (null == mInst)
                {
                    GameObject g = new GameObject("OCDelegate");
                    mInst = g.AddComponent<OCDelegate>();
                }
                return mInst;
            }
        }

        public void OnOpenConnectFailedDialog(string title, string text, string bt1, string bt2)
        {
        }

        private void OnConnectFailedReturn(string result)
        {
            // Only "retry" while the login view exists reconnects; any other result quits the
            // application.
            if (result == "retry" && null != UISingleViewFadePanel<LoginUIView>.Inst)
            {
                UISingleViewFadePanel<LoginUIView>.Inst.ReConnect();
            }
            else
            {
                Application.Quit();
            }
        }
    }
}
