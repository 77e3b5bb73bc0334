/*
 * Keeps a slider's sprites invisible until every atlas registered through AddRefAtlas has reported
 * as loaded. Awake and OnStart set the alpha of 图元列表 to zero, falling back to all child UISprites
 * when it is empty. Each AddRefAtlas call adds the type to both a reference list and a wait list,
 * and OnAtlasLoaded removes it from the wait list. When the wait list empties, the widgets get
 * full alpha. On destroy, the referenced atlases are handed to UIResourceManager.RemoveAtlasList.
 */
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using Assets.Script.Tools;
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
[RequireComponent(typeof(UISliderEx))]
public class UISliderEx : UISlider
{
    public UIWidget[] 图元列表 = null;
    protected bool mReadyShowing = false;
    private List<UI图包类型> mRefAtlasList = new List<UI图包类型>();
    private List<UI图包类型> mWaitAtlasList = new List<UI图包类型>();
    void Awake()
    {
        if (null==图元列表||图元列表.Length <= 0)
        {
            图元列表 = GetComponentsInChildren<UISprite>();
        }
        if(null!=图元列表)
        {
            for (int a = 0; a < 图元列表.Length; ++a)
            {
                图元列表[a].alpha = 0;
            }
        }
        
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Skipped when the atlases finished loading before Start, so the widgets are not hidden
        // again.
        if (!mReadyShowing)
        {
            if (null == 图元列表 || 图元列表.Length <= 0)
            {
                图元列表 = GetComponentsInChildren<UISprite>();
            }
            if(null!=图元列表)
            {
                for (int a = 0; a < 图元列表.Length; ++a)
                {
                    图元列表[a].alpha = 0;
                }
            }
        }
    }

    public void AddRefAtlas(UI图包类型 t)
    {
        mRefAtlasList.Add(t);
        mWaitAtlasList.Add(t);
    }

    public void OnAtlasLoaded(UI图包类型 t)
    {
        if (mWaitAtlasList.Contains(t))
        {
            // Remove takes out a single occurrence, so a type added twice needs two load notices.
            mWaitAtlasList.Remove(t);
        }
        // The check runs even when t was not awaited, so a call made before any AddRefAtlas shows
        // the widgets at once.
        if(mWaitAtlasList.Count<=0)
        {
            mReadyShowing = true;
            DoReadyShowing();
        }
        
    }
    public void DoReadyShowing()
    {
        if (null != 图元列表)
        {
            for (int a = 0; a < 图元列表.Length; ++a)
            {
                图元列表[a].alpha = 1;
            }
        }
    }

    void OnDestroy()
    {
        if (null != SingletonMBT<UIResourceManager>.Inst)
        {
            SingletonMBT<UIResourceManager>.Inst.RemoveAtlasList(mRefAtlasList.ToArray());
        }
    }


}
