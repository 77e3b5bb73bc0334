// Stand-in for the NGUI kit: UITexture shows a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;

    public override Texture mainTexture { get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; MarkAsChanged(); } }
    public override Material material { get { return mMat; } set { mMat = value; MarkAsChanged(); } }

    public override void MakePixelPerfect()
    {
        Texture t = mainTexture;
        if (t == null) return;
        // No uvRect scaling or even rounding here, unlike NGUI.
        width = t.width;
        height = t.height;
    }
}
