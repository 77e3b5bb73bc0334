// Stand-in for the NGUI kit: UIAtlas, a texture with its list of named sprites.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] Material mMaterial;

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value ?? new List<UISpriteData>(); } }
    public Material spriteMaterial { get { return mMaterial; } set { mMaterial = value; } }
    /// <summary>The atlas texture; an atlas without its material (placeholder art) has a blank one of its name.</summary>
    public Texture texture { get { if (mMaterial == null) mMaterial = new Material { mainTexture = new Texture2D(2, 2) { name = name } }; return mMaterial != null ? mMaterial.mainTexture : null; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        for (int i = 0; i < mSprites.Count; ++i)
            if (mSprites[i].name == name) return mSprites[i];
        return null;
    }

    /// <summary>The sprite at the given place in the list, or null; a blank atlas (placeholder art, no list) has a blank sprite at every place.</summary>
    public UISpriteData FindSpriteData(int index)
    {
        if (mSprites.Count == 0 && index >= 0) return new UISpriteData { name = index.ToString() };
        return index >= 0 && index < mSprites.Count ? mSprites[index] : null;
    }

}
