/*
 * Maps a pixel rectangle of a texture atlas onto the material's main texture offset and scale.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
	public class MaterialUV : MonoBehaviour
	{
		public Vector2 贴图大小 = new Vector2(2048, 2048);
		public Vector2 uv偏移 = Vector2.zero;
		public Vector2 uv大小 = Vector2.one;
		public bool 重置 = false;

		private Material mMaterial;

		void Awake()
		{
			// Pulls the rectangle in by one pixel on each side, so 100×100 at (0,0) becomes 98×98
			// at (1,1).
			uv偏移.x += 1;
			uv偏移.y += 1;
			uv大小.x -= 2;
			uv大小.y -= 2;
			Renderer r = this.GetComponent<Renderer>();
			if (null != r)
			{
				mMaterial = r.material;
				if (null != mMaterial)
				{
					// The y offset is (H − y − h) / H, which turns a rectangle measured from the
					// top into a UV offset measured from the bottom.
					mMaterial.SetTextureOffset("_MainTex", new Vector2(uv偏移.x / 贴图大小.x, (贴图大小.y - uv偏移.y - uv大小.y) / 贴图大小.y));
					mMaterial.SetTextureScale("_MainTex", new Vector2(uv大小.x / 贴图大小.x, uv大小.y / 贴图大小.y));
				}
			}
		}
	}
}
