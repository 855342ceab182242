/*
 * Tests how much of a UI rect a camera shows by projecting its four world corners to screen space
 * and counting those inside the full screen.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Normetix.Utility
{
	public static class RendererExtensions
	{
		private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
		{
			Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
			Vector3[] objectCorners = new Vector3[4];
			rectTransform.GetWorldCorners(objectCorners);

			int visibleCorners = 0;
			Vector3 tempScreenSpaceCorner;
			for (var i = 0; i < objectCorners.Length; i++)
			{
				tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]);
				if (screenBounds.Contains(tempScreenSpaceCorner))
				{
					visibleCorners++;
				}
			}
			return visibleCorners;
		}

		public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
		{
			return CountCornersVisibleFrom(rectTransform, camera) == 4;
		}

		public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
		{
			// Counts corners only, so a rect that covers the whole screen with all four corners
			// off-screen reports not visible.
			return CountCornersVisibleFrom(rectTransform, camera) > 0;
		}
	}
}
