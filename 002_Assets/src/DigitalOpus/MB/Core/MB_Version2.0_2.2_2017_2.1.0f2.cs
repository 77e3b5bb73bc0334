/*
 * Defines Mesh Baker's output choices (bake into a prefab, in place, atlases only, or into a scene
 * object) and its two renderer types.
 */
using UnityEngine;
using UnityEngine.Rendering;


namespace DigitalOpus.MB.Core
{
    public enum MB_OutputOptions
    {
        bakeIntoPrefab,
        bakeMeshsInPlace,
        bakeTextureAtlasesOnly,
        bakeIntoSceneObject
    }

    public enum MB_RenderType
    {
        meshRenderer,
        skinnedMeshRenderer
    }
}
