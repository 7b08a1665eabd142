/*
 * GameObject helpers for assigning a layer across a hierarchy and for finding a descendant by
 * name, plus a three-way Rect containment test.
 */
using UnityEngine;

namespace FENRIREX
{
	internal static class FENRIREXExtensions
	{	
		internal static void SetLayer(this GameObject go, int layerNumber)
		{
            if (go == null) return;

        	// GetComponentsInChildren with true includes inactive objects and the root itself, so
        	// the whole hierarchy gets the layer.
        	foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        	{
            	trans.gameObject.layer = layerNumber;
        	}
		}

		internal static void SetLayerRecursively(this GameObject targetObject, int layer)
		{
			if (targetObject == null) return;

        	// The root is set first, then each direct child recurses, which covers the same
        	// objects as SetLayer.
        	targetObject.gameObject.layer = layer;
     
        	foreach (Transform child in targetObject.transform)
        	{
            	child.gameObject.SetLayerRecursively(layer);
        	}
		}

		internal static GameObject FindChildWithName(this GameObject go, string childName)
		{
			return FindChildWithName(go.transform, childName);
		}

		internal static T FindChildWithName<T>(this GameObject go, string childName)
		where T : Component
		{
			return FindChildWithName<T>(go.transform, childName);
		}
		
		/// <summary>
		/// The search is depth-first: each child's name is checked before its subtree, so a match
		/// under an earlier sibling wins over a later sibling. The parent itself is never compared.
		/// </summary>
		internal static GameObject FindChildWithName(Transform parent, string childName)
		{
			if (parent == null)
				return null;
			
			foreach (Transform child in parent)
			{
				if (child.name == childName)
				{
					return child.gameObject;
				}
				
				GameObject childGo = FindChildWithName(child, childName);
				if (childGo != null)
					return childGo;
			}
			
			return null;
		}

		internal static T FindChildWithName<T>(Transform parent, string childName)
		where T : Component
		{
			if (parent == null)
				return default(T);
			
			foreach (Transform child in parent)
			{
				// A child whose name matches but lacks a T does not end the search; it continues
				// into that child's subtree and its later siblings.
				if (child.name == childName)
				{
					T potentialComponent = child.GetComponent<T>();
					if (potentialComponent != null)
						return potentialComponent;
				}
				
				T childComponent = FindChildWithName<T>(child, childName);
				if (childComponent != null)
					return childComponent;
			}
			
			return default(T);
		}

		/// <summary>
		/// Inside when other lies wholly within rect, Partial when the two overlap, Outside otherwise.
		/// </summary>
		internal static RectContainResult Contains(this Rect rect, Rect other)
		{
			// The Inside test uses inclusive edges, so an equal rect counts as Inside.
			if (other.x >= rect.x && other.x + other.width <= rect.x + rect.width && other.y >= rect.y && other.y + other.height <= rect.y + rect.height)
				return RectContainResult.Inside;

			// Strict comparisons mean touching edges are not overlap: rect (0,0,10,10) and other
			// (10,0,5,5) give 10 < 10 false, so the result is Outside.
			if (other.x < rect.x + rect.width && other.x + other.width > rect.x && other.y < rect.y + rect.height && other.y + other.height > rect.y)
				return RectContainResult.Partial;

			return RectContainResult.Outside;
		}
	}
}
