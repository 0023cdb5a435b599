/*
 * Shows a disconnect overlay with a spinning progress image until a connection is reported. StartA
 * must run first, because it looks up both GameObjects that every other method uses. In the
 * Windows editor it hides the overlay at once. Elsewhere it starts two coroutines that poll IsHide
 * each frame: one spins the image about z at fSpeed degrees per second, and the other calls
 * ConnectSerialPort once IsHide turns true. Any input routed through GameMainScript also calls
 * ConnectSerialPort.
 */
using UnityEngine;
using System.Collections;

public class ConnectPanel : Singleton<ConnectPanel>
{
	private GameObject m_disconnectImage;
	private GameObject m_lodingProgresstImage;

	public float fSpeed = -600.0f;
	public bool IsHide = false;

	private IEnumerator enumerator_connect = null;
	private IEnumerator enumerator_disconnect = null;
	private IEnumerator coLoingProgress = null;

	public void StartA()
	{
		m_disconnectImage = GameObject.Find("UI Disconnect Image");
		// If the named child is missing, Transform.Find returns null and reading .gameObject
		// throws, so the overlay must contain it.
		m_lodingProgresstImage = m_disconnectImage.transform.Find("Loding Progress Image").gameObject;

		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			ConnectSerialPort();
		}
		else
		{
			// Stopping any earlier run keeps repeated StartA calls from stacking duplicate
			// coroutines.
			if (enumerator_connect != null) { StopCoroutine(enumerator_connect); }
			enumerator_connect = ConnectChecked();
			StartCoroutine(enumerator_connect);

			if (coLoingProgress != null) { StopCoroutine(coLoingProgress); }
			coLoingProgress = CoLodingProgress();
			StartCoroutine(coLoingProgress);
		}
		LockCursor(true);
	}

	public void LockCursor(bool _lock)
	{
	}

	/// <summary>
	/// The first yield skips a frame, and then the loop waits until IsHide becomes true.
	/// </summary>
	IEnumerator ConnectChecked()
	{
		yield return null;
		while (!IsHide)
		{
			yield return null;
		}
		if (IsHide)
		{
			ConnectSerialPort();
		}
	}

	IEnumerator DisconnectChecked()
	{
		yield return null;
		while (IsHide)
		{
			yield return null;
		}
		if (!IsHide)
		{
			DisconnectSerialPort();
		}
	}

	/// <summary>
	/// Hides the overlay only if it is showing and stops the spinner coroutine.
	/// </summary>
	public void ConnectSerialPort()
	{
		if (m_disconnectImage.activeSelf)
		{
			m_disconnectImage.SetActive(false);
		}
		if (coLoingProgress != null) { StopCoroutine(coLoingProgress); }
		m_lodingProgresstImage.transform.Rotate(0, 0, 0);
	}

	public void DisconnectSerialPort()
	{
		if (!m_disconnectImage.activeSelf)
		{
			m_disconnectImage.SetActive(true);
		}
	}

	IEnumerator CoLodingProgress()
	{
		yield return null;
		while (!IsHide)
		{
			m_lodingProgresstImage.transform.Rotate(0, 0, fSpeed * Time.deltaTime);
			yield return null;
		}
	}

}
