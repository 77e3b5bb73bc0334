/*
 * Empties the resource finder, then reloads its tables one resource type at a time on the login
 * model's coroutine runner, and calls done after the last one.
 */
using System;
using System.Collections;
using Assets.Script.Logic.Models;

namespace Assets.Script.UIView.Login
{
    /// <summary>
    /// 补丁包下载后, 重新载入资源索引表, 载完后回调
    /// </summary>
    public static class ResourceStreamList
    {
        public static void LoadResStream(Action done)
        {
            LoginLogicModel.Inst.StartCoroutine(DoLoadResStream(done));
        }

        static IEnumerator DoLoadResStream(Action done)
        {
            LogicModel.mResourceFinder.Clear();
            for (var t = ResourceType.Sound; t <= ResourceType.UINeedAtlas; ++t)
            {
                // UIView, Material and Model are skipped; every other type from Sound to
                // UINeedAtlas is reloaded in enum order.
                if (t == ResourceType.UIView || t == ResourceType.Material || t == ResourceType.Model)
                {
                    continue;
                }
                // Yielding the nested coroutine makes each type finish before the next one starts.
                yield return LoginLogicModel.Inst.StartCoroutine(LoginLogicModel.Inst.DoLoadResourceFinder(t));
            }
            done();
        }
    }
}
