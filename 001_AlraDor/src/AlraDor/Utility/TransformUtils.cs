/*
 * Extension methods that search a transform's hierarchy for components within limits. Child
 * searches go depth-first and can stop at a set depth, while the list variants gather matches from
 * a whole subtree or from a set number of ancestors. The single-result searches take only the
 * first component of a type on each object, but the ancestor list takes all of them.
 */
using AlraDor.Utility;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Utility
{
	public static class TransformUtils
	{
		/// <summary>
		/// Checks this object first, then searches below it to the given depth.
		/// </summary>
		public static T GetComponentInSelfOrChildren<T>(this Transform transform, int depth) where T : Component
		{
			T returnVal = null;
			if (transform.TryGetComponent<T>(out returnVal))
			{
				return returnVal;
			}
			else
			{
				return GetComponentInChildren<T>(transform, depth);
			}
		}

		/// <summary>
		/// Recursively get a component in the children, down to the given depth
		/// </summary>
		public static T GetComponentInChildren<T>(this Transform transform, int depth) where T : Component
		{
			T returnVal = null;
			// Depth is spent before searching: 1 checks direct children only, 2 adds
			// grandchildren, and 0 or less returns null at once.
			depth--;
			if (depth < 0)
			{
				return null;
			}
			int childCount = transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				Transform transformToCheck = transform.GetChild(i);
				if (transformToCheck.TryGetComponent<T>(out returnVal))
				{
					return returnVal;
				}
				// Each child's subtree is searched before the next sibling, so a deep match under
				// an early child wins over a shallower one later.
				returnVal = GetComponentInChildren<T>(transformToCheck, depth);
				if (returnVal != null)
				{
					return returnVal;
				}
			}
			return returnVal;
		}

		public static List<T> GetComponentsInAllChildren<T>(this Transform transform) where T : Component
		{
			return GetComponentsInSelfAndChildren<T>(transform, true);
		}

		/// <summary>
		/// Walks the whole subtree in pre-order. Only the top call may skip its own object, since
		/// recursive calls include each child. A null root gives an empty list, and any exception
		/// ends the walk while keeping what was already collected.
		/// </summary>
		public static List<T> GetComponentsInSelfAndChildren<T>(this Transform currentParent, bool excludeParent = false) where T : Component
		{
			if(currentParent == null)
			{
				return new List<T>();
			}
			List<T> returnVal = new List<T>();
			try
			{
				if (!excludeParent)
				{
					if (currentParent.TryGetComponent<T>(out T component))
					{
						returnVal.Add(component);
					}
				}
					
				for (int i = 0; i < currentParent.childCount; i++)
				{
					Transform currentChild = currentParent.GetChild(i);
					currentChild.GetComponentsInSelfAndChildren<T>().ForEach(x => {
						returnVal.Add(x);
					});
				}
			}
			catch (System.Exception)
			{
				
			}
			return returnVal;
		}

		public static List<T> GetComponentsInSelfAndParents<T>(this Transform transform, int layers) where T : Component
		{
			// Ancestors come first, nearest first, and this object's own components are appended
			// last.
			List<T> returnVal = GetComponentsInParent<T>(transform, layers);
			transform.GetComponents<T>().ForEach(x => {
				returnVal.Add(x);
			});
			return returnVal;
		}

		public static List<T> GetComponentsInParent<T>(this Transform transform, int layers) where T : Component
		{
			List<T> returnVal = new List<T>();
			Transform currentTransform = transform;
			for (int i = 0; i < layers; i++)
			{
				if (currentTransform == null)
				{
					return returnVal;
				}
				if (currentTransform.parent == null)
				{
					return returnVal;
				}
				else
				{
					currentTransform = currentTransform.parent;
				}
				List<T> component = new List<T>();
				currentTransform.GetComponents<T>(component);
				component.ForEach(x => {
					returnVal.Add(x);
				});
			}
			return returnVal;
		}

		public static T GetComponentInParent<T>(this Transform transform, int layers) where T : Component
		{
			Transform currentTransform = transform;
			for (int i = 0; i < layers; i++)
			{
				if (currentTransform == null)
				{
					return null;
				}
				if (currentTransform.parent == null)
				{
					return null;
				}
				else
				{
					currentTransform = currentTransform.parent;
				}
				T component;
				if (currentTransform.TryGetComponent<T>(out component))
				{
					return component;
				}
			}
			return null;
		}
	}
}
