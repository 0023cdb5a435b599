/*
 * Holds path fields for ATS and SMT folders and a helper that creates a directory, along with any
 * missing parents, only when it is absent.
 */
using System.IO;
using UnityEngine;

public class FolderCheck : MonoBehaviour
{
    string atsFolderPath;
    string atsIconFolderPath;
    string atsTempFolderPath;
    string atsPackageFolderPath;
    string atsLogFolderPath;

    string smtOutputFolderPath;
    string smtIconFolderPath;
    string smtThumbnailFolderPath;
    void Awake()
    {
    }

    void FolderExits(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }
}
