/*
 * Static entry point that forwards UI and system registration, lookup, per-frame update and
 * removal to one Tutorial.SystemCore. That core is held in a static readonly field that lasts for
 * the whole run, so both scenes work in the same registry. Anything one scene adds is still in
 * that registry when the other scene runs, unless it has been removed with RemoveAllUI or
 * RemoveAllSystem.
 */
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 系統與UI的註冊入口, 兩個場景共用同一個 SystemCore
    /// </summary>
    public static class Core
    {
        private static readonly Tutorial.SystemCore systemCore = new Tutorial.SystemCore();

        public static T AddUI<T>(GameObject canvas) where T : Tutorial.IUserInterface, new()
        {
            return systemCore.AddUI<T>(canvas);
        }

        public static T GetUI<T>() where T : Tutorial.IUserInterface
        {
            return systemCore.GetUI<T>();
        }

        public static T AddSystem<T>() where T : class, IGameSystem, new()
        {
            return systemCore.AddSystem<T>();
        }

        public static T GetSystem<T>() where T : class, IGameSystem
        {
            return systemCore.GetSystem<T>();
        }

        public static void SystemUpdate()
        {
            systemCore.SystemUpdate();
        }

        public static void RemoveAllUI()
        {
            systemCore.RemoveAllUI();
        }

        public static void RemoveAllSystem()
        {
            systemCore.RemoveAllSystem();
        }
    }
}
