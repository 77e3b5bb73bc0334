/*
 * Plays a sprite-sheet animation by choosing one tile of a tileX by tileY grid from the clock.
 */
using UnityEngine;

public class UvAnimator : MonoBehaviour
{
    public float tileX = 24;

    public float tileY = 1;

    public float fps = 10;

    private void Update()
    {
        int index = (int)(Time.time * fps);
        index = index % (int)(tileX * tileY);

        Vector2 size = new Vector2(1.0f / tileX, 1.0f / tileY);

        // For example, 24x1 tiles at fps 10 and time 3.0 give index 30, which wraps to 6, so u is
        // 6 and offset x is 0.25.
        int u = (int)(index % tileX);
        int v = (int)(index / tileX);

        Vector2 offset = new Vector2(u * size.x, v * size.y);

        renderer.material.SetTextureOffset("_MainTex", offset);
        renderer.material.SetTextureScale("_MainTex", size);
    }
}
