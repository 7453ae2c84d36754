/*
 * Merges every child SkinnedMeshRenderer into one skinned mesh on this object and packs their main
 * textures into one atlas. Ini walks the renderers in a single order, collecting bone weights with
 * shifted indices, bones, one texture each and a mesh instance, and destroys each source object.
 * It then builds bind poses, combines the meshes, remaps each vertex's UVs into its renderer's
 * atlas rect, and assigns the material, bones, weights and bind poses.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombiner : MonoBehaviour
{
    public void Ini()
    {
        SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Transform> allBones = new List<Transform>();
        List<BoneWeight> allBoneWeights = new List<BoneWeight>();
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Texture2D> textures = new List<Texture2D>();
        int subMeshCount = 0;
        foreach (SkinnedMeshRenderer renderer in skinnedRenderers)
        {
            subMeshCount += renderer.sharedMesh.subMeshCount;
        }
        // Sized by the total submesh count, which is at least the renderer count; only one entry
        // per renderer is filled.
        int[] vertexCounts = new int[subMeshCount];
        int boneOffset = 0;
        for (int i = 0; i < skinnedRenderers.Length; i++)
        {
            SkinnedMeshRenderer skinnedRenderer = skinnedRenderers[i];
            foreach (BoneWeight weight in skinnedRenderer.sharedMesh.boneWeights)
            {
                BoneWeight item = weight;
                // Shifts indices past the bones of earlier renderers. If the first renderer has 10
                // bones, the second one's bone 0 becomes 10, matching its place in allBones.
                item.boneIndex0 += boneOffset;
                item.boneIndex1 += boneOffset;
                item.boneIndex2 += boneOffset;
                item.boneIndex3 += boneOffset;
                allBoneWeights.Add(item);
            }
            boneOffset += skinnedRenderer.bones.Length;
            foreach (Transform bone in skinnedRenderer.bones)
            {
                allBones.Add(bone);
            }
            if (skinnedRenderer.material.mainTexture != null)
            {
                textures.Add(skinnedRenderer.renderer.material.mainTexture as Texture2D);
            }
            else
            {
                // A renderer with no texture gets a white one, so the rects stay one per renderer.
                textures.Add(Texture2D.whiteTexture);
            }
            CombineInstance instance = new CombineInstance();
            instance.mesh = skinnedRenderer.sharedMesh;
            vertexCounts[i] = instance.mesh.vertexCount;
            // Brings each mesh into this object's local space, so the combined mesh lines up under
            // this transform.
            instance.transform = transform.worldToLocalMatrix * skinnedRenderer.transform.localToWorldMatrix;
            combineInstances.Add(instance);
            Destroy(skinnedRenderer.gameObject);
        }
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        for (int j = 0; j < allBones.Count; j++)
        {
            // One bind pose per bone, taken from the current pose relative to this object, in the
            // same order as allBones.
            bindPoses.Add(allBones[j].worldToLocalMatrix * transform.localToWorldMatrix);
        }
        SkinnedMeshRenderer combinedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
        combinedRenderer.sharedMesh = new Mesh();
        // Merges all submeshes into one and applies each instance's matrix.
        combinedRenderer.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
        Texture2D texture = new Texture2D(128, 128);
        // Packs with no padding; the returned rects are in 0–1 atlas UV space, one per input
        // texture, in input order.
        Rect[] atlasRects = texture.PackTextures(textures.ToArray(), 0);
        Vector2[] uv = combinedRenderer.sharedMesh.uv;
        Vector2[] atlasUV = new Vector2[uv.Length];
        int rectIndex = 0;
        int verticesBefore = 0;
        // Relies on the combined mesh keeping each renderer's vertices together, in
        // combineInstances order.
        for (int k = 0; k < atlasUV.Length; k++)
        {
            // Lerp maps a UV into the rect: xMin 0.5, xMax 1 and u 0.4 give 0.7.
            atlasUV[k].x = Mathf.Lerp(atlasRects[rectIndex].xMin, atlasRects[rectIndex].xMax, uv[k].x);
            atlasUV[k].y = Mathf.Lerp(atlasRects[rectIndex].yMin, atlasRects[rectIndex].yMax, uv[k].y);
            // Moves to the next rect after a renderer's last vertex. With counts 100 and 50, k 99
            // switches to rect 1, so vertices 100 to 149 use it.
            if (k + 1 >= (vertexCounts[rectIndex] + verticesBefore))
            {
                verticesBefore += vertexCounts[rectIndex];
                rectIndex++;
            }
        }
        Material material = new Material(Shader.Find("Diffuse"));
        material.mainTexture = texture;
        combinedRenderer.sharedMesh.uv = atlasUV;
        combinedRenderer.sharedMaterial = material;
        combinedRenderer.bones = allBones.ToArray();
        combinedRenderer.sharedMesh.boneWeights = allBoneWeights.ToArray();
        combinedRenderer.sharedMesh.bindposes = bindPoses.ToArray();
        combinedRenderer.sharedMesh.RecalculateBounds();
    }
}
