// Stand-in for the Unity engine: UnityEngine.Assertions.Assert, which logs a failed assertion as an error.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) => IsTrue(condition, null);
        /// <summary>
        /// Checks and logs with Debug.LogError in every build; Unity's asserts exist only when
        /// UNITY_ASSERTIONS is defined and log as assertions.
        /// </summary>
        public static void IsTrue(bool condition, string message) { if (!condition) Debug.LogError("Assertion failed. " + message); }
        public static void IsFalse(bool condition) => IsTrue(!condition, null);
        public static void IsFalse(bool condition, string message) => IsTrue(!condition, message);
        public static void IsNull(object value) => IsTrue(value == null || value is Object o && o == null, "Value was not null");
        public static void IsNotNull(object value) => IsTrue(!(value == null || value is Object o && o == null), "Value was null");
        public static void IsNotNull(object value, string message) => IsTrue(!(value == null || value is Object o && o == null), message);
        public static void AreEqual<T>(T expected, T actual) => IsTrue(Equals(expected, actual), "Values are not equal. Expected: " + expected + " Actual: " + actual);
    }
}
