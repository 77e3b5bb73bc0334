/*
 * Scrolls the main texture downward every frame by an offset of Time.time times scrollSpeed.
 */
using UnityEngine;

public class CS_uv_u_d : MonoBehaviour
{
    public float scrollSpeed = 0f;

    private Renderer mCacheRender;

    private void OnEnable()
    {
        mCacheRender = renderer;
    }

    private void Update()
    {
        float offset = Time.time * scrollSpeed;
        mCacheRender.material.SetTextureOffset("_MainTex", new Vector2(0f, -offset));
    }
}
