/*
 * Keeps one instance. When Space is pressed, it moves the system cursor to pixel (800, 600) and
 * sends a left click there through user32 calls.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;

public class FocusWindow : MonoBehaviour
{
    public static FocusWindow instance;
    const uint MOUSEEVENTF_MOVE = 0x0001;
    const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
    const uint MOUSEEVENTF_LEFTUP = 0x0004;
    const uint MOUSEEVENTF_ABSOLUTE = 0x8000;
    [DllImport("user32.dll", EntryPoint = "mouse_event", SetLastError = true)]
    static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, int dwExtraInfo);
    [DllImport("user32.dll")]
    static extern bool SetCursorPos(int X, int Y);

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetCursorPos(800, 600);
            MouseClick(800, 600);
        }
    }
    public void MouseClick(int x, int y)
    {
        // mouse_event absolute coordinates run from 0 to 65535, so pixels are scaled by screen
        // size. For example, x = 800 on a 1600-wide screen gives 800 * 65535 / 1600 = 32767 in
        // integer math.
        uint vPointX = (uint)(x * 65535 / Screen.width);
        uint vPointY = (uint)(y * 65535 / Screen.height);

        mouse_event(MOUSEEVENTF_MOVE | MOUSEEVENTF_ABSOLUTE,      // "mouse move"
            vPointX, vPointY, 0, 0);
        mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_ABSOLUTE,  // "mouse down"
            vPointX, vPointY, 0, 0);
        mouse_event(MOUSEEVENTF_LEFTUP | MOUSEEVENTF_ABSOLUTE,    // "mouse up"
            vPointX, vPointY, 0, 0);
    }
}
