/*
 * Merges the skinned meshes found under a set of objects into one SkinnedMeshRenderer on this
 * object, then destroys the objects that held the source renderers. Start runs Combine once over
 * 模型. Combine adds the renderer and an empty shared mesh on first use. It gathers each source's
 * materials, bones and submeshes in source order, then makes one CombineMeshes call that keeps
 * every submesh separate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Controllers
{
    public class SkinMeshCombin : MonoBehaviour
    {
        public GameObject[] 模型;

        /// <summary>
        /// Added by Combine on its first real call and reused on later calls.
        /// </summary>
        private SkinnedMeshRenderer mRenderer;

        void Start()
        {
            Combine(模型);
        }

        /// <summary> 合并切分生物的皮肤mesh </summary>
        public void Combine(GameObject[] objs)
        {
            // Null or empty input returns before any renderer is added.
            if (objs == null || objs.Length <= 0)
            {
                return;
            }

            if (null == mRenderer)
            {
                mRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
            }

            // 先初始化一个mesh,不然skinnedmeshrenderer不会挂mesh上
            if (null == mRenderer.sharedMesh)
            {
                mRenderer.sharedMesh = new Mesh();
            }

            // All three lists grow in source order, so the nth material lines up with the nth
            // combined submesh as long as each source has as many materials as submeshes.
            List<Material> materialList = new List<Material>();     // 材质点list
            List<Transform> boneTransList = new List<Transform>();  // 骨骼transform的list
            List<CombineInstance> combineInstList = new List<CombineInstance>();   // copy的原mesh数据

            for (int objNo = 0; objNo < objs.Length; objNo++)
            {
                // 这里长度必须大于0
                SkinnedMeshRenderer[] skins = objs[objNo].GetComponentsInChildren<SkinnedMeshRenderer>();
                // Objects with no skinned renderers underneath add nothing.
                if (skins == null || skins.Length <= 0)
                {
                    continue;
                }

                for (int skinNo = 0; skinNo < skins.Length; skinNo++)
                {
                    // combine材质: 子mesh不合并, 每个子mesh用自己的材质, 同名的材质也各占一位
                    if (skins[skinNo].sharedMaterials != null)
                    {
                        materialList.AddRange(skins[skinNo].sharedMaterials);
                    }

                    // 骨骼combine
                    boneTransList.AddRange(skins[skinNo].bones);

                    // mesh combine
                    for (int no = 0; no < skins[skinNo].sharedMesh.subMeshCount; ++no)
                    {
                        // One instance per submesh: a source with 3 submeshes adds entries with
                        // subMeshIndex 0, 1 and 2, and each becomes its own submesh after
                        // combining.
                        CombineInstance instance;
                        instance = new CombineInstance();
                        instance.mesh = skins[skinNo].sharedMesh;
                        instance.subMeshIndex = no;
                        combineInstList.Add(instance);
                    }

                    // 删除原来mesh对象
                    GameObject.Destroy(skins[skinNo].gameObject);
                }
            }

            mRenderer.bones = boneTransList.ToArray();
            mRenderer.materials = materialList.ToArray();
            // mergeSubMeshes false keeps one submesh per instance. useMatrices false ignores the
            // source transforms, so the vertices stay in each source mesh's own local space.
            mRenderer.sharedMesh.CombineMeshes(combineInstList.ToArray(), false, false);
        }
    }
}
