using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlraDor.Utility
{
    public static class SingletonHandler
	{
		public enum SingletonType
		{
			/// <summary>
			/// Static Instance
			/// </summary>
			StaticInstance,
			/// <summary>
			/// singleton
			/// </summary>
			Singleton,
			/// <summary>
			/// singleton but dont destroy on load
			/// </summary>
			DontDestroyOnLoad,
		}

		/// <summary>
		/// Keyed by the generic argument, not the runtime type of the instance.
		/// </summary>
		private static Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

		public static T GetSingleton<T>() where T : class
		{
			if (_singletons.ContainsKey(typeof(T)))
			{
				return _singletons[typeof(T)] as T;
			}
			return null;
		}

		/// <summary>
		/// Sets new singleton
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="singleton"></param>
		/// <returns>return false if singleton is there and is not static</returns>
		public static bool SetSingleton<T>(T singleton, SingletonType singletonType) where T : class
		{
			// Destroyed Unity objects equal null and are dropped; a stored null throws in Equals
			// and is dropped by the catch.
			RemoveNulls();
			if (_singletons.ContainsKey(typeof(T)))
			{
				// Non-static types refuse a different live instance; registering the same instance
				// again still succeeds. StaticInstance always overwrites.
				if (singletonType != SingletonType.StaticInstance)
				{
					if (_singletons[typeof(T)] != null && _singletons[typeof(T)] != (object)singleton)
					{
						return false;
					}
				}
				_singletons[typeof(T)] = singleton;
			}
			else
			{
				_singletons.Add(typeof(T), singleton);
			}
			return true;
		}

		private static void RemoveNulls()
		{
			foreach (var item in _singletons.Keys.ToList())
			{
				try
				{
					if (_singletons[item].Equals(null))
					{
						_singletons.Remove(item);
					}
				}
				catch
				{
					_singletons.Remove(item);
				}
			}
		}

		public static void RemoveSingleton<T>() where T : class
		{
			if (_singletons.ContainsKey(typeof(T)))
			{
				_singletons.Remove(typeof(T));
			}
		}
	}
}
