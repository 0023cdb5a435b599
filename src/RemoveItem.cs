/// <summary>
/// A content queued for removal. A struct with these two fields only: PackageManager fills a
/// declared but unassigned local field by field.
/// </summary>
public struct RemoveItem
{
    // 표시 이름(fullname)
    public string name;
    // 실행 파일 경로: Games\X\X\X.exe
    public string package;
}
