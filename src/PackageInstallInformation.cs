using UnityEngine;

/// <summary>
/// One row of the content manager (install data, thumbnail.bin): a content that this cabinet may
/// install or uninstall, whether it is installed, and its thumbnail.
/// </summary>
public class PackageInstallInformation
{
    // 표시 이름(fullname)
    public string name;
    // 설치된 실행 파일 경로, 설치 전에는 비어 있을 수 있다.
    public string package;
    public bool install;
    public Texture2D texture;
    public Sprite sprite;
}
