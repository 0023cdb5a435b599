using System;
using System.IO;
using System.Threading;
using Ionic.Zip;
using UnityEngine;

/// <summary>
/// Unzips the launcher's downloads (content packages, the sensor maths zip, the factory-reset tool)
/// with DotNetZip. Files already on disk are overwritten.
/// </summary>
public class PackageZip
{
    // UnZipFileThread 가 끝나면(성공, 실패 모두) true
    public bool isThreadRunComplete { get; private set; } = false;

    Thread m_thread;

    static string Normalize(string path)
    {
        return path.Replace('\\', '/');
    }

    /// <summary>
    /// Unzips zipPath into extractDir. With gameDir, extractDir is a staging folder: what was
    /// unzipped is copied over gameDir (Games\X\X, the folder of X.exe) and the staging folder is
    /// removed. A zip that holds one top folder (X\...) is taken from inside that folder.
    /// Returns false when anything fails.
    /// </summary>
    public bool UnZipFile(string zipPath, string extractDir, string gameDir = null)
    {
        zipPath = Normalize(zipPath);
        extractDir = Normalize(extractDir);
        try
        {
            if (gameDir != null && Directory.Exists(extractDir))
            {
                // 이전 설치에서 남은 임시 폴더
                Directory.Delete(extractDir, true);
            }
            Directory.CreateDirectory(extractDir);
            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                zip.ExtractAll(extractDir, ExtractExistingFileAction.OverwriteSilently);
            }

            if (gameDir == null)
            {
                return true;
            }

            gameDir = Normalize(gameDir);
            string strRoot = extractDir;
            // 압축 안의 최상위 폴더 하나(X\ 또는 X\X\)는 건너뛴다.
            while (Directory.GetFiles(strRoot).Length == 0 && Directory.GetDirectories(strRoot).Length == 1)
            {
                strRoot = Directory.GetDirectories(strRoot)[0];
            }
            CopyDirectory(strRoot, gameDir);
            Directory.Delete(extractDir, true);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("unzip " + zipPath + ": " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// UnZipFile(zipPath, extractDir) on a worker thread; isThreadRunComplete turns true when it
    /// has ended, so a coroutine can wait for it frame by frame.
    /// </summary>
    public void UnZipFileThread(string zipPath, string extractDir)
    {
        isThreadRunComplete = false;
        m_thread = new Thread(() =>
        {
            try
            {
                UnZipFile(zipPath, extractDir);
            }
            finally
            {
                isThreadRunComplete = true;
            }
        });
        m_thread.IsBackground = true;
        m_thread.Start();
    }

    // 하위 폴더까지 복사, 같은 이름의 파일은 덮어쓴다.
    static void CopyDirectory(string strSource, string strDest)
    {
        Directory.CreateDirectory(strDest);
        foreach (string strFile in Directory.GetFiles(strSource))
        {
            File.Copy(strFile, Path.Combine(strDest, Path.GetFileName(strFile)), true);
        }
        foreach (string strDir in Directory.GetDirectories(strSource))
        {
            CopyDirectory(strDir, Path.Combine(strDest, Path.GetFileName(strDir)));
        }
    }
}
