using UnityEngine;

/// <summary>
/// One installed content on the command post's list (a row of package.bin) with its icon.
/// A class, not a struct: the list's rows are changed in place (icon, bookmark) and handed out as
/// object by PackageManager.GetPackage.
/// </summary>
public class PackageInformation
{
    // 표시 이름(fullname). 네트워크 게임은 "(MASTER)" / "(SLAVE)" 로 끝난다.
    public string name;
    // 실행 파일 경로 (안드로이드는 패키지 이름)
    public string package;
    public string ver;
    // 즐겨찾기
    public bool book;
    // 새로 설치됨 (최신순 정렬)
    public bool newGame;
    public Texture2D texture;
    public Sprite sprite;
}
