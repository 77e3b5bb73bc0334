/*
 * Supplies two fixed template object names as read-only strings, the second being the first with a
 * _0 suffix.
 */
namespace Assets.Script.Shared
{
    public static class SharedPrefabObjectDataHelper
    {
        public static string HideWeaponControllerTempName { get { return "模板_场景对象控制器_暗器"; } }
        public static string HideWeaponControllerTempName_0 { get { return "模板_场景对象控制器_暗器_0"; } }
    }
}
