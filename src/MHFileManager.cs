using System.Diagnostics;
using System.IO;
using System.Net.Json;
using UnityEngine;

// 파일과 프로세스 도우미. 경로는 윈도우 캐비닛의 C 드라이브 기준이다.
public static class MHFileManager
{
    // 런처 폴더. PathForDocumentsFile 과 CreateDirectory 는 이 아래를 쓴다.
    const string DOCUMENTS_PATH = "C:/FentaDor/Fentador/Launcher/";
    const string ATS_PATH = DOCUMENTS_PATH + "Output/ats.bin";

    // 파일이 있을 때만 (탐색기 등 다른 창 정리)
    public static bool CreateFile = false;

    // 시리얼 입력 화면에서 사용자가 입력한 시리얼 번호. 다시 켜도 남도록 파일에 둔다.
    const string USER_SERIAL_PATH = DOCUMENTS_PATH + "Output/userserial.txt";

    static string Normalize(string path)
    {
        return path.Replace('\\', '/');
    }

    public static bool IsFile(string strDir, string strFileName)
    {
        return File.Exists(Normalize(strDir) + "/" + strFileName);
    }

    public static string PathForDocumentsFile(string strFileName)
    {
        return DOCUMENTS_PATH + strFileName;
    }

    public static void CreateDirectory(string strDir)
    {
        Directory.CreateDirectory(PathForDocumentsFile(strDir));
    }

    public static void Write(string strPath, string strText)
    {
        Singleton<LibAES256>.Instance.Write(strPath, strText);
    }

    // ATS 파일은 암호화된 JSON 이다. 없으면 빈 객체.
    public static JsonObject LoadATS()
    {
        string strText = File.Exists(ATS_PATH) ? Singleton<LibAES256>.Instance.Read(ATS_PATH) : null;
        if (string.IsNullOrEmpty(strText))
            strText = "{}";
        return SingletonA<MHJsonParser>.Instance.parse(strText);
    }

    public static void ATSWrite(JsonObject json)
    {
        Singleton<LibAES256>.Instance.Write(ATS_PATH, json.ToString());
    }

    public static bool ProcessCheck(string strProcessName)
    {
        return Process.GetProcessesByName(strProcessName).Length > 0;
    }

    // 런처가 다시 포커스를 받았을 때: Games 폴더에서 실행된 채 남은 콘텐츠 프로세스를 끝낸다.
    public static void ProcessKill()
    {
        string strGames = Normalize(Path.GetFullPath(PathForDocumentsFile("../Games"))).TrimEnd('/') + "/";
        int nSelf = Process.GetCurrentProcess().Id;
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                if (process.Id == nSelf)
                    continue;
                string strFile = Normalize(process.MainModule.FileName);
                if (strFile.StartsWith(strGames, System.StringComparison.OrdinalIgnoreCase))
                {
                    UnityEngine.Debug.Log("process kill: " + strFile);
                    process.Kill();
                }
            }
            catch (System.Exception)
            {
                // 접근할 수 없는 시스템 프로세스, 이미 끝난 프로세스
            }
            finally
            {
                process.Dispose();
            }
        }
    }

    public static void SetUserInputSerialNumber(string strSerial)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(USER_SERIAL_PATH));
        File.WriteAllText(USER_SERIAL_PATH, strSerial);
    }

    // 입력한 적이 없으면 null
    public static string GetUserInputSerialNumber()
    {
        string strSerial = File.Exists(USER_SERIAL_PATH) ? File.ReadAllText(USER_SERIAL_PATH).Trim() : "";
        return strSerial.Length > 0 ? strSerial : null;
    }
}
