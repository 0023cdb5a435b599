using UnityEngine;

/// <summary>
/// One network game (its MASTER and SLAVE builds), named without "(MASTER)"/"(SLAVE)", with the
/// title and network images of the master command page (icons "NAME Title", "NAME Network").
/// </summary>
public class NetPackageInformation
{
    public string name;
    public Texture2D titletexture;
    public Sprite titlesprite;
    public Texture2D mastertexture;
    public Sprite mastersprite;
}
