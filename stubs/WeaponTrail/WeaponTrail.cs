// Stands in for the weapon-trail plug-in script (WeaponTrail) that the effect scripts drive.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trail behind a moving weapon: Itterate samples the transform (a base and a tip point height
/// units above it), UpdateTrail drops samples older than the trail time and tweens the time.
/// </summary>
public class WeaponTrail : MonoBehaviour
{
    public float height = 2f;
    public float time = 2f;
    public Material trailMaterial;

    private float mTimeTarget;
    private float mTweenSpeed = 1f;
    private readonly List<Vector3[]> mPoints = new List<Vector3[]>();
    private readonly List<float> mPointTimes = new List<float>();

    public int PointCount { get { return mPoints.Count; } }

    public void SetTime(float trailTime, float timeToTweenTo, float tweenSpeed)
    {
        time = trailTime;
        mTimeTarget = timeToTweenTo;
        mTweenSpeed = tweenSpeed;
    }

    public void StartTrail(float timeToTweenTo, float fadeInTime)
    {
        mTimeTarget = timeToTweenTo;
        mTweenSpeed = fadeInTime > 0f ? Mathf.Abs(timeToTweenTo - time) / fadeInTime : float.MaxValue;
    }

    public void FadeOut(float fadeTime)
    {
        mTimeTarget = 0f;
        mTweenSpeed = fadeTime > 0f ? time / fadeTime : float.MaxValue;
    }

    public void ClearTrail()
    {
        mPoints.Clear();
        mPointTimes.Clear();
    }

    public void SetTrailColor(Color color)
    {
        if (null != trailMaterial)
        {
            trailMaterial.SetColor("_TintColor", color);
        }
    }

    public void Itterate(float itterateTime)
    {
        Transform t = transform;
        mPoints.Add(new[] { t.position, t.position + t.up * height });
        mPointTimes.Add(itterateTime);
    }

    public void UpdateTrail(float currentTime, float deltaTime)
    {
        if (!Mathf.Approximately(time, mTimeTarget))
        {
            time = Mathf.MoveTowards(time, mTimeTarget, mTweenSpeed * deltaTime);
        }
        while (mPointTimes.Count > 0 && currentTime - mPointTimes[0] > time)
        {
            mPoints.RemoveAt(0);
            mPointTimes.RemoveAt(0);
        }
    }
}
