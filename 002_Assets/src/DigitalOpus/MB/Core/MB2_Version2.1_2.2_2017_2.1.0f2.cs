/*
 * Lists output choices: a scene object, mesh assets in place, or a prefab.
 */
using UnityEngine;
using UnityEngine.Rendering;
namespace DigitalOpus.MB.Core{
	public enum MB2_OutputOptions{bakeIntoSceneObject,bakeMeshAssetsInPlace,bakeIntoPrefab}
}
