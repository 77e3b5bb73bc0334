/*
 * Lists how a bake treats lightmap UV2: preserve, ignore, copy unchanged or regenerate.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core{
	public enum MB2_LightmapOptions{preserve_current_lightmapping,ignore_UV2,copy_UV2_unchanged,generate_new_UV2_layout}
}
