/*
 * Offers the launcher pages' click and keypad entry points, but GetKey returns an empty string and
 * UIOnClick always returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class QwertyKeyboard : MonoBehaviour
{
    public int nKeyType = 0, nKeySelectIndex = 0;

    public string GetKey()
    {
        return "";
    }

    public bool UIOnClick(float x, float y)
    {
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
    }
}
