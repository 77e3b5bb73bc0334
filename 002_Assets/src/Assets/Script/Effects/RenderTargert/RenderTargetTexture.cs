/*
 * Wraps a temporary RenderTexture with two flags and two events. Ready is a plain flag, while
 * Rendered raises OnReadyed when it changes to true. Dispose raises OnDestroyed and then returns
 * the texture to Unity's temporary pool.
 */
using System;

using UnityEngine;

namespace Assets.Script.Effects.RenderTargert
{
    public class RenderTargetTexture : IDisposable
    {
        RenderTexture mTexture;

        bool mReady = false;
        bool mRendered = false;

        public RenderTargetTexture()
        { }

        public delegate void EventHandler(RenderTargetTexture sender, Texture rt);
        public event EventHandler OnReadyed;
        public event EventHandler OnDestroyed;

        public RenderTexture Texture { get { return mTexture; } }
        public bool Ready
        {
            get { return mReady; }
            set { mReady = value; }
        }
        public bool Rendered
        {
            get { return mRendered; }
            set {
                // OnReadyed runs before the field is updated, so handlers still read Rendered as
                // false. Setting the flag to false raises nothing.
                if (mRendered != value)
                {
                    if (value && (null != OnReadyed))
                    {
                        OnReadyed(this, mTexture);
                    }
                    mRendered = value;
                }
            }
        }
        public void Dispose()
        {
            // Handlers receive the texture before it is released.
            if (OnDestroyed != null)
            {
                OnDestroyed(this, mTexture);
            }
            if (null != Texture)
            {
                RenderTexture.ReleaseTemporary(Texture);
            }
        }

        public static RenderTargetTexture GetTemporary(int width, int height, int depthBuffer)
        {
            RenderTargetTexture rt = new RenderTargetTexture();
            rt.mTexture = RenderTexture.GetTemporary(width, height, depthBuffer);
            // Point filtering and clamped wrapping keep pixels sharp and stop edges from
            // repeating.
            rt.mTexture.anisoLevel = 9;
            rt.mTexture.filterMode = FilterMode.Point;
            rt.mTexture.wrapMode = TextureWrapMode.Clamp;
            return rt;
        }
        public static void Destroy(RenderTargetTexture obj)
        {
            obj.Dispose();
            obj = null;
        }
    }
}
