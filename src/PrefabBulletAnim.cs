using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 탄흔 프리팹 (Prefab/Bullet). Hide fades the mark's images out, then deactivates the mark.
/// </summary>
public class PrefabBulletAnim : MonoBehaviour
{
	float m_fHideTime = 0.3f;
	Coroutine m_corHide;

	public void Hide()
	{
		// An inactive mark is already hidden, and cannot run a coroutine.
		if (!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			return;
		}

		if (m_corHide != null)
		{
			StopCoroutine(m_corHide);
		}
		m_corHide = StartCoroutine(CoHide());
	}

	IEnumerator CoHide()
	{
		Image[] images = GetComponentsInChildren<Image>();
		float[] fAlphas = new float[images.Length];
		for (int i = 0; i < images.Length; i++)
		{
			fAlphas[i] = images[i].color.a;
		}

		float fTime = 0f;
		while (fTime < m_fHideTime)
		{
			fTime += Time.deltaTime;
			float fRate = Mathf.Clamp01(1f - fTime / m_fHideTime);
			for (int i = 0; i < images.Length; i++)
			{
				Color color = images[i].color;
				color.a = fAlphas[i] * fRate;
				images[i].color = color;
			}
			yield return null;
		}

		gameObject.SetActive(false);

		// The alpha is given back so the mark looks as before if it is shown again.
		for (int i = 0; i < images.Length; i++)
		{
			Color color = images[i].color;
			color.a = fAlphas[i];
			images[i].color = color;
		}
		m_corHide = null;
	}
}
