/*
 * Base class for render targets. Subclasses supply the source camera, the parameter handling and
 * an optional blit material, while this class owns the camera controller and the texture.
 * OnRenderImage clears the texture, blits the frame and marks the texture rendered, and Stop
 * releases both the texture and the camera.
 */
using UnityEngine;



namespace Assets.Script.Effects.RenderTargert
{
    public abstract class RenderTarget
    {
        protected H2DCameraBoundsController mCamera;
        protected RenderTargetTexture mTexture;

        public RenderTargetTexture Texture { get { return mTexture; } }


        public abstract RTClientType RTType { get; }
        public virtual bool Already { get { return Texture.Ready; } }
        public abstract Camera SourceCamera { get; }
        public virtual Material CustomMaterial { get { return null; } }
        public abstract bool SetParams(params object[] ps);
        public abstract bool ChangeParams(params object[] ps);

        protected RenderTarget()
        {       }

        public virtual void InitVP()
        {      }

        /// <summary>
        /// The texture is disposed only when a camera exists, and the camera's GameObject is
        /// destroyed afterwards.
        /// </summary>
        public virtual void Stop()
        {
            if (null != mCamera)
            {
                if (mTexture != null)
                {
                    mTexture.Dispose();
                    mTexture = null;
                }
                GameObject.Destroy(mCamera.gameObject);
            }
        }

        public virtual void Update()
        {      }

        public void OnPreRender()
        {
            if (null == SourceCamera)
                return;
        }
        public virtual void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if(mTexture == null)
            {
                Graphics.Blit(src, dest);
                return;
            }
            // Clears the target texture's colour and depth to transparent, then restores the
            // previously active render texture so the blit that follows is unaffected.
            RenderTexture saveAct = RenderTexture.active;
            RenderTexture.active = mTexture.Texture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = saveAct;
            if (null == CustomMaterial)
            {
                Graphics.Blit(src, dest);
            }
            else
            {
                Graphics.Blit(src, dest, CustomMaterial);
            }
            // Setting Rendered to true raises OnReadyed only when the flag was false before.
            mTexture.Rendered = true;
        }
    }
}
