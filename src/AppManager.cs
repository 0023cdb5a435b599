using UnityEngine;
using System.Diagnostics;
using UnityEngine.SceneManagement;

public class AppManager
{
    public static string streamingAssetsPath;
    public static string GamePath;
    public static string OutputPath;
    public static Camera CameraMain = null;


    /// <summary>
    /// Application 을 종료합니다.
    /// </summary>
    /// <param name="value">0은 게임만 종료, 0이 아니면 도스 종료</param>
    public static void Quit(int value = 0)
    {
        // A nonzero value also starts a Windows shutdown, where /s powers off and /t 0 sets no
        // delay.
        Application.Quit();

        if (value != 0)
        {
            Process.Start("shutdown", "/s /t 0");
        }
    }
}
