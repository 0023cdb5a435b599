/*
 * Wraps the scene object named NotifyPanel, which is found once when the singleton is built, and
 * switches it or its children on and off. GameMainScript drops all touch and key input while this
 * panel is active. Each SetNotify method first asks MHGameObjectManager for the first child
 * matching the given string and returns without change when none is found.
 */
using UnityEngine;

public class GameUINotifyPage : SingletonA<GameUINotifyPage>
{
	GameObject m_goNotifyObject;

	private GameUINotifyPage()
	{
		StartA();
	}

	public void StartA()
	{
		// GameObject.Find only sees active objects, and reading .gameObject on its null result
		// throws, so NotifyPanel must be active when this singleton is first created.
		m_goNotifyObject = GameObject.Find("NotifyPanel").gameObject;
	}

	public void SetActive(bool bIsActive)
	{
		m_goNotifyObject.SetActive(bIsActive);
	}

	public bool GetActive()
	{
		return m_goNotifyObject.activeSelf;
	}

	public void SetNotifyText(string sNotifyText)
	{
		GameObject goGameObject;
		goGameObject = MHGameObjectManager.GetFirstChildToHaveString(m_goNotifyObject, sNotifyText);
		if (goGameObject == null)
		{
			return;
		}
		// The matched child is switched on before its name is passed to ChildDisable.
		goGameObject.SetActive(true);

		MHGameObjectManager.ChildDisable(m_goNotifyObject, goGameObject.name);
	}

	public void Close()
	{
		m_goNotifyObject.SetActive(false);
	}

	public void SetNotifyText(string sNotifyText, bool bIsActive)
	{
		GameObject goGameObject;
		goGameObject = MHGameObjectManager.GetFirstChildToHaveString(m_goNotifyObject, sNotifyText);
		if (goGameObject == null)
		{
			return;
		}
		goGameObject.SetActive(bIsActive);

		MHGameObjectManager.ChildDisable(m_goNotifyObject, goGameObject.name);
	}

	/// <summary>
	/// Same as the two-argument SetNotifyText but without the ChildDisable call.
	/// </summary>
	public void SetNotifyTextLayer(string sNotifyText, bool bIsActive)
	{
		GameObject goGameObject;
		goGameObject = MHGameObjectManager.GetFirstChildToHaveString(m_goNotifyObject, sNotifyText);
		if (goGameObject == null)
		{
			return;
		}
		goGameObject.SetActive(bIsActive);
	}

	public void SetNotifyChildText(string sNotifyText, string sNotifyChildName, bool bIsActive)
	{
		GameObject goGameObject;
		goGameObject = MHGameObjectManager.GetFirstChildToHaveString(m_goNotifyObject, sNotifyText);
		if (goGameObject == null)
		{
			return;
		}

		// Transform.Find takes a name or slash-separated path below the matched child; if none is
		// found the toggle is skipped, but ChildDisable still runs.
		Transform tfChild = goGameObject.transform.Find(sNotifyChildName);
		if (tfChild)
		{
			tfChild.gameObject.SetActive(bIsActive);
		}

		MHGameObjectManager.ChildDisable(m_goNotifyObject, goGameObject.name);
	}
}
