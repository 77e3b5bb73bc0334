/*
 * Sets the two ends of a LineRenderer and scrolls its main texture sideways so the beam appears to
 * flow.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Assets.Script.Effect
{
	public class LaserLineEffect : MonoBehaviour
	{
		public LineRenderer 镭射线;

		/// <summary>
		/// StartPos writes point 1 and EndPos writes point 0, so the line is stored in reverse
		/// order.
		/// </summary>
		public Vector3 StartPos
		{
			set
			{
				镭射线.SetPosition(1, value);
			}
		}

		public Vector3 EndPos
		{
			set
			{
				镭射线.SetPosition(0, value);
			}
		}

		void Start()
		{
			//未提供线条渲染器
			if (null == 镭射线)
			{
				//从自身查找
				镭射线 = GetComponent<LineRenderer>();
			}
			if (null == 镭射线)
			{
				//从子物体查找
				镭射线 = GetComponentInChildren<LineRenderer>();
			}

			StartCoroutine(DoUVScroll());
		}

		IEnumerator DoUVScroll()
		{
			Vector2 offset = Vector2.zero;
			while (true)
			{
				yield return 0;
				// The offset advances 5 units per second and wraps at 1, so one full scroll takes
				// about 0.2 seconds.
				offset.x += Time.deltaTime * 5.0f;
				镭射线.material.SetTextureOffset("_MainTex", offset);
				if (offset.x >= 1.0f)
				{
					offset.x = 0f;
				}
			}
		}
	}
}
