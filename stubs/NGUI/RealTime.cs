// Stand-in for the NGUI kit: RealTime, the frame time that ignores the time scale.
using UnityEngine;

public class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
