using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombiner : MonoBehaviour
{
    public SkinnedMeshCombiner()
    {
    }

    /// <summary>
    /// Merges all child skinned meshes into one renderer on this object, with one packed texture,
    /// and destroys the child objects.
    /// </summary>
    public void Ini()
    {
        SkinnedMeshRenderer[] componentsInChildren = base.GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Transform> list = new List<Transform>();
        List<BoneWeight> list2 = new List<BoneWeight>();
        List<CombineInstance> list3 = new List<CombineInstance>();
        List<Texture2D> list4 = new List<Texture2D>();
        int num = 0;
        foreach (SkinnedMeshRenderer renderer in componentsInChildren)
        {
            num += renderer.sharedMesh.subMeshCount;
        }
        // Holds each renderer's vertex count, by renderer index, so the UV loop can tell which
        // atlas rect a combined vertex uses.
        int[] numArray = new int[num];
        int boneIndex0 = 0;
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            SkinnedMeshRenderer renderer2 = componentsInChildren[i];
            BoneWeight[] boneWeights = renderer2.sharedMesh.boneWeights;
            foreach (BoneWeight weight in boneWeights)
            {
                BoneWeight item = weight;
                // All bones go into one list, so indices shift by the bones already added; after a
                // 20-bone renderer, index 3 becomes 23.
                item.boneIndex0 += boneIndex0;
                item.boneIndex1 += boneIndex0;
                item.boneIndex2 += boneIndex0;
                item.boneIndex3 += boneIndex0;
                list2.Add(item);
            }
            boneIndex0 += renderer2.bones.Length;
            Transform[] bones = renderer2.bones;
            foreach (Transform transform in bones)
            {
                list.Add(transform);
            }
            if (renderer2.material.mainTexture != null)
            {
                list4.Add(renderer2.renderer.material.mainTexture as Texture2D);
            }
            else
            {
                // A renderer with no texture gets a white one, so the rects stay one per renderer.
                list4.Add(Texture2D.whiteTexture);
            }
            CombineInstance instance = new CombineInstance();
            instance.mesh = renderer2.sharedMesh;
            numArray[i] = instance.mesh.vertexCount;
            instance.transform = base.transform.worldToLocalMatrix * renderer2.transform.localToWorldMatrix;
            list3.Add(instance);
            Object.Destroy(renderer2.gameObject);
        }
        List<Matrix4x4> list5 = new List<Matrix4x4>();
        for (int j = 0; j < list.Count; j++)
        {
            // One bind pose per bone, in the same order as the bone list.
            list5.Add(list[j].worldToLocalMatrix * base.transform.localToWorldMatrix);
        }
        SkinnedMeshRenderer renderer3 = base.gameObject.AddComponent<SkinnedMeshRenderer>();
        renderer3.sharedMesh = new Mesh();
        // Merged into one submesh; vertices keep the renderer order that the UV loop relies on.
        renderer3.sharedMesh.CombineMeshes(list3.ToArray(), true, true);
        Texture2D texture = new Texture2D(0x80, 0x80);
        // Packs with no padding; the returned rects are in 0..1 UV space, one per texture in list
        // order.
        Rect[] rectArray2 = texture.PackTextures(list4.ToArray(), 0);
        Vector2[] uv = renderer3.sharedMesh.uv;
        Vector2[] vectorArray2 = new Vector2[uv.Length];
        int num5 = 0;
        int num6 = 0;
        for (int k = 0; k < vectorArray2.Length; k++)
        {
            // Remaps each UV into its texture's atlas rect; u 0.5 in a rect from 0 to 0.5 gives
            // 0.25.
            vectorArray2[k].x = Mathf.Lerp(rectArray2[num5].xMin, rectArray2[num5].xMax, uv[k].x);
            vectorArray2[k].y = Mathf.Lerp(rectArray2[num5].yMin, rectArray2[num5].yMax, uv[k].y);
            if (k + 1 >= (numArray[num5] + num6))
            {
                num6 += numArray[num5];
                num5++;
            }
        }
        Material material = new Material(Shader.Find("Diffuse"));
        material.mainTexture = texture;
        renderer3.sharedMesh.uv = vectorArray2;
        renderer3.sharedMaterial = material;
        renderer3.bones = list.ToArray();
        renderer3.sharedMesh.boneWeights = list2.ToArray();
        renderer3.sharedMesh.bindposes = list5.ToArray();
        renderer3.sharedMesh.RecalculateBounds();
    }
}
