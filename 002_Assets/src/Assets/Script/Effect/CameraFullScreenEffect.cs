/*
 * Renders the extra camera 摄像机 into a screen-sized temporary texture and shows that texture in
 * place of this camera's image. Before this camera renders, 摄像机 copies its settings, is narrowed
 * to one layer with a transparent clear, and renders. OnRenderImage then blits the texture to the
 * output and ignores source. OnDestroy detaches and releases the texture.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    public class CameraFullScreenEffect : MonoBehaviour
    {
        public Camera 摄像机;

        private RenderTexture mTexture;

        void Start()
        {
            // The texture has a 24-bit depth buffer and is sized once, so a later change of screen
            // size is not followed.
            mTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
            摄像机.targetTexture = mTexture;
        }

        void Update()
        {

        }

        void OnDestroy()
        {
            if (mTexture != null)
            {
                if (摄像机 != null && 摄像机.targetTexture == mTexture)
                    摄像机.targetTexture = null;
                RenderTexture.ReleaseTemporary(mTexture);
                mTexture = null;
            }
        }

        void OnPreRender()
        {
            // CopyFrom must come first because it overwrites the culling mask, clear flags and
            // background. The mask 1024 has a single bit set, so only one layer is drawn.
            摄像机.CopyFrom(camera);
            摄像机.cullingMask = 1024;
            摄像机.clearFlags = CameraClearFlags.SolidColor;
            摄像机.backgroundColor = new Color(0, 0, 0, 0);
            摄像机.Render();
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // The source image is ignored, so the output shows only what 摄像机 rendered.
            Graphics.Blit(mTexture, destination);
        }
    }
}
