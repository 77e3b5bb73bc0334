/*
 * Plays a frame-by-frame animation on an NGUI UISprite by cycling through atlas sprites whose
 * names share a prefix. RebuildSpriteList gathers and orders those names for the chosen 播放模式 and
 * pads them with empty entries that act as blank frames. If no atlas is set, it asks
 * EffectResourceManager to load 图包文件 and rebuilds again once the atlas arrives. Update advances
 * one entry per frame interval and hides the sprite on blank entries. When the list wraps, it
 * stops, repeats, or re-sorts the list for the bounce modes. FrameAnimSpritesComparer supplies the
 * reverse ordering through its 正向 flag, which each animator sets from its own direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders sprite names as plain strings, or, when 正向 is false, by the integer left after removing
/// the prefix, with the largest first.
/// </summary>
internal class FrameAnimSpritesComparer : IComparer<string>

{

    private System.Collections.CaseInsensitiveComparer ObjectCompare;

    string mPrefix = string.Empty;

    public FrameAnimSpritesComparer(string prefix)
    {
        mPrefix = prefix;

        ObjectCompare = new System.Collections.CaseInsensitiveComparer();
    }

    /// <summary>
    /// Set by the animator that sorts: RebuildSpriteList clears it for the reverse modes, and the
    /// bounce modes set it to the animator's new direction on each wrap.
    /// </summary>
    public bool 正向 = true;

    public int Compare(string s1, string s2)

    {
        if(正向)
        {
            return string.Compare(s1, s2);
        }

        // Every name starts with the prefix, which may be empty; with prefix "fx", "fx12" leaves "12".
        string digits1 = s1.Substring(mPrefix.Length);
        string digits2 = s2.Substring(mPrefix.Length);

        int i1 =0,i2 =0;
        if (!int.TryParse(digits1, out i1))
        {
            throw new System.Exception("序列帧图片排序失败，错误的前缀名:" + mPrefix + ", 原名:" + s1);
        }
        if (!int.TryParse(digits2, out i2))
        {
            
            throw new System.Exception("序列帧图片排序失败，错误的前缀名:" + mPrefix + ", 原名:"  + s2);
        }
        if (i2 != i1)
        {
            
            // The arguments are swapped so larger numbers come first: "fx1", "fx2" and "fx10" sort
            // as fx10, fx2, fx1.
            return ObjectCompare.Compare(i2,i1);
        }
        new System.Exception("序列帧图片排序失败，不能存在相同的图片名:" + s1 + "," + s2);
        return 0;

    }

}


/// <summary>
/// Very simple script that's capable of animating a widget by cycling through sprites contained within the atlas.
/// All sprites must have names that start with the same text as the searched prefix and must be sorted alphabetically.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class UIFrameSprite : MonoBehaviour
{
    /// <summary>
    /// Decides how the list is ordered and what happens at its end; loop shows which modes repeat.
    /// </summary>
    public Assets.Script.Events.特效播放模式 播放模式 = Assets.Script.Events.特效播放模式.正向循环;
    /// <summary>
    /// The counts of empty entries placed before and after the sprites in forward modes; reverse
    /// modes swap the ends so the list is an exact mirror.
    /// </summary>
    public int 前置空白帧数=0;
    public int 后置空白帧数 = 0;
    /// <summary>
    /// Applied to the UISprite's pivot on every rebuild that finds an atlas.
    /// </summary>
    public UIWidget.Pivot 锚定 = UIWidget.Pivot.Center;
    /// <summary>
    /// The atlas to request from EffectResourceManager when the sprite has none; when empty, the
    /// animator waits for OnSpriteAtlasLoaded.
    /// </summary>
    public string 图包文件 = string.Empty;

    /// <summary>
    /// True for the two looping modes and the two bounce modes; the single-play modes stop after
    /// one pass.
    /// </summary>
    public Boolean loop
    {
        get
        {
            switch (播放模式)
            {
                case Assets.Script.Events.特效播放模式.正向循环:
                case Assets.Script.Events.特效播放模式.反向循环:
                case Assets.Script.Events.特效播放模式.正反回弹:
                case Assets.Script.Events.特效播放模式.反正回弹:
                    return true;
                default:
                    return false;
            }
        }
    }


    [HideInInspector][SerializeField] int mFPS = 30;


    /// <summary>
    /// Only atlas sprites whose names start with this are animated; an empty prefix takes every
    /// sprite in the atlas.
    /// </summary>
    [HideInInspector][SerializeField] string mPrefix = string.Empty;



    /// <summary>
    /// Setting this makes the next Update rebuild the list and resume playback, after which it
    /// clears itself.
    /// </summary>
    public bool 重播 = false;


    UISprite mSprite;

    /// <summary>
    /// Time gathered toward the next frame change, carried over between Updates.
    /// </summary>
    float mDelta = 0f;

    int mIndex = 0;

    bool mActive = true;

    /// <summary>
    /// This animator's own order: false while its list runs in the reverse (numeric descending) order.
    /// </summary>
    bool m正向 = true;

    /// <summary>
    /// The ordered frame list, with blank frames stored as empty strings.
    /// </summary>
    List<string> mSpriteNames = new List<string>();


    /// <summary>
    /// Number of frames in the animation.
    /// </summary>

    public int frames { get { return 前置空白帧数 + mSpriteNames.Count + 后置空白帧数; } }



    /// <summary>
    /// Animation framerate.
    /// </summary>

    public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }



    /// <summary>
    /// Set the sprite name prefix, used with the auto-search function.
    /// </summary>

    public string namePrefix
    {
        get
        {
            return mPrefix;
        }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    /// <summary>
    /// Returns is the animation is still playing or not.
    /// </summary>

    public bool isPlaying
    {
        get
        {
            // Once an atlas is present, a list of zero or one entries cannot animate, so this
            // reports false whatever mActive holds.
            if (null!=mSprite&&null != mSprite.atlas&&mSpriteNames.Count<=1)
            {
               return false;
            }
            return mActive;
        }
    }



    /// <summary>
    /// Returns the length of the animation, in seconds.
    /// </summary>
    public float Length
    {
        get
        {
            // For example, 15 frames at 30 fps gives 0.5 seconds.
            return frames / (float)(framesPerSecond);
        }
    }



    void Start() { RebuildSpriteList(); }

    void Update()
    {
        if(重播)
        {
            RebuildSpriteList();
            mActive = true;

            重播 = false;
        }

        // No frame advances until an atlas is assigned, either directly or by the load that
        // RebuildSpriteList requests.
        if (null == mSprite.atlas)
        {
            return;
        }

        // Frames advance only in play mode; under ExecuteInEditMode the sprite keeps its current
        // frame in the editor.
        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0f)
        {

            mDelta += Time.deltaTime;

            float rate = 1f / mFPS;


            // At most one frame advances per Update and the overshoot is kept: at 30 fps (rate
            // about 0.033), a delta of 0.05 advances once and leaves about 0.017.
            if (rate < mDelta)
            {
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                // The index rises before display, so after Reset shows entry 0 the first tick
                // shows entry 1; on wrap, the looping modes show entry 0 again.
                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;

                    switch(播放模式)
                    {
                        case Assets.Script.Events.特效播放模式.单次正向:
                        case Assets.Script.Events.特效播放模式.单次反向:
                            {
                                // Playback halts with the last entry still on screen, because
                                // nothing is drawn after the wrap while mActive is false.
                                mActive = false;
                            }
                            break;
                        case Assets.Script.Events.特效播放模式.正向循环:
                        case Assets.Script.Events.特效播放模式.反向循环:
                            {
                                mActive = true;
                            }
                            break;
                        case Assets.Script.Events.特效播放模式.正反回弹:
                        case Assets.Script.Events.特效播放模式.反正回弹:
                            {


                                // Blank entries are stripped first so the comparer sees only real
                                // sprite names; they are added back at the ends for the new
                                // direction.
                                for (int i = 0; i < mSpriteNames.Count; )
                                {
                                    if (string.IsNullOrEmpty(mSpriteNames[i]))
                                    {
                                        mSpriteNames.RemoveAt(i);
                                        
                                    }
                                    else
                                    {
                                        ++i;
                                    }
                                }
                                FrameAnimSpritesComparer sortComparer = new FrameAnimSpritesComparer(mPrefix);
                                // The direction flips first; the sort and the blank-frame placement
                                // both use the new one.
                                m正向 = !m正向;
                                sortComparer.正向 = m正向;
                                mSpriteNames.Sort(sortComparer);

                                if (m正向)
                                {
                                    for (int i = 0; i < 前置空白帧数; ++i)
                                    {
                                        mSpriteNames.Insert(0, string.Empty);
                                    }

                                    for (int i = 0; i < 后置空白帧数; ++i)
                                    {
                                        mSpriteNames.Add(string.Empty);
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < 后置空白帧数; ++i)
                                    {
                                        mSpriteNames.Insert(0, string.Empty);
                                    }

                                    for (int i = 0; i < 前置空白帧数; ++i)
                                    {
                                        mSpriteNames.Add(string.Empty);
                                    }
                                    

                                }

                            }
                            mActive = true;
                            break;
                    }
                    

                   
                }

                if (mActive)
                {
                    // A blank entry clears the sprite name and sets the size to zero, so nothing
                    // is drawn for that frame.
                    if (string.IsNullOrEmpty(mSpriteNames[mIndex]))
                    {
                        mSprite.spriteName = string.Empty;
                        mSprite.width = mSprite.height = 0;
                    }
                    else
                    {
                        mSprite.spriteName = mSpriteNames[mIndex];
                        if (UIBasicSprite.Type.Simple==mSprite.type)
                        {
                            // Only Simple sprites resize to the new sprite's pixel size; other
                            // types keep their set dimensions.
                            mSprite.MakePixelPerfect();
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Lets an external loader supply the atlas; the rebuild then takes the populated path.
    /// </summary>
    public void OnSpriteAtlasLoaded(UIAtlas a)
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        mSprite.atlas = a;
        RebuildSpriteList();
    }

    void RebuildSpriteList()
    {
        // Unity's overloaded equality makes this true once the component has been destroyed.
        if (null == this)
        {
            return;
        }

        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }

        if (null == mSprite)
        {
            // Without a UISprite the animator cannot work, so the whole GameObject is removed.
            GameObject.Destroy(gameObject);
            return;
        }
        if (null == mSprite.atlas)
        {
            if (!string.IsNullOrEmpty(图包文件))
            {
                // The list stays untouched until the callback assigns the atlas and calls this
                // method again, which then takes the path below.
                Assets.Script.Loader.EffectResourceManager.OnLoadAtlas(图包文件, (UIAtlas atlas) =>
                {
                    // The load may finish after the component or its object is gone, so both are
                    // checked before the sprite is touched.
                    if (null == this)
                    {
                        return;
                    }

                    if (mSprite==null || mSprite.cachedTransform == null)
                    {
                        GameObject.Destroy(gameObject);
                        return;
                    }


                    mSprite.atlas = atlas;
                    if (null != mSprite.atlas)
                    {
                        if (UIBasicSprite.Type.Simple == mSprite.type)
                        {
                            mSprite.MakePixelPerfect();
                        }


                        RebuildSpriteList();
                    }
                   
                });
            }
            return;
        }


        mSprite.pivot = 锚定;


        mSpriteNames.Clear();



        if (mSprite != null && mSprite.atlas != null)
        {
            List<UISpriteData> sprites = mSprite.atlas.spriteList;

            for (int i = 0, imax = sprites.Count; i < imax; ++i)
            {
                UISpriteData sprite = sprites[i];

                // Atlas order is kept here; the mode switch below applies the ordering.
                if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
                {
                    mSpriteNames.Add(sprite.name);
                }
            }


            switch (播放模式)
            {
                case Assets.Script.Events.特效播放模式.单次正向:
                case Assets.Script.Events.特效播放模式.正向循环:
                case Assets.Script.Events.特效播放模式.正反回弹:
                    {
                        // Forward modes use the default string ordering, so names must sort
                        // correctly as text.
                        m正向 = true;
                        mSpriteNames.Sort();
                        for (int i = 0; i < 前置空白帧数; ++i)
                        {
                            mSpriteNames.Insert(0, string.Empty);
                        }

                        for (int i = 0; i < 后置空白帧数; ++i)
                        {
                            mSpriteNames.Add(string.Empty);
                        }
                    }
                    break;
                case Assets.Script.Events.特效播放模式.单次反向:
                case Assets.Script.Events.特效播放模式.反向循环:
                case Assets.Script.Events.特效播放模式.反正回弹:
                    {


                        FrameAnimSpritesComparer sortComparer = new FrameAnimSpritesComparer(mPrefix);
                        // Clearing the flag picks the numeric descending order for this sort.
                        sortComparer.正向 = m正向 = false;
                        mSpriteNames.Sort(sortComparer);

                        // With 前置空白帧数 2, 后置空白帧数 1 and fx1 to fx3, forward gives blank, blank, fx1,
                        // fx2, fx3, blank, and reverse gives blank, fx3, fx2, fx1, blank, blank.
                        for (int i = 0; i < 后置空白帧数; ++i)
                        {
                            mSpriteNames.Insert(0, string.Empty);
                        }

                        for (int i = 0; i < 前置空白帧数; ++i)
                        {
                            mSpriteNames.Add(string.Empty);
                        }
                    }
                    break;
            }

        }
    }

    public void Reset()
    {
        // Restarts from entry 0 and shows it at once; mDelta is not cleared, so a partial interval
        // carries over.
        mActive = true;
        mIndex = 0;

        if (mSprite != null && mSpriteNames.Count > 0)
        {
            mSprite.spriteName = mSpriteNames[mIndex];
            if (UIBasicSprite.Type.Simple == mSprite.type)
            {
                mSprite.MakePixelPerfect();
            }
        }
    }
}
