/*
 * Registers game systems and UI panels in dictionaries keyed by their concrete type. Adding
 * constructs and initializes an instance and stores it; a duplicate type returns null and leaves
 * the existing entry in place. Systems that implement IUpdatable also go into a list that
 * SystemUpdate ticks in the order they were added. Removal calls Release before the entry is
 * dropped.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SolroVio.Tutorial
{
    public sealed class SystemCore
    {

        private Dictionary<Type, IGameSystem> systemDic;

        /// <summary>
        /// 管理UI的Dic : 利用Type當key
        /// </summary>
        private Dictionary<Type, IUserInterface> uiDic;

        /// <summary>
        /// 存放需要呼叫Update的Game System
        /// </summary>
        private List<IUpdatable> updatableList;

        public SystemCore()
        {
            systemDic = new Dictionary<Type, IGameSystem>();
            uiDic = new Dictionary<Type, IUserInterface>();
            updatableList = new List<IUpdatable>();
        }

        /// <summary>
        /// new T() creates exactly T, so the GetType() key matches the typeof(T) check. Initialize
        /// runs before registration, so a system cannot look itself up during Initialize.
        /// </summary>
        public T AddSystem<T>() where T : class, IGameSystem, new()
        {
            if (systemDic.ContainsKey(typeof(T)))
            {
                return null;
            }

            T gameSystem = new T();
            gameSystem.Initialize();
            systemDic.Add(gameSystem.GetType(), gameSystem);
            //添加到需要更新的System List中
            if (gameSystem is IUpdatable)
            {
                updatableList.Add(gameSystem as IUpdatable);
            }
            return gameSystem;
        }

        /// <summary>
        /// Lookup is by exact type; asking for a base class or interface returns null.
        /// </summary>
        public T GetSystem<T>() where T : class, IGameSystem
        {
            if (systemDic.ContainsKey(typeof(T)))
            {
                return systemDic[typeof(T)] as T;
            }

            return null;
        }
        /// <summary>
        /// If the system is not IUpdatable, the as-cast gives null; the list holds no nulls, so
        /// Contains is false and nothing is removed from it.
        /// </summary>
        public void RemoveSystem<T>() where T : IGameSystem
        {
            if (systemDic.ContainsKey(typeof(T)))
            {
                systemDic[typeof(T)].Release();
                if (updatableList.Contains(systemDic[typeof(T)] as IUpdatable))
                {
                    updatableList.Remove(systemDic[typeof(T)] as IUpdatable);
                }
                systemDic.Remove(typeof(T));                
            }
        }

        public void SystemUpdate()
        {
            for (int i = 0; i < (updatableList.Count); i++)
            {
                updatableList[i].Update();
            }
        }

        public void RemoveAllSystem()
        {
            if (systemDic.Count == 0)
            {
                return;
            }

            // Release is called in dictionary enumeration order, which is not guaranteed to match
            // the order systems were added.
            foreach (KeyValuePair<Type, IGameSystem> item in systemDic)
            {
                item.Value.Release();
            }
            systemDic.Clear();
            updatableList.Clear();
        }

        /// <summary>
        /// Works like AddSystem; the canvas is handed to the panel's Initialize, which finds its
        /// own root under it.
        /// </summary>
        public T AddUI<T>(GameObject canvas) where T : IUserInterface, new()
        {
            if (uiDic.ContainsKey(typeof(T)))
            {
                return null;
            }

            T ui = new T();
            ui.Initialize(canvas);
            uiDic.Add(ui.GetType(), ui);

            return ui;
        }

        public T GetUI<T>() where T : IUserInterface
        {
            if (uiDic.ContainsKey(typeof(T)))
            {
                return uiDic[typeof(T)] as T;
            }

            return null;
        }

        public void RemoveUI<T>() where T : IUserInterface
        {
            if (uiDic.ContainsKey(typeof(T)))
            {
                uiDic[typeof(T)].Release();
                uiDic.Remove(typeof(T));
            }
        }

        public void RemoveAllUI()
        {
            if (uiDic.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<Type, IUserInterface> item in uiDic)
            {
                item.Value.Release();
            }
            uiDic.Clear();
        }

    }
}
