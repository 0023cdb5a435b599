using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 씬 오브젝트 도우미: screen-point hit tests on 2D colliders, child creation, search and removal.
/// </summary>
public static class MHGameObjectManager
{
	// 화면 좌표(픽셀, 왼쪽 아래 원점)를 월드 좌표로
	static Vector2 ScreenToWorld(Vector2 vecScreenPos, Camera cam)
	{
		if (cam == null)
		{
			cam = Camera.main;
		}
		if (cam == null)
		{
			return vecScreenPos;
		}
		Vector3 vecWorld = cam.ScreenToWorldPoint(new Vector3(vecScreenPos.x, vecScreenPos.y, 0f));
		return new Vector2(vecWorld.x, vecWorld.y);
	}

	/// <summary>
	/// The GameObject of the 2D collider under the screen point, or null.
	/// </summary>
	public static GameObject GetClickedObject2D(Vector2 vecScreenPos, Camera cam)
	{
		RaycastHit2D hit = Physics2D.Raycast(ScreenToWorld(vecScreenPos, cam), Vector2.zero, 0f);
		if (hit.collider == null)
		{
			return null;
		}
		return hit.collider.gameObject;
	}

	/// <summary>
	/// Every GameObject with a 2D collider under the screen point, or null (not empty) when none.
	/// </summary>
	public static GameObject[] GetClickedObjects2D(Vector2 vecScreenPos, Camera cam)
	{
		RaycastHit2D[] hits = Physics2D.RaycastAll(ScreenToWorld(vecScreenPos, cam), Vector2.zero, 0f);
		if (hits == null || hits.Length == 0)
		{
			return null;
		}

		List<GameObject> listObjects = new List<GameObject>();
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider != null)
			{
				listObjects.Add(hits[i].collider.gameObject);
			}
		}
		if (listObjects.Count == 0)
		{
			return null;
		}
		return listObjects.ToArray();
	}

	/// <summary>
	/// Destroys every child (at the end of the frame, as Destroy does).
	/// </summary>
	public static void AllChildDestroy(GameObject goParent)
	{
		if (goParent == null)
		{
			return;
		}
		Transform tfParent = goParent.transform;
		for (int i = tfParent.childCount - 1; i >= 0; i--)
		{
			Object.Destroy(tfParent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Makes a copy of the prefab under the parent at a local position (canvas units, origin at the
	/// parent's centre). The prefab's local scale and rotation are kept.
	/// </summary>
	public static GameObject CreateGameObject(GameObject goParent, GameObject goPrefab, Vector2 vecLocalPos)
	{
		if (goPrefab == null)
		{
			return null;
		}

		GameObject goCreate;
		if (goParent != null)
		{
			goCreate = Object.Instantiate(goPrefab, goParent.transform);
		}
		else
		{
			goCreate = Object.Instantiate(goPrefab);
		}
		goCreate.transform.localPosition = new Vector3(vecLocalPos.x, vecLocalPos.y, 0f);
		return goCreate;
	}

	/// <summary>
	/// The first descendant whose name contains strPart, active or not: the direct children first,
	/// then each child's subtree in order. Null when none.
	/// </summary>
	public static GameObject GetFirstChildToHaveString(GameObject goParent, string strPart)
	{
		if (goParent == null)
		{
			return null;
		}

		Transform tfParent = goParent.transform;
		for (int i = 0; i < tfParent.childCount; i++)
		{
			Transform tfChild = tfParent.GetChild(i);
			if (tfChild.name.Contains(strPart))
			{
				return tfChild.gameObject;
			}
		}
		for (int i = 0; i < tfParent.childCount; i++)
		{
			GameObject goFind = GetFirstChildToHaveString(tfParent.GetChild(i).gameObject, strPart);
			if (goFind != null)
			{
				return goFind;
			}
		}
		return null;
	}

	/// <summary>
	/// Deactivates every direct child except the one named strKeepName, which is left as it is.
	/// </summary>
	public static void ChildDisable(GameObject goParent, string strKeepName)
	{
		if (goParent == null)
		{
			return;
		}

		Transform tfParent = goParent.transform;
		for (int i = 0; i < tfParent.childCount; i++)
		{
			Transform tfChild = tfParent.GetChild(i);
			if (tfChild.name != strKeepName)
			{
				tfChild.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Puts the child under the parent, keeping its local position, rotation and scale.
	/// </summary>
	public static void AddChild(GameObject goParent, GameObject goChild)
	{
		if (goChild == null)
		{
			return;
		}
		goChild.transform.SetParent(goParent != null ? goParent.transform : null, false);
	}
}
