using UnityEngine;

/// <summary>
/// 터치스크린/마우스 입력. Polls the touches (or, with no touch, the left mouse button) each frame
/// and hands began, moved and ended to the callbacks in screen pixels, origin bottom-left.
/// </summary>
public class MHTouchesEvent : Singleton<MHTouchesEvent>
{
	public delegate void OnCallbackTouch(float x, float y);

	OnCallbackTouch m_callbackTouchBegan;
	OnCallbackTouch m_callbackTouchMoved;
	OnCallbackTouch m_callbackTouchEnded;

	bool m_bIsMouseDown = false;
	Vector3 m_vecMousePosition;

	public void SetCallbackTouchBegan(OnCallbackTouch callback)
	{
		m_callbackTouchBegan = callback;
	}

	public void SetCallbackTouchMoved(OnCallbackTouch callback)
	{
		m_callbackTouchMoved = callback;
	}

	public void SetCallbackTouchEnded(OnCallbackTouch callback)
	{
		m_callbackTouchEnded = callback;
	}

	void Update()
	{
		// # 터치
		Touch[] touches = Input.touches;
		if (touches != null && touches.Length > 0)
		{
			// The mouse Unity simulates from a touch is not reported a second time.
			m_bIsMouseDown = false;
			for (int i = 0; i < touches.Length; i++)
			{
				Vector2 pos = touches[i].position;
				switch (touches[i].phase)
				{
					case TouchPhase.Began:
						Call(m_callbackTouchBegan, pos.x, pos.y);
						break;
					case TouchPhase.Moved:
						Call(m_callbackTouchMoved, pos.x, pos.y);
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						Call(m_callbackTouchEnded, pos.x, pos.y);
						break;
				}
			}
			return;
		}

		// # 마우스 (down and up may come in the same frame, so each is tested on its own)
		Vector3 vecMouse = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			m_bIsMouseDown = true;
			m_vecMousePosition = vecMouse;
			Call(m_callbackTouchBegan, vecMouse.x, vecMouse.y);
		}
		else if (m_bIsMouseDown && Input.GetMouseButton(0) && vecMouse != m_vecMousePosition)
		{
			m_vecMousePosition = vecMouse;
			Call(m_callbackTouchMoved, vecMouse.x, vecMouse.y);
		}

		if (Input.GetMouseButtonUp(0))
		{
			m_bIsMouseDown = false;
			Call(m_callbackTouchEnded, vecMouse.x, vecMouse.y);
		}
	}

	static void Call(OnCallbackTouch callback, float x, float y)
	{
		if (callback != null)
		{
			callback(x, y);
		}
	}
}
