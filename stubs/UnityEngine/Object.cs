// Stand-in for the Unity engine (UnityEngine.Object): see README.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }
}
