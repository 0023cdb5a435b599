using System.IO;
using Newtonsoft.Json.Linq;

// 보드의 감지 횟수와 오류 횟수를 런처 Output 폴더의 로그 파일에 남긴다.
// 424 이전 보드는 이 횟수를 스스로 알려 주지 않으므로 설정 화면은 여기서 읽는다.
public static class MHLogManager
{
    const string LOG_PATH = "C:\\FentaDor\\Fentador\\Launcher\\Output\\log.txt";

    static int nDetection = 0;
    static int nError = 0;

    public static void LoadLog()
    {
        nDetection = 0;
        nError = 0;
        try
        {
            if (!File.Exists(LOG_PATH))
                return;
            JObject json = JObject.Parse(File.ReadAllText(LOG_PATH));
            nDetection = (int?)json["detection"] ?? 0;
            nError = (int?)json["error"] ?? 0;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    public static void AddDetection()
    {
        nDetection++;
    }

    public static int GetDetection()
    {
        return nDetection;
    }

    public static int GetError()
    {
        return nError;
    }

    public static void Release()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LOG_PATH));
            File.WriteAllText(LOG_PATH, new JObject { { "detection", nDetection }, { "error", nError } }.ToString());
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    public static void Destroy()
    {
        Release();
    }
}
