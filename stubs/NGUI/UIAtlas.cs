// Stand-in for the NGUI kit: UIAtlas, a texture with its list of named sprites.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] Material mMaterial;

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value ?? new List<UISpriteData>(); } }
    public Material spriteMaterial { get { return mMaterial; } set { mMaterial = value; } }
    public Texture texture { get { return mMaterial != null ? mMaterial.mainTexture : null; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        for (int i = 0; i < mSprites.Count; ++i)
            if (mSprites[i].name == name) return mSprites[i];
        return null;
    }

    /// <summary>The sprite at the given place in the list, or null.</summary>
    public UISpriteData FindSpriteData(int index)
    {
        return index >= 0 && index < mSprites.Count ? mSprites[index] : null;
    }

}
