/*
 * Keeps the launcher's list of installed game packages in step with the disk, the server and the
 * Android helper, and drives downloads, installs, removals and launcher updates. At boot, StartA
 * loads the saved package list and runs BootCheckPackage. Update checks start at CheckUSB or
 * ServerUpdateCheck and run GetLauncherVer, then GetBasePackageRequest and GetBuyPackageRequest,
 * then the server-driven LoadThisPackageList(JObject), which removes packages, queues downloads in
 * apkList and shows one notice. Many coroutines share and change jArrayList, jObjectUserData,
 * apkList, iconList and the ATSConfig basepackage/checkpackage arrays. OnInstallDataCheck must
 * load jObjectUserData before any method that reads its "item" array. Downloads run one at a time:
 * each finished install in CoInstallSuccess takes the next apkList entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Debug = UnityEngine.Debug;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Every StartCoroutine and StopCoroutine call below runs on this singleton instance. Coroutines
/// that other objects start, such as GetGameNames or RemoveAllPackage, still read and write this
/// object's shared fields.
/// </summary>
public class PackageManager : Singleton<PackageManager>
{
    /// <summary>
    /// Property name that holds the package array inside the saved package-list object. Both
    /// LoadThisPackageList overloads read it, and SaveJsonData writes the array back under it.
    /// </summary>
    private readonly string key = "valtelix";
    /// <summary>
    /// Saved package-list file. Both LoadThisPackageList overloads read it through LibAES256.Read,
    /// SaveJsonData writes it through MHFileManager.Write, and PackageReset deletes it to force a
    /// fresh list.
    /// </summary>
    private readonly string jPath = "C:\\FentaDor\\FentaDor\\Launcher\\Output\\package.bin";

    
    
    /// <summary>
    /// Created only off Android, in StartA. InstallZip does nothing while this is null, so zip
    /// extraction never runs on Android.
    /// </summary>
    private PackageZip packageZip = null;


    //------------------------------------
    private AndroidJavaClass nu;
    /// <summary>
    /// context and unityPlayer are set only on Android, in StartA. The helper class nu stays null
    /// on other platforms. Most Android-only methods check nu before calling it, but ExitProgram,
    /// UpdateRun, FactoryResetRun and the APK methods at the end do not.
    /// </summary>
    private AndroidJavaObject context;
    private AndroidJavaClass unityPlayer;

    private bool _buffer_check = false;
    /// <summary>
    /// Helper index numbers returned by GetList. GetInstallPackageIndex and GetFactoryResetVer fill
    /// it with different filter arguments. GetInstallPackageInformation, OnGetDeviceInstallData and
    /// GetInstallContents iterate it, so whichever filler ran last decides what they see.
    /// </summary>
    private int[] _listPackageIndex;
    /// <summary>
    /// Set true by Run when a game starts. On Windows it is set false from the Process.Exited
    /// handler, which the runtime raises off the main thread.
    /// </summary>
    public bool gameFocus = false;


    // 패키지 목록
    private JObject jObjectPackageInformation;
    /// <summary>
    /// Working list of installed games. Each object has name, package (executable path), ver, book
    /// (bookmark) and new. GetGames, GetInstallPackageInformation and the server reconciliation
    /// edit it in place. RemoveAllPackage sets it to null until a reload creates it again.
    /// </summary>
    private JArray jArrayList;
    

    /// <summary>
    /// UI copy of jArrayList that SetPackageStruct builds. Each entry owns a texture and sprite
    /// that must be destroyed before the entry is dropped or its thumbnail is replaced.
    /// </summary>
    public List<PackageInformation> listPackageInformation { get; private set; }
    /// <summary>
    /// One entry per networked game: a MASTER/SLAVE pair shares a single entry named without the
    /// suffix. It holds the Title and Network images. SetNetworkPackages creates it lazily.
    /// </summary>
    public List<NetPackageInformation> listNetPackageInformation = null;
    /// <summary>
    /// UI copy of the jObjectUserData "item" array, used by the install screen.
    /// SetInstallPackageStruct adds to it, and RemoveItem, InstallItem and
    /// FactoryResetInstallPackage flip the install flags.
    /// </summary>
    public List<PackageInstallInformation> listPackageInstallInformation { get; private set; }

    /// <summary>
    /// Executable name without extension of the game Run last started on Windows. It is empty when
    /// the start failed or when a process with that name was already running.
    /// </summary>
    public string strTempProcess { get; private set; }

    private string strInstallPackage = "";

    /// <summary>
    /// URIs of packages waiting to download. They are dequeued one at a time by UpdateStart,
    /// CoInstallSuccess, GetLauncherPath and ApkInstallCheckTimer. During a factory reset
    /// CoInstallSuccess passes dequeued entries straight to InstallPackage.
    /// </summary>
    private Queue<string> apkList { get; set; }
    

    private bool waitChangeItem = false;


    //게임 이름
    private JObject jObjectGameName = null;

    // 썸네일
    private bool textureCheck = false;
    /// <summary>
    /// Handle of the CheckTexture coroutine started by SortPackageList. It is stopped before each
    /// restart so that only one pass waits for thumbnails and pushes the list to the UI.
    /// </summary>
    public Coroutine CoCheckTexture { get; private set; }

    /// <summary>
    /// Handle of the latest ListRefresh. CoInstallSuccess and the check timers stop it before
    /// scheduling a new one, which coalesces refreshes that are close together.
    /// </summary>
    private Coroutine coListRefresh = null;

    // 리스트 소팅 번호
    private int sortIndex = 0;

    /// <summary>
    /// Server package data merged by GetBasePackageRequest and GetBuyPackageRequest. Its "package"
    /// array is what LoadThisPackageList(JObject) reconciles against. GetApkRequest uses it to map
    /// a download's short name to its fullname and version.
    /// </summary>
    private JObject GetUserPackageData = null;

    private Coroutine coInstallCheck { get; set; }

    // 공장초기화 확인여부.
    private bool _bIsFactoryReset = false;

    /// <summary>
    /// Notice text built up over one update check. GetLauncherVer may add the launcher line and
    /// LoadThisPackageList(JObject) adds package lines to the same builder. A zero Length means no
    /// header yet, so the first entry adds strUpdateTitle first.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();

    // string
    private string strUpdateTitle {
        get 
        {
            return "THERE ARE UPDATES.\nPLEASE REFER TO THE HOMEPAGE FOR PATCH CONTENTS.\nWANT TO UPDATE?\n\n<color=\"#FF0000\">UPDATE LIST</color>";
        }
    }

    private string strNotUpdateTitle {
        get
        {
            return "THERE IS NO LIST OF UPDATES.";
        }
    } 

    private string str_Unique_Number_Error{
        get{
            return "UNIQUE NUMBER ERROR.\nPLEASE CONTACT THE ADMINISTRATOR.\n\n고유번호 에러.\n문의해주십시오.";
        }
    }

    private string str_No_Product_Registration{
        get{
            return "PRODUCT REGISTRATION AT WWW.FENTADOR2.EXAMPLE FOR \nMORE FREE CONTENT AND CONTINUOUS UPDATES.\n\nWWW.FENTADOR.EXAMPLE에서 제품등록을 하시면\n더 많은 무료 컨텐츠들과 지속적인 업데이트\n서비스를 받으실 수 있습니다.";
        }
    }
    // 사용자 제품 등록 완료 여부.
    private bool showbreak = false;

    // 고유번호 문제
    private bool is_Unique_Number_Error = false;

    // 사용자 제품 등록 여부.
    private bool is_Product_Registration = false;

    // 런쳐 업데이트 유무
    private bool is_New_Launcher_Detected = false;

    // 런쳐 업데이트 팝업이 실행여부
    private bool bIsPopup = false;

    // 부팅이 후에 업데이트 실행
    private bool bIsBoot = false;


    /// <summary>
    /// launcherDownloadVer and launcherDownloadUri are set only when the server reports a newer
    /// launcher, and CheckUSB and ServerUpdateCheck reset them to empty. When both are non-empty,
    /// UpdateStart downloads the launcher before any package. StartUSBUpdate reads
    /// launcherDownloadVer after GetOnlyLauncherVer sets it.
    /// </summary>
    private string launcherDownloadVer = "";
    private string launcherDownloadUri = "";

    /// <summary>
    /// Icon names of games that are queued because the server has a newer version. CoInstallSuccess
    /// dequeues one per finished install and deletes the cached icons, so the next thumbnail load
    /// downloads the new image.
    /// </summary>
    private Queue<string> iconList = null;

    /// <summary>
    /// Handle of the CheckNetworkGames coroutine. SetPackageStruct stops and restarts it each time
    /// so that only one network-list rebuild runs.
    /// </summary>
    public Coroutine CoCheckNetworkGames { get; private set; }

    /// <summary>
    /// Packages chosen for removal by CheckUserPackages or a server reconciliation. They are
    /// deleted 2 seconds apart.
    /// </summary>
    private Queue<RemoveItem> removeApks = null;


    // BASE URL ======================================  
    private readonly string strBaseAddress = "https://fentador.example";

    /// <summary>
    /// Base URL for icon and thumbnail downloads. GetLauncherVer and GetOnlyLauncherVer replace it
    /// with the server's "icon" field when that field is present.
    /// </summary>
    private string strIconBaseAddress = "https://fentador.example";

    /// <summary>
    /// Set by GetApkRequest for the download in progress. CoInstallSuccess passes it to
    /// AddCheckPackage after a successful unzip, so it must not change between download and
    /// install.
    /// </summary>
    private string strInstallPackageName = "";

    /// <summary>
    /// Server version of the download in progress. AddCheckPackage writes it into the matching
    /// user-data item.
    /// </summary>
    private string strInstallVer = "";

    /// <summary>
    /// Worker thread for PackageReset's folder copy. bIsCopy stays true until CopyThread finishes,
    /// and CoCheckCopy polls it every frame.
    /// </summary>
    private Thread copyThread;
    private bool bIsCopy;
    public bool moveData_Ing;

    // 설치 정보
    private JObject jObjectUserData;

    // USB 업데이트
    public bool compareResultUSB;
    /// <summary>
    /// compareResultUSB is true when a USB update file is newer than Application.version. CheckUSB
    /// sets onlineUpdate to show which path it took.
    /// </summary>
    public bool onlineUpdate;
    private bool bootUSBCheckFinish;
    private bool internetCheck;
    private string updateUSBPath = "";
    /// <summary>
    /// Update-file paths found on USB. The set removes duplicates during the recursive search. The
    /// list is then built from it, and ReturnHighVersionUSBPath narrows it by device type.
    /// </summary>
    public HashSet<string> updateFilesSet = new HashSet<string>();
    public List<string> updateFilesList = new List<string>();

    /// <summary>
    /// Copied from GetApkRequest's itemCheck argument. While it is true, a failed download skips
    /// the list reload and error notice but still goes on to InstallPackage.
    /// </summary>
    public bool bIsItemCheck {get; set; } = false;


    /// <summary>
    /// Public wrapper so that other objects can wait for the name map, which GetPackagesName fills
    /// into jObjectGameName.
    /// </summary>
    public IEnumerator GetGameNames(){
        yield return StartCoroutine(GetPackagesName());
    }

    /// <summary>
    /// Gets the map from game folder name to display name. It asks the server first and caches the
    /// "appName" object on success. On a network error or bad response it falls back to the cache
    /// file, which falls back in turn to a bundled resource, so jObjectGameName is set on every
    /// path unless the fallback itself throws.
    /// </summary>
    private IEnumerator GetPackagesName(){
        string strUri = "";

        strUri = string.Format("{0}/smt/device/SMT.GetPackages.php", strBaseAddress);
        // When both marker files exist, the request goes to the endpoint under the test path.
        // GetBasePackageRequest, GetBuyPackageRequest, GetLauncherVer and GetOnlyLauncherVer
        // choose their endpoints the same way.
        if(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll")
        && File.Exists("C:/FentaDor/Fentador/Launcher/Output/warning_32A")){
            strUri = string.Format("{0}/smt/device/test/SMT.GetPackagesTest.php", strBaseAddress);
        }
        else{
            strUri = string.Format("{0}/smt/device/SMT.GetPackages.php", strBaseAddress);
        }


        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        // The mb_os field tells the server which platform the list is for; the same field is sent
        // by the base, buy, launcher and install-item requests.
        formData.Add(new MultipartFormDataSection("mb_os",LauncherMainScript.strOS));
        
        using(UnityWebRequest uwr = UnityWebRequest.Post(strUri,formData))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("get load error");
                string conTent = GetLocalWindowsList();
                
                jObjectGameName = JObject.Parse(conTent);
                
                uwr.Dispose();
               
                yield break;
            }

            try {
                JObject json = JObject.Parse(uwr.downloadHandler.text);
                // If the response has no "appName" object, the cast yields null and ToString
                // throws NullReferenceException. The catch then loads the local copy instead of
                // keeping a null map.
                jObjectGameName = json["appName"] as JObject;
                SaveLocalWindowsList(jObjectGameName.ToString());
            } 
            catch{
                Debug.Log("catch");
                string conTent = GetLocalWindowsList();
                
                jObjectGameName = JObject.Parse(conTent);
            }
            uwr.Dispose();
        }    
    }

    /// <summary>
    /// Writes the name map to the encrypted cache file through LibAES256. GetLocalWindowsList reads
    /// this file first.
    /// </summary>
    private void SaveLocalWindowsList(string v)
    {
        string filePath = MHFileManager.PathForDocumentsFile("Output/nameList.bin");
        
        Singleton<LibAES256>.Instance.Write(filePath,v);
    }

    /// <summary>
    /// Returns the cached name map when the file exists. Otherwise it decrypts the bundled
    /// Config/nameList resource and writes it to the cache, so later calls read the file.
    /// </summary>
    private string GetLocalWindowsList()
    {
        string filePath = MHFileManager.PathForDocumentsFile("Output/nameList.bin");
        
        if(File.Exists(filePath))
        {
           return Singleton<LibAES256>.Instance.Read(filePath);
        }
        
        TextAsset list = Resources.Load<TextAsset>("Config/nameList");
        
        string lists = Singleton<LibAES256>.Instance.ReadText(list.bytes);
        
        SaveLocalWindowsList(lists);
        return lists;
    }
    #region Display List info


    /// <summary>
    /// Sorts the UI list and then restarts the thumbnail watcher. It always sorts by name first,
    /// with null names first. Mode 1 then puts bookmarked games first and mode 0 puts new games
    /// first; any other value keeps the name order. The yields spread the three steps across
    /// frames. sortIndex keeps the mode so that later refreshes reuse it.
    /// </summary>
    public IEnumerator SortPackageList(int sort = 2)
    {
        yield return null;
        
        sortIndex = sort;
        
        // List.Sort is not stable, so each secondary sort below compares names itself as a
        // tie-breaker instead of relying on this first pass.
        listPackageInformation.Sort((x,y)=>{
            if(x.name == null && y.name == null){
                return 0;
            }
            else if(x.name == null){
                return -1;
            }
            else if(y.name == null){
                return 1;
            }
            return x.name.CompareTo(y.name);
        });
        
        yield return null;

        if(sort == 1)//서재순
        {
            listPackageInformation.Sort((x,y)=>{
                // y.book.CompareTo(x.book) puts true before false. Example: A has book false and B
                // has book true, so true.CompareTo(false) returns 1, A sorts after B, and B comes
                // first. Equal flags fall back to an ordinal name compare.
                return y.book != x.book ? y.book.CompareTo(x.book) : string.Compare(x.name, y.name);
            });
        }
        else if(sort == 0)//최신순
        {
            listPackageInformation.Sort((x,y)=>{
                return y.newGame != x.newGame ? y.newGame.CompareTo(x.newGame) : string.Compare(x.name, y.name);
            });  
        }

        yield return null;

        if(CoCheckTexture != null)
        {
            StopCoroutine(CoCheckTexture);
        }
        CoCheckTexture = null;
         CoCheckTexture = StartCoroutine(CheckTexture());
    }

    /// <summary>
    /// Waits frame by frame until every package has a texture and a sprite, then waits the same way
    /// for all four images of every network package. Only after both does it push the filtered list
    /// to the command-post UI. Unity's == null is also true for destroyed objects, so a thumbnail
    /// destroyed by SetPackageStruct counts as missing until its reload assigns a new one.
    /// </summary>
    private IEnumerator CheckTexture()
    {
        textureCheck = true;

        while(textureCheck)
        {
            yield return null;
            bool match = true;
            
            for(int i = 0; i< listPackageInformation.Count; i++)
            {
                if(listPackageInformation[i].texture == null || listPackageInformation[i].sprite == null)
                {
                    match = false;
                    break;
                }
            }
            if(match)
            {
                textureCheck = false;
                break;
            }
        }


        // The flag is reused for the second wait, so it has to be set true again after the first
        // loop cleared it.
        textureCheck = true;

        while(textureCheck)
        {
            yield return null;
            bool match = true;
            
            for(int i = 0; i< listNetPackageInformation.Count; i++)
            {
                if(listNetPackageInformation[i].titletexture == null 
                    || listNetPackageInformation[i].titlesprite == null
                    || listNetPackageInformation[i].mastertexture == null
                    || listNetPackageInformation[i].mastersprite == null)
                {
                    match = false;
                    break;
                }
            }
            if(match)
            {
                textureCheck = false;
                break;
            }

            
        }

        // Started as a separate coroutine, so the UI update runs after this method has finished
        // its waits.
        StartCoroutine(CommandPostPackageCheck());
    }

    /// <summary>
    /// Copy handed to the UI. It is rebuilt on every check so that hiding SLAVE entries never
    /// changes listPackageInformation itself.
    /// </summary>
    private List<PackageInformation> checkPackages;

    /// <summary>
    /// Hides a SLAVE entry when its MASTER twin is installed, and leaves the full list untouched.
    /// Example: "TRAINING II(MASTER)" gives base "TRAINING II", which matches "TRAINING II(SLAVE)",
    /// so the SLAVE entry is dropped. A SLAVE entry without a MASTER entry stays visible.
    /// </summary>
    private IEnumerator CommandPostPackageCheck()
    {
        if(checkPackages != null)
        {
            checkPackages.Clear();
        }

        checkPackages = listPackageInformation.ToList<PackageInformation>();
        
        List<string> removeGames = new List<string>();

        //마스터와 슬레이브가 모두 있으면 마스터만 노출
        for(int i = 0; i < checkPackages.Count; i++)
        {
            if(checkPackages[i].name.Contains("(MASTER)"))
            {
                string n = checkPackages[i].name.Replace("(MASTER)","");
                removeGames.Add(n);
            }
        }

        // The loop runs backwards so that RemoveAt does not shift entries that are still to be
        // checked.
        for(int i = checkPackages.Count - 1; i >= 0; i--)
        {
            if(checkPackages[i].name.Contains("(SLAVE)"))
            {
                bool remove = false;
                string n = checkPackages[i].name.Replace("(SLAVE)","");
                
                for(int j = removeGames.Count - 1; j >= 0; j--){

                    if(removeGames[j].CompareTo(n) == 0)
                    {
                        remove = true;
                        break;
                    }

                }
                
                if(remove)
                {
                    checkPackages.RemoveAt(i);
                }

            }
        }

        removeGames.Clear();

        Singleton<LauncherUICommandPost>.Instance.ChangePackage(checkPackages);
        yield return null;
    }

    #endregion 

    /// <summary>
    /// Destroys a package's sprite and texture and clears both references, so that CheckTexture
    /// treats the entry as waiting for a new thumbnail.
    /// </summary>
    private void PackageItemDestroy(PackageInformation obj)
    {
        if(obj.sprite != null)
        {
            UnityEngine.Object.Destroy(obj.sprite);
        }
        obj.sprite = null;
        if(obj.texture != null)
        {
            UnityEngine.Object.Destroy(obj.texture);
        }
        obj.texture = null;
    }

    /// <summary>
    /// Loads the saved package list into jObjectPackageInformation and jArrayList. If decryption or
    /// parsing fails, it deletes the platform's package.bin and starts empty. It makes sure the key
    /// array exists and clears every "new" flag on entries loaded from disk, which also saves. It
    /// then runs BootCheckPackage at boot and a plain disk rescan otherwise. A rescan marks only
    /// newly found folders as new.
    /// </summary>
    private void LoadThisPackageList(bool isBoot = false)
    {
        if(File.Exists(jPath))
        {
            try{
                string conTent = Singleton<LibAES256>.Instance.Read(jPath);
                jObjectPackageInformation = JObject.Parse(conTent);
            }
            catch(Exception)
            {
                //file delete
                string path;

                if(Application.platform == RuntimePlatform.Android){

                    path = "/storage/emulated/0/Android/data/com.fentador.smt/Output/package.bin";
                    
                }
                else
                {
                    path = MHFileManager.PathForDocumentsFile("Output/package.bin");
                }
                
                try{
                    File.Delete(path);
                    Debug.LogError("Output/package.bin Remove Ok");
                }
                catch(Exception err){
                    Debug.LogError(err);
                }
                Debug.LogError("jsonfile formet error");
                jObjectPackageInformation = new JObject();
            }

            // A file without the key gets a fresh empty array attached under the key, so later
            // code can always index jArrayList.
            if(jObjectPackageInformation.ContainsKey(key))
            {
                jArrayList = jObjectPackageInformation[key] as JArray;
                Debug.Log("load jarrayList");
            }
            else
            {
                jArrayList = new JArray();
                jObjectPackageInformation[key] = jArrayList;
                Debug.Log("new jarrayList");
            }



            if(jArrayList.Count > 0)
            {
                AllUndisableNew();
            }
        }
        else
        {
            // A missing file gives an empty structure in memory only. Nothing is written until
            // SaveJsonData runs later in the chain.
            jObjectPackageInformation = new JObject();
            jArrayList = new JArray();
            jObjectPackageInformation.Add(key, jArrayList);
        }
        if(isBoot)
        {
            StartCoroutine(BootCheckPackage());
        }
        else{
            CheckPackage();
        }
    }


    /// <summary>
    /// Makes listPackageInformation match jArrayList by name. Entries no longer in the JSON are
    /// dropped after their images are destroyed, and new JSON entries are added. Every remaining
    /// thumbnail is then destroyed and reloaded, and the network-game list is rebuilt. The running
    /// CheckTexture is stopped first so it cannot publish the list while its images are being
    /// replaced; SortPackageList starts a new one.
    /// </summary>
    private void SetPackageStruct()
    {
        if(CoCheckTexture != null)
        {
            StopCoroutine(CoCheckTexture);
        }
        CoCheckTexture = null;

        // 추가가 되어있는데 없는 목록을 검사.
        // => 있다면 지워야함.
        List<string> removeGames = new List<string>();
        for(int i = 0; i< listPackageInformation.Count;i++)
        {
            string game = listPackageInformation[i].name;
            bool remove = true;
            for(int j = 0; j<jArrayList.Count;j++)
            {
                if(((string)jArrayList[j]["name"]).Equals(game))
                {
                    remove = false;
                    break;
                }
            }
            if(remove)
            {
                removeGames.Add(game);
            }
        }
        //
        for(int i = removeGames.Count-1; i>=0;i--)
        {
            for(int j = listPackageInformation.Count-1;j>=0;j--)
            {
                if(listPackageInformation[j].name.Equals(removeGames[i]))
                {
                    if(listPackageInformation[j].texture != null)
                    {
                        UnityEngine.Object.Destroy(listPackageInformation[j].texture);
                    }
                    if(listPackageInformation[j].sprite != null)
                    {
                        UnityEngine.Object.Destroy(listPackageInformation[j].sprite);
                    }
                    listPackageInformation.RemoveAt(j);
                    break;
                }
            }
        }
        
        //
        for(int i = 0; i < jArrayList.Count; i++)
        {
            string game = ((string)jArrayList[i]["name"]);
            bool listAdd = true;
            for(int j = 0; j< listPackageInformation.Count;j++)
            {
                if(game.Equals(listPackageInformation[j].name))
                {
                    listAdd = false;
                    break;
                }
            }
            if(listAdd){
                // The (bool) casts on "book" and "new" throw if either key is missing. Entries
                // written by GetGames and GetInstallPackageInformation always carry both.
                PackageInformation item = new PackageInformation
                {
                    name = (string)jArrayList[i]["name"],
                    package = (string)jArrayList[i]["package"],
                    ver = (string)jArrayList[i]["ver"],
                    book = (bool)jArrayList[i]["book"],
                    newGame = (bool)jArrayList[i]["new"]
                };

                listPackageInformation.Add(item);
            }
        }
        
        // Destroyed images are not set to null here. GetGameThumbnail replaces them, either at
        // once from a cached file or later when its download finishes.
        for(int i = 0; i<listPackageInformation.Count;i++)
        {
            // 초기화
            if(listPackageInformation[i].texture != null)
            {
                UnityEngine.Object.Destroy(listPackageInformation[i].texture);
            }
            if(listPackageInformation[i].sprite != null)
            {
                UnityEngine.Object.Destroy(listPackageInformation[i].sprite);
            }
            
            
            GetGameThumbnail(listPackageInformation[i].name);
        }
        

        if(CoCheckNetworkGames != null)
        {
            StopCoroutine(CoCheckNetworkGames);
        }
        CoCheckNetworkGames = null;
        // The previous network rebuild is stopped first, so it cannot keep adding entries to a
        // list that SetNetworkPackages is about to reset.
        CoCheckNetworkGames = StartCoroutine(CheckNetworkGames());
    }

    private IEnumerator CheckNetworkGames()
    {
        // Waits for SetNetworkPackages so that CoCheckNetworkGames covers the whole rebuild.
        yield return StartCoroutine(SetNetworkPackages(listPackageInformation));
    }

    /// <summary>
    /// Rescans the disk. GetGames itself saves the list, rebuilds the UI list and sorts it again.
    /// </summary>
    private void CheckPackage(){
        StartCoroutine(GetGames());
    }
    /// <summary>
    /// Boot sequence, with the warning page's package-check state shown until the end. Android
    /// merges the helper's installed-app list, and other platforms scan the games folder. Games
    /// missing from the config's checkpackage list are then removed. After that the list is saved,
    /// the UI list is rebuilt, and it is sorted newest first. On Windows, GetGames has already
    /// saved and sorted once, so these steps run a second time after removal.
    /// </summary>
    private IEnumerator BootCheckPackage()
    {
        Singleton<LauncherUIWarningPage>.Instance.PackageCheck(true);
        
        if(Application.platform == RuntimePlatform.Android)
        {
            GetInstallPackageIndex();
            GetInstallPackageInformation();
        }
        else{
            yield return StartCoroutine(GetGames());
        }

        
        yield return StartCoroutine(CheckUserPackages());
                         
        SaveJsonData();
        SetPackageStruct();
        StartCoroutine(SortPackageList(0));
        
        Singleton<LauncherUIWarningPage>.Instance.PackageCheck(false);
        
    }
    /// <summary>
    /// Shortens the executable's FileVersion to one character after its last dot. Example: "1.0.12"
    /// has its last dot at index 3, so Substring(0, 5) gives "1.0.1". A file without version info
    /// has a null FileVersion and this throws, which GetGames catches for that one folder.
    /// </summary>
    private string GetFileVersion(string path)
    {
        string ver = FileVersionInfo.GetVersionInfo(path).FileVersion;
        ver = ver.Substring(0,ver.LastIndexOf('.')+2);
        return ver;
    }
    /// <summary>
    /// Waits for the name map, then scans each game folder. The fifth backslash-separated segment
    /// is the folder name, because the root has four segments (drive, two folders and Games). Only
    /// folders listed in the name map count. For folder X the executable is X\X\X.exe inside the
    /// games root. A game already in the list only has its "ver" updated; a new one is added with
    /// book false and new true. Then the list is saved, rebuilt and sorted again with the current
    /// sort mode.
    /// </summary>
    private IEnumerator GetGames()
    {
        yield return StartCoroutine(GetGameNames());
        
        string targetDir = @"C:\FentaDor\FentaDor\Games";

        if(Directory.Exists(targetDir))
        {
            List<string> list = Directory.GetDirectories(targetDir).ToList<string>();
            for(int i = 0; i < list.Count; i++)
            {
                try{
                    string[] gameFloder = list[i].Split('\\');

                    if(jObjectGameName.ContainsKey(gameFloder[4]))
                    {
                        // The stored "name" is the display name from the map, not the folder name.
                        // Later matches against the server fall back to the executable's file name
                        // when the display names differ.
                        string game = jObjectGameName[gameFloder[4]].ToString();
                        string package = Path.Combine(list[i], string.Format("{0}\\{0}.exe",gameFloder[4]));
                        string ver = "";

                        if(Application.platform == RuntimePlatform.Android)
                        {
                            // The "R" suffix marks an Android-style version. The server
                            // reconciliation strips it before comparing, and it chooses which
                            // queue rules apply.
                            ver = "1.0.0.R";
                        }
                        else{
                            ver = GetFileVersion(package);
                        }
              
                        if(jArrayList != null)
                        {
                            bool listAdd = true;
                            for(int j = 0; j < jArrayList.Count; j++)
                            {
                                JObject j_existing_package = jArrayList[j] as JObject;

                                if(j_existing_package.ContainsKey("name"))
                                {
                                    if(((string)j_existing_package["name"]).Equals(game))
                                    {
                                        listAdd = false;
                                        // The version is refreshed on every scan, so after an
                                        // unzip the next rescan records the new version without
                                        // adding a duplicate.
                                        jArrayList[j]["ver"] = ver;
                                        break;   
                                    }
                                }
                                
                            }
                            if(listAdd)
                            {
                                JObject items = new JObject() 
                                {
                                    { "package",  package },
                                    { "ver",ver},
                                    { "name",game},
                                    { "book",false},
                                    { "new",true }
                                };
                                
                                jArrayList.Add(items);
                            }
                        }  
                    }
                }
                catch(Exception){
                    
                    // The try wraps each folder separately, so an unreadable version or a missing
                    // executable skips only that folder.
                    Debug.Log("Package ERROR");
                }
            }
            
        
        }
    
        SaveJsonData();
        SetPackageStruct();    
        StartCoroutine(SortPackageList(sortIndex));
    }

    /// <summary>
    /// Entry point. It must run before anything that uses listPackageInformation or
    /// listPackageInstallInformation, because both lists are created here. On Android it also binds
    /// the helper class and the current activity and initializes the helper.
    /// </summary>
    public void StartA()
    {
        strTempProcess = "";
        if(Application.platform == RuntimePlatform.Android)
        {
            nu = new AndroidJavaClass("com.fentador.nativeuart.packageList.PackageList");
            unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            DoInit();
        }
        else
        {
            packageZip = new PackageZip();    
        }

        listPackageInformation = new List<PackageInformation>();
        listPackageInstallInformation = new List<PackageInstallInformation>();
        LoadThisPackageList(true);
    }

    

    /// <summary>
    /// Sets the registration flags used by GetLauncherVer. An empty serial sets the unique-number
    /// error and skips the request. Otherwise a non-empty server reply means registered. On a
    /// network error the coroutine ends at once: is_Product_Registration keeps its previous value
    /// and the product page is not opened.
    /// </summary>
    private IEnumerator ProductRegistraionCheck()
    {
        string strPcbSerial = "";
        strPcbSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");
        
        if(strPcbSerial == "")                              //-Case 1. checkPcbSerial 값이 없을 경우
        {
            is_Unique_Number_Error = true;                  //- 고유번호 문제 있다.
        }
        else{
            is_Unique_Number_Error = false;                 //- 고유번호 문제 없다.
            string contents = "";

            string strURL = "";

            strURL = "https://fentador.example/smt/device/ProductRegistration_Check.php";

            List<IMultipartFormSection> formData = new List<IMultipartFormSection>();          //서버 폼.
            formData.Add(new MultipartFormDataSection("senddata",strPcbSerial));

            using(UnityWebRequest uwr = UnityWebRequest.Post(strURL,formData))
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                   yield break;
                }
                contents = uwr.downloadHandler.text;


            }

            if(contents == "")
            {
                is_Product_Registration = false;            //- 사용자 제품 등록 안 되어있다.
            }
            else
            {
                is_Product_Registration = true;             //- 사용자 제품 등록 완료.
            }            
        }
        // When the device is not registered, it opens the product key page and waits one second
        // before GetLauncherVer continues.
        if(is_Product_Registration == false)
        {
            Singleton<LauncherUIProductPage>.Instance.OnGetKey();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Entry point for an update check; all the work happens in CheckUSB.
    /// </summary>
    internal void UpdateCheck(bool popup = true,bool boot = false)
    {
        StartCoroutine(CheckUSB(popup,boot));
    }

    /// <summary>
    /// Runs after the user accepts the update notice. A pending launcher download always goes
    /// first, and GetLauncherPath then goes on to the package queue. Without registration the
    /// package queue is dropped, so unregistered devices get no package downloads from here.
    /// </summary>
    internal void UpdateStart()
    {
        // 외부접속성공 및 런처 최신버젼
        if(!launcherDownloadVer.Equals("") && !launcherDownloadUri.Equals(""))
        {
            Singleton<LauncherUIUpdatePage>.Instance.StartShow();
            StartCoroutine(GetLauncherPath(launcherDownloadVer,launcherDownloadUri));   
        }
        else
        {
            if(!is_Product_Registration){                                                           
                apkList = null;
            }


            // 지정된 게임 있을 경우
            if(apkList != null && apkList.Count > 0)
            {
                Singleton<LauncherUIUpdatePage>.Instance.StartShow();
                
                // Only the first package starts here; CoInstallSuccess starts each next one after
                // an install finishes.
                StartCoroutine(GetApkRequest(apkList.Dequeue()));
            }
        }
    }

    /// <summary>
    /// Calls the helper's initialize method once at startup. The returned bool is ignored.
    /// </summary>
    private void DoInit()
    {
      // USB Uart 통신 초기화
      if (nu != null)
      {
          nu.CallStatic<bool>("initialize");
      }
    }
    // 안드로이드 인스톨 관련.
    // 패키지 인덱스
    private void GetInstallPackageIndex()
    {
        // Asks the helper for the index numbers of installed games. Without the helper class,
        // _listPackageIndex keeps its previous value, which is null before the first call.
        Debug.Log("GetInstallPackageIndex Loop");
        if (nu != null)
        {
            _listPackageIndex = nu.CallStatic<int[]>("GetList", "fentador.game");              // _listPackageIndex 안드로이드 인덱스 번호를 가져옴.
        }
        
    }
    /// <summary>
    /// Merges each helper-reported app into jArrayList by "name": a match only has its "ver"
    /// refreshed, and a new app is added with book false and new true. It needs
    /// GetInstallPackageIndex to have run first, and it does nothing when jArrayList is null.
    /// </summary>
    private void GetInstallPackageInformation()
    {
        Debug.Log("GetInstallPackageInformation Loop");
        if (nu != null)
        {
            for (int i = 0; i < _listPackageIndex.Length; i++)
            {
                JObject package_Information = JObject.Parse(nu.CallStatic<string>("GetAPPInfo", _listPackageIndex[i]));
                bool listAdd = true;
                if(jArrayList != null)
                {
                    for(int j = 0; j< jArrayList.Count; j++)
                    {
                        JObject temp = jArrayList[j] as JObject;

                        if(temp.ContainsKey("name")){
                            if(((string)temp["name"]).Equals(((string)package_Information["name"])))
                            {
                                listAdd = false;
                                jArrayList[j]["ver"] = ((string)package_Information["ver"]);
                                break;   
                            }
                        }
                        
                    }
                    if(listAdd)
                    {
                        package_Information.Add("book",false);
                        package_Information.Add("new",true);
                        jArrayList.Add(package_Information);
                    }
                }

            }
        } 
    }
    /// <summary>
    /// Clears the "new" flag on every entry that has one and saves at once. A game stays marked as
    /// new only until the next load.
    /// </summary>
    public void AllUndisableNew()
    {
        if(jArrayList != null)
        {
            for(int i = 0; i < jArrayList.Count; i++)
            {
                JObject gameInfo = jArrayList[i] as JObject;
                if(gameInfo.ContainsKey("new"))
                {
                    jArrayList[i]["new"] = false;
                }
            }
            SaveJsonData();   
        }
    }
    /// <summary>
    /// Puts the array back under the key before writing. Without this step, an array that the
    /// server-driven load created without attaching to the object would never reach disk.
    /// </summary>
    private void SaveJsonData()
    {
        jObjectPackageInformation[key] = jArrayList;
        MHFileManager.Write(jPath,jObjectPackageInformation.ToString());
    }
    /// <summary>
    /// First stage of the server package check. When copyCheck is set, the serial comes from the
    /// key typed on the product page; otherwise it comes from the config. Each fullname in the
    /// response is added to the config's basepackage list if it is not there yet. A failed request
    /// reloads the local list and shows the network error. With checkPass or registration the buy
    /// check follows; otherwise the response goes straight to reconciliation.
    /// </summary>
    public IEnumerator GetBasePackageRequest()
    {
        Debug.LogError("content list base check");
        string strUri;
        
        string pcbSerial;
        
        if(SingletonA<ATSConfig>.Instance.GetValueBool("copyCheck"))
        {                                   
            pcbSerial = Singleton<LauncherUIProductPage>.Instance.strKey;
            strUri = string.Format("{0}/smt/device/SMT.BaseCheck.php",strBaseAddress);  
            if(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll")
            && File.Exists("C:/FentaDor/Fentador/Launcher/Output/warning_32A"))
            {
                strUri = string.Format("{0}/smt/device/test/SMT.BaseCheckTest.php",strBaseAddress);
            }
            else
            {
                strUri = string.Format("{0}/smt/device/SMT.BaseCheck.php",strBaseAddress); // 베이스체크
            }                                 
        }
        else
        {
            pcbSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");            //pcbserial값을 넣어줌.
            strUri = string.Format("{0}/smt/device/SMT.BaseCheck.php",strBaseAddress);  
            if(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll")
            && File.Exists("C:/FentaDor/Fentador/Launcher/Output/warning_32A"))
            {
                strUri = string.Format("{0}/smt/device/test/SMT.BaseCheckTest.php",strBaseAddress);
            }
            else
            {
                strUri = string.Format("{0}/smt/device/SMT.BaseCheck.php",strBaseAddress); // 베이스체크
            }
        }

        
        
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();               // 포맷설정.
        formData.Add(new MultipartFormDataSection("mb_pcbserial",pcbSerial));                   
        formData.Add(new MultipartFormDataSection("mb_os",LauncherMainScript.strOS));

        using(UnityWebRequest uwr = UnityWebRequest.Post(strUri,formData))
        {
            // The request is started without yielding on it and isDone is polled each frame, which
            // waits for the same completion.
            uwr.SendWebRequest();

            while(!uwr.isDone){
                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)                                  //Case 1. 네트워크 연결 에러가 있을 경우
            {
                Debug.Log("NetworkError");
                LoadThisPackageList();                       //패키지 불러오기(에러 처리)
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                uwr.Dispose();
                yield break;
                
            }
            
            try {
                JObject json = JObject.Parse(uwr.downloadHandler.text);                      
                GetUserPackageData = json;
                
            } 
            catch{
                GetUserPackageData = null;
                
            }
            uwr.Dispose();
        }
        Debug.LogError("content list base checked");    
        if(GetUserPackageData != null)
        {
            Debug.LogError("free list base check");

            JArray getPackage = GetUserPackageData["package"] as JArray;
            
            // The config is copied by serializing and parsing it again. The edits below change
            // only this copy until Replace and Save put it back.
            JObject jobjectConfig = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
            
            JArray basePackage = jobjectConfig["basepackage"] as JArray;
            for(int i = 0; i< getPackage.Count; i++)
            {
                string s = (string)getPackage[i]["fullname"];                                       //.fullname => 서버에서 왔다.
                bool checktrue = false;
                
                for(int j = 0; j < basePackage.Count; j++)
                {
                    string s2 = (string)basePackage[j]["name"];
                    if(s.Equals(s2))
                    {
                        checktrue = true;
                        break;
                    }
                }
                // Only the name is recorded. Duplicates are skipped, so repeated checks never grow
                // the list for the same package.
                if(!checktrue)
                {
                    JObject games = new JObject() 
                    {
                        { "name",  s }
                    };
                    basePackage.Add(games);
                }

            }
            
            
            jobjectConfig["basepackage"] = basePackage;
            SingletonA<ATSConfig>.Instance.Replace(jobjectConfig.ToString());
            
            SingletonA<ATSConfig>.Instance.Save();

            Debug.LogError("free list base checked");
            


        }
        
        
        // checkPass or registration decides whether purchased packages are merged in before
        // reconciliation.
        if(SingletonA<ATSConfig>.Instance.GetValueBool("checkPass") || is_Product_Registration)
        {
            StartCoroutine(GetBuyPackageRequest());                     // 유료 패키지 
        }
        else
        {
            StartCoroutine(LoadThisPackageList(GetUserPackageData));
        }
    }
    // 구매한 컨텐츠를 추가해준다.
    public IEnumerator GetBuyPackageRequest()
    {
        Debug.LogError("content list buy check");
        string strUri;

        string pcbSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_pcbserial",pcbSerial));
        formData.Add(new MultipartFormDataSection("mb_os",LauncherMainScript.strOS));
        
        strUri = string.Format("{0}/smt/device/SMT.BuyCheck.php",strBaseAddress);
        if(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll")
        && File.Exists("C:/FentaDor/Fentador/Launcher/Output/warning_32A"))
        {
            strUri = string.Format("{0}/smt/device/test/SMT.BuyCheckTest.php",strBaseAddress);
        }
        else{
            strUri = string.Format("{0}/smt/device/SMT.BuyCheck.php",strBaseAddress);
        }
        using(UnityWebRequest uwr = UnityWebRequest.Post(strUri,formData))
        {
            uwr.SendWebRequest();

            while(!uwr.isDone){
                yield return null;
            }
            
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("NetworkError");
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                uwr.Dispose();
               
                yield break;
            }
               
            try {
                JObject json = JObject.Parse(uwr.downloadHandler.text);
                JArray getPackage = json["package"] as JArray;
                if(GetUserPackageData != null)
                {
                    JArray basePackage = GetUserPackageData["package"] as JArray;
                    for(int i = 0; i < getPackage.Count; i++)
                    {
                        JObject package = getPackage[i] as JObject;
                        string name = (string)package["name"];
                        
                        int strver;
                        // A version is compared as an integer with the dots and any "R" removed.
                        // Example: "1.2.3.R" gives 123 and "1.2.4" gives 124, so the second counts
                        // as newer.
                        if(((string)package["ver"]).Contains("R"))
                        {
                            strver = int.Parse(((string)package["ver"]).Replace(".","").Replace("R",""));
                        }
                        else{
                            strver = int.Parse(((string)package["ver"]).Replace(".",""));
                        }


                        bool checktrue = false;
                        
                        for(int j = basePackage.Count - 1 ; j >= 0; j--)
                        {
                            JObject basepackage = basePackage[j] as JObject;
                            string basename = (string)basepackage["name"];
                            int basever;
                            if(((string)basepackage["ver"]).Contains("R"))
                            {
                                basever = int.Parse(((string)basepackage["ver"]).Replace(".","").Replace("R",""));
                            }
                            else{
                                basever = int.Parse(((string)basepackage["ver"]).Replace(".",""));
                            }
                            
                            
                            if(basename.Equals(name))
                            {
                                checktrue = true;
                                // An equal or lower purchased version keeps the base entry. A
                                // higher one replaces it, and the replacement is appended at the
                                // end, so the entry's position in the array changes.
                                if(strver <= basever)
                                {
                                    break;
                                }
                                else
                                {
                                    basePackage.RemoveAt(j);
                                    basePackage.Add(package);
                                    break;
                                }
                            }
                        }
                        if(!checktrue)
                        {
                            basePackage.Add(package);
                        }
                    }

                    GetUserPackageData["package"] = basePackage;
                }
                else{
                    GetUserPackageData = json;
                }
            } 
            catch{
                
            }
            
            
            uwr.Dispose();
        }
        Debug.LogError("content list check");     
        StartCoroutine(LoadThisPackageList(GetUserPackageData));
        
    }
    
    
    
    /// <summary>
    /// Removes every jArrayList entry that the given server array does not mark as installed. An
    /// entry matches by display name or by executable file name. The list is saved and refreshed
    /// without a rescan before the folders are deleted 2 seconds apart.
    /// </summary>
    private IEnumerator OnPackageRemoved(JArray jarray)
    {
        if(removeApks != null){
            removeApks.Clear();
        }
        else{
            removeApks = new Queue<RemoveItem>();
        }

        for(int i = 0; i < jArrayList.Count; i++)
        {
            string name = ((string)jArrayList[i]["name"]);
            string package = ((string)jArrayList[i]["package"]);
            // Executable file name without ".exe". Example: a path ending in X\X.exe gives "X",
            // which matches server names that use the folder name instead of the display name.
            string hide_game = package.Substring(package.LastIndexOf('\\')+1);
            hide_game = hide_game.Replace(".exe","");
            bool remove = true;

            for(int j = 0; j < jarray.Count; j++)
            {
                string packageList = ((string)jarray[j]["name"]);

                if(name.Equals(packageList) || hide_game.Equals(packageList))
                {
                    if((bool)jarray[j]["install"])
                    {
                        remove = false;
                        break;
                    }
                }
            }
            if(remove)
            {
                RemoveIcon(name);
                RemoveItem items = new RemoveItem{
                    name = name,
                    package = package
                };
                removeApks.Enqueue(items);
                

            }
        }

        // ElementAt reads the queue without dequeuing. For each queued package path, the first
        // jArrayList entry with the same path is removed.
        for(int i = removeApks.Count-1; i >= 0; i--)
        {
            for(int j = jArrayList.Count - 1; j >= 0; j--)
            {
                if(((string)jArrayList[j]["package"]).Equals(removeApks.ElementAt(i).package))
                {
                    jArrayList.RemoveAt(j);
                    break;
                }
            }
        }

        SaveJsonData();
        coListRefresh = StartCoroutine(ListRefresh(0f,false));

        while(removeApks.Count > 0)
        {
            RemoveItem item = removeApks.Dequeue();
            RemovePackage(item);
            Debug.LogError(string.Format("Remove start {0}",item.name));
            yield return new WaitForSeconds(2f);
        }
    }
    /// <summary>
    /// Main reconciliation against the server's "package" array, whose entries carry name,
    /// fullname, ver, uri and install. It reloads the local list and starts a disk rescan that runs
    /// alongside it. Locally listed games that the server does not mark as installed are removed.
    /// Games to install or update are queued in apkList, with one line each in the notice text.
    /// Finally it shows the update notice, the "no updates" notice, or just ends the package check,
    /// depending on bIsBoot and bIsPopup.
    /// </summary>
    private IEnumerator LoadThisPackageList(JObject js)
    {   
        JArray jarray = js["package"] as JArray;                    // js 는 서버에서 받은 데이터

        // SMT 실행에 필요 한 폴더 임시로 생성
        MHFileManager.CreateDirectory("temp");

        if(File.Exists(jPath))
        {
            try{
                string conTent = Singleton<LibAES256>.Instance.Read(jPath);
                jObjectPackageInformation = JObject.Parse(conTent);  
            }
            catch(Exception)
            {
                //file delete
                
                try{
                    File.Delete(jPath);
                }
                catch(Exception)
                {}
                
                Debug.LogError("object formet error");
                jObjectPackageInformation = new JObject();
            }

            if(jObjectPackageInformation.ContainsKey(key))
            {
                jArrayList = jObjectPackageInformation[key] as JArray;
                Debug.Log("load object");
                
            }
            else
            {
                // This array is not attached to jObjectPackageInformation; SaveJsonData attaches
                // it when it next runs.
                jArrayList = new JArray();
                Debug.Log("new object");
            }
        }
        else
        {
            jObjectPackageInformation = new JObject();
            jArrayList = new JArray();
            jObjectPackageInformation.Add(key, jArrayList);
        }
        // The rescan is started and not awaited. GetGames first waits for its own name request,
        // then scans and writes jArrayList again while this coroutine goes on.
        CheckPackage();
        
        
        // With an empty local list, the branch below queues every server package marked for
        // install without comparing versions.
        if(jArrayList.Count > 0)
        {   
            AllUndisableNew();
            
            #region Install uninstall
            //제거 체크
            
            // 패키지
            Debug.Log("package remove check");    
            if(removeApks != null){
                removeApks.Clear();
            }
            else{
                removeApks = new Queue<RemoveItem>();
            }
            

            for(int i = 0; i < jArrayList.Count; i++)
            {
                string name = ((string)jArrayList[i]["name"]);
                string package = ((string)jArrayList[i]["package"]);
                string hide_game = package.Substring(package.LastIndexOf('\\')+1);
                hide_game = hide_game.Replace(".exe","");
                bool remove = true;

                for(int j = 0; j < jarray.Count; j++)
                {
                    string packageList = ((string)jarray[j]["name"]);

                    if(name.Equals(packageList) || hide_game.Equals(packageList))
                    {
                        if((bool)jarray[j]["install"])
                        {
                            remove = false;
                            break;
                        }
                    }
                }
                if(remove)
                {              
                    // MASTER/SLAVE icons are cached under the name plus " NET", the same form
                    // GetGameThumbnail uses, so the right icon file is deleted.
                    if(name.Contains("(MASTER)") || name.Contains("(SLAVE)"))
                    {
                        name = string.Format("{0} NET", name);
                    }
                    RemoveIcon(name);
                    RemoveItem removeItem = new RemoveItem{
                        name = name,
                        package = package
                    };
                    removeApks.Enqueue(removeItem);

                }
            }

            // 삭제처리
            for(int i = removeApks.Count-1; i >= 0; i--)
            {
                for(int j = jArrayList.Count - 1; j >= 0; j--)
                {
                    if(((string)jArrayList[j]["package"]).Equals(removeApks.ElementAt(i).package))
                    {
                        jArrayList.RemoveAt(j);
                        break;
                    }
                }
            }


            // Each removal deletes the folder, waits 2 seconds, and then deletes the user-data
            // item with RemoveItem(remove: true). After all removals, a refresh with a disk rescan
            // rebuilds the list.
            if(removeApks.Count > 0)
            {
                while(removeApks.Count > 0)
                {
                    RemoveItem item = removeApks.Dequeue();
                    
                    RemovePackage(item);

                    yield return new WaitForSeconds(2f);

                    RemoveItem(item.name, null, true);
                }

                coListRefresh = StartCoroutine(ListRefresh(0f));

                yield return new WaitForSeconds(0.5f);
            
            }
            else{
                // 저장
                SaveJsonData();
                coListRefresh = StartCoroutine(ListRefresh(0f,false));
                yield return new WaitForSeconds(0.5f);

            }
            Debug.Log("package install check");
            // 설치/다운로드
            if(apkList != null){
                apkList.Clear();
            }
            else{
                apkList = new Queue<string>();
            }
            if(iconList != null){
                iconList.Clear();
            }
            else{
                iconList = new Queue<string>();
            }

            // Requires jObjectUserData to be loaded by OnInstallDataCheck; it is read to let the
            // device's own install choices override the server's flag.
            JArray items = jObjectUserData["item"] as JArray;
            for(int i = 0; i<jarray.Count; i++)
            {
                // The server's install flag is only the default. A local item with the same name
                // overrides it: factoryReset true forces installation, and otherwise the local
                // install flag is used. Example: the server says install, the local item has
                // install false and factoryReset false, so the game is not downloaded.
                bool bIsCheck = (bool)jarray[i]["install"];
                string name = ((string)jarray[i]["fullname"]);
                for(int j = 0; j<items.Count; j++)
                {
                    JObject msg = items[j] as JObject;
                    string itemName = ((string)msg["name"]);
                    if(name.Equals(itemName))
                    {
                        if(msg.ContainsKey("factoryReset"))
                        {
                            if((bool)msg["factoryReset"])
                            {
                                bIsCheck = (bool)msg["factoryReset"];
                                break;    
                            }
                            bIsCheck = (bool)msg["install"];
                            break;
                        }
                        bIsCheck = (bool)msg["install"];
                        break;        
                    }
                }
                // 설치여부
                if(bIsCheck)
                {
                    // compare records whether the sensor DLL is present; together with the
                    // warning_32A marker it allows Android-versioned packages to be queued.
                    string targetDir = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll";
                    bool isAndroid = false;
                    bool compare = false;
                    if(File.Exists(targetDir))
                    {
                        compare = true;
                    }

                    // Example: "1.0.0.R" becomes "100R", which is marked as Android and gives 100.
                    // "1.0.3" gives 103.
                    string a = ((string)jarray[i]["ver"]).Replace(".","");
                    
                    // 같은 게임이 있는지 체크
                    bool listAdd = true;
                    int ver;
                    if(a.Contains("R")){
                        ver = int.Parse(a.Replace("R",""));
                        isAndroid = true;
                    }      
                    else{
                        ver = int.Parse(((string)jarray[i]["ver"]).Replace(".",""));
                    }


                    for(int j = 0; j < jArrayList.Count; j++)
                    {
                        string n = (string)jArrayList[j]["name"];
                        string pk = (string)jArrayList[j]["package"];
                        // An unparsable local version counts as 1000, so only server versions
                        // above 1000 replace it. Example: the server has 1.0.3 (103) and the local
                        // version cannot be read, so nothing is queued.
                        int pkver = 1000;
                        try{
                            pkver = int.Parse(((string)jArrayList[j]["ver"]).Replace("R","").Replace(".",""));
                        }
                        catch(Exception e)
                        {
                            Debug.Log(e);
                            pkver = 1000;
                        }
                        string hide_game = pk.Substring(pk.LastIndexOf('\\')+1);
                        hide_game = hide_game.Replace(".exe","");
                        if(n.Equals(name) || hide_game.Equals(name))
                        {
                            // A newer server version queues the game's icon for deletion and keeps
                            // listAdd true, so the game is downloaded again. An equal or older
                            // version stops the download.
                            if(ver > pkver)
                            {
                                if(n.Contains("(MASTER)") || n.Contains("(SLAVE)"))
                                {
                                    n = string.Format("{0} NET", n);
                                }
                                iconList.Enqueue(n);
                                break;
                            }
                            else{
                                listAdd = false;
                                break;
                            }
                        }                        
                    }
                    
  
                    if(listAdd)
                    {
                        // With the warning_32A marker present, only Android-versioned packages are
                        // queued, and only when the sensor DLL also exists. Without the marker,
                        // only non-Android versions are queued.
                        if(File.Exists("C:/Fentador/Fentador/Launcher/Output/warning_32A"))
                        {
                            if(compare && isAndroid)
                            {
                                if(stringBuilder.Length <= 0)
                                {
                                    stringBuilder.AppendLine(strUpdateTitle);
                                }
                                
                                string s = string.Format("{0} VER {1}", ((string)jarray[i]["fullname"]), ((string)jarray[i]["ver"]));
                                stringBuilder.AppendLine(s);
                                
                                string game = ((string)jarray[i]["uri"]);
                                // Overwritten by every queued package, so after the loop it holds
                                // the last one queued.
                                strInstallPackage = ((string)jarray[i]["name"]);
                                apkList.Enqueue(game);
                            }
                        }
                        else
                        {
                            if(!isAndroid)
                            {
                                if(stringBuilder.Length <= 0)
                                {
                                    stringBuilder.AppendLine(strUpdateTitle);
                                }
                                
                                string s = string.Format("{0} VER {1}", ((string)jarray[i]["fullname"]), ((string)jarray[i]["ver"]));
                                stringBuilder.AppendLine(s);
                                
                                string game = ((string)jarray[i]["uri"]);
                                strInstallPackage = ((string)jarray[i]["name"]);
                                apkList.Enqueue(game);
                            }
                        } 
                    }


                }
            }
            
            
            // Any queued entry makes the notice show with an update button. Accepting it leads to
            // UpdateStart, which starts the launcher download or the first package download.
            if(stringBuilder.Length > 0)
            {
                GameSettingPage.Instance.bIsUpdateCheck = false;
                Singleton<LauncherUINoticePage>.Instance.StartShow(true);

                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);                
            }
            else
            {

                // 팝업이 아닐경우에는 체크하지 않는다.
                // 결국에는 부트로 넘어가기 위해서
                // 강제로  Close 시켜준다.
                if(bIsBoot )
                {
                    Singleton<LauncherUICommandPost>.Instance.PackageCheck(false);
                }
                else if(!bIsPopup){
                    Singleton<LauncherUICommandPost>.Instance.PackageCheck(false);
                }
                else
                {
                    stringBuilder.AppendLine(strNotUpdateTitle);
                    GameSettingPage.Instance.bIsUpdateCheck = false;
                    Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                }
            }
            #endregion
        }
        else
        {
            if(apkList != null){
                apkList.Clear();
            }
            else{
                apkList = new Queue<string>();
            }
            if(iconList != null){
                iconList.Clear();
            }
            else{
                iconList = new Queue<string>();
            }
            JArray items = jObjectUserData["item"] as JArray;
            for(int i = 0; i<jarray.Count; i++)
            {
                bool bIsCheck = (bool)jarray[i]["install"];
                string name = ((string)jarray[i]["fullname"]);
                for(int j = 0; j<items.Count; j++)
                {
                    JObject msg = items[j] as JObject;
                    string itemName = ((string)msg["name"]);
                    if(name.Equals(itemName))
                    {
                        if(msg.ContainsKey("factoryReset"))
                        {
                            if((bool)msg["factoryReset"])
                            {
                                bIsCheck = (bool)msg["factoryReset"];
                                break;    
                            }
                            bIsCheck = (bool)msg["install"];
                            break;
                        }
                        bIsCheck = (bool)msg["install"];
                        break;        
                    }
                }
                

                
                if(bIsCheck)
                {
                    string targetDir = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll";
                    bool isAndroid = false;
                    bool compare = false;
                    if(File.Exists(targetDir))
                    {
                        compare = true;
                        
                    }

                    string a = ((string)jarray[i]["ver"]).Replace(".","");

                    if(a.Contains("R")){
                        // The parsed value is discarded, so this only checks the version. A
                        // malformed version throws FormatException and ends the coroutine before
                        // any notice is shown.
                        int.Parse(a.Replace("R",""));
                        isAndroid = true;
                    }      
                    else{
                        int.Parse(((string)jarray[i]["ver"]).Replace(".",""));
                    }
        
                    
                    if(File.Exists("C:/Fentador/Fentador/Launcher/Output/warning_32A"))
                    {
                        if(compare && isAndroid)
                        {
                            if(stringBuilder.Length <= 0)
                            {
                                stringBuilder.AppendLine(strUpdateTitle);
                            }
                            
                            string s = string.Format("{0} VER {1}", ((string)jarray[i]["fullname"]), ((string)jarray[i]["ver"]));
                            stringBuilder.AppendLine(s);
                            
                            string game = ((string)jarray[i]["uri"]);
                            strInstallPackage = ((string)jarray[i]["name"]);
                            apkList.Enqueue(game);
                        }
                    }
                    else
                    {
                        if(!isAndroid)
                        {
                            if(stringBuilder.Length <= 0)
                            {
                                stringBuilder.AppendLine(strUpdateTitle);
                            }
                            
                            string s = string.Format("{0} VER {1}", ((string)jarray[i]["fullname"]), ((string)jarray[i]["ver"]));
                            stringBuilder.AppendLine(s);
                            
                            string game = ((string)jarray[i]["uri"]);
                            strInstallPackage = ((string)jarray[i]["name"]);
                            apkList.Enqueue(game);
                        }
                    }
                }
            }

            
            // 팝업 띄워주는 곳
            if(stringBuilder.Length > 0)
            {
                GameSettingPage.Instance.bIsUpdateCheck = false;
                Singleton<LauncherUINoticePage>.Instance.StartShow(true);

                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
            }
            else
            {

                // 팝업이 아닐경우에는 체크하지 않는다.
                // 결국에는 부트로 넘어가기 위해서
                // 강제로  Close 시켜준다.
                if(bIsBoot )
                {
                    Singleton<LauncherUICommandPost>.Instance.PackageCheck(false);
                }
                else if(!bIsPopup){
                    Singleton<LauncherUICommandPost>.Instance.PackageCheck(false);
                }
                else
                {
                    stringBuilder.AppendLine(strNotUpdateTitle);
                    GameSettingPage.Instance.bIsUpdateCheck = false;
                    Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                }
            }

        }
       
    }

    /// <summary>
    /// Downloads a thumbnail for a game. Spaces become underscores in the URL: "TRAINING II(MASTER)
    /// NET" becomes "TRAINING_II(MASTER)_NET". commandPost chooses the full icon over the smaller
    /// thumbnail and also decides which bundled fallback folder is used. If the download fails, the
    /// bundled texture is used, or a blank 2x2 texture, so the entry always gets an image and
    /// CheckTexture can finish. A downloaded image is saved as PNG at path for the next load.
    /// </summary>
    public IEnumerator GetIconRequest(string path,string game, bool commandPost)
    {
        string gameIcon = game.Replace(' ', '_');
        string strUri;
        
        if(commandPost)
        {
            strUri = string.Format("{1}/img/apkicons/{0}.png", gameIcon,strIconBaseAddress);
        }
        else{
            strUri = string.Format("{1}/img/apkicons/thumbnail/{0}.png", gameIcon,strIconBaseAddress);
        }
        

        Texture2D tempTexture = null;

        
        using(UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(strUri))
        {
            uwr.disposeCertificateHandlerOnDispose = true;
            uwr.disposeDownloadHandlerOnDispose = true;
            uwr.disposeUploadHandlerOnDispose = true;
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError) {

                Debug.Log("Thumbnail Load error");
                Debug.Log(uwr.error);
                string resources = "";
                if(commandPost)
                {
                    resources = string.Format("Texture/Thumbnails/CP/{0}",game);
                }
                else{
                    resources = string.Format("Texture/Thumbnails/CM/{0}",game);
                }
                
                tempTexture = Resources.Load(resources) as Texture2D;
                
                if(tempTexture == null)
                {
                    tempTexture = new Texture2D(2,2);
                }
                
            }
            else {
                tempTexture = DownloadHandlerTexture.GetContent(uwr);
                byte[] bytes = tempTexture.EncodeToPNG();
                
                SaveThumbnail(path,bytes, commandPost);
            }
            uwr.Dispose();
        }

        if(tempTexture != null)
        {
            SetPackageInformation(tempTexture,game, commandPost);
        }
    }

    /// <summary>
    /// Downloads one package zip into the launcher temp folder and then installs it. The short name
    /// comes from the URL's last segment, cut at the first '.' and then at the first '_'. Example:
    /// ".../ZEROING_1.0.3.zip" becomes "ZEROING". Without fullname, the display name and version
    /// come from GetUserPackageData. With fullname (a single-item install), the rest of the queue
    /// is cleared. A failed normal download reloads the list, shows the error and clears path, so
    /// nothing is installed.
    /// </summary>
    public IEnumerator GetApkRequest(string uri,string fullname = null,bool itemCheck = false)                                          //GetApkRequest ( 여기에 파일이름을 받아서 저장 시킨다. )
    {
        string[] s = uri.Split('/');                                                                              //  url을 '/'로 나눠주는곳
        string a = s[s.Length-1].Split('.')[0];
        a= a.Split('_')[0];
        
        Singleton<LauncherUIUpdatePage>.Instance.LauncherUpdate(false);

        bIsItemCheck = itemCheck;
        
        string package;
        string ver = "";
        if(fullname == null)
        {
            package = "";
            if(GetUserPackageData != null)
            {
                JArray getPackage = GetUserPackageData["package"] as JArray;
                for(int i = 0; i < getPackage.Count; i++)
                {
                    if(((string)getPackage[i]["name"]).Equals(a))
                    {
                        // 업데이트를 할수 있음.
                        package = ((string)getPackage[i]["fullname"]);
                        ver = ((string)getPackage[i]["ver"]);
                        break;
                    }
                }
            }
        }
        else
        {
            if(apkList != null)
            {
                apkList.Clear();
            }
            package = fullname;
        }
        strInstallPackageName = package;
        strInstallVer = ver;

        Singleton<LauncherUIUpdatePage>.Instance.SetText(package,0);
        if(!Singleton<LauncherUIUpdatePage>.Instance.firstUpdateCheck)
        {
            Singleton<LauncherUIUpdatePage>.Instance.firstUpdateCheck = true;
            // The total counts the remaining queue plus the current download. It is set only on
            // the first download of a batch, and firstUpdateCheck is what marks that first
            // download.
            Singleton<LauncherUIUpdatePage>.Instance.totalDownloadCount = (apkList == null ? 0 : apkList.Count) + 1;
            Singleton<LauncherUIUpdatePage>.Instance.UpdateDonwloadCount(downloadCount);
        }
        

        string path = "";
        path = string.Format("C:\\FentaDor\\FentaDor\\Launcher\\temp\\{0}.zip",a);
        using(UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {  
            uwr.disposeCertificateHandlerOnDispose = true;
            uwr.disposeDownloadHandlerOnDispose = true;
            uwr.disposeUploadHandlerOnDispose = true;
            
            uwr.downloadHandler  = new DownloadHandlerFile(path);
            uwr.SendWebRequest();
            bool downStart = false;
            while(!uwr.isDone){
                Singleton<LauncherUIUpdatePage>.Instance.SetTextDownloadPercent(uwr.downloadProgress);
                if(!downStart)
                {
                    Singleton<LauncherUIUpdatePage>.Instance.SetDownload(uwr.downloadProgress);
                    downStart = true;
                }
                yield return null;
            }
            if (uwr.isNetworkError || uwr.isHttpError) {
                if(!bIsItemCheck)
                {
                    LoadThisPackageList();
                    Singleton<LauncherUIUpdatePage>.Instance.Close();
                    Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                    Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                    path = "";
                }
                
                uwr.Dispose();

            }
            else {

                Singleton<LauncherUIUpdatePage>.Instance.SetTextDownloadPercent(1f);
                Singleton<LauncherUIUpdatePage>.Instance.SetText(null,3);
                uwr.downloadHandler.Dispose();
                uwr.Dispose();

                yield return null;
            }
        }
        
        if(!path.Equals("")){
            
            InstallPackage(path);
            
        }
    }
    /// <summary>
    /// Loads a game's icon (commandPost true) or install-screen thumbnail (false). A cached file is
    /// read right away; otherwise GetIconRequest downloads it. MASTER/SLAVE icons use the " NET"
    /// name so that the two halves share one file.
    /// </summary>
    private void GetGameThumbnail(string game,bool commandPost = true)
    {
        if(commandPost){
            if(game.Contains("(MASTER)") || game.Contains("(SLAVE)")){
                game = string.Format("{0} NET", game);
            }
        }
        string path;
        if(commandPost)
        {
            path = string.Format(@"C:\FentaDor\FentaDor\Launcher\Icon\{0}.png", game);
        }
        else{
            path = string.Format(@"C:\FentaDor\FentaDor\Launcher\thumbnail\{0}.png", game);
        }
        

        if(File.Exists(path))
        {
            LoadThumbnail(path,game, commandPost);
        }
        else{
            StartCoroutine(GetIconRequest(path,game, commandPost));
        }
    }

    /// <summary>
    /// Makes sure the icon or thumbnail directory exists before writing the PNG bytes to the full
    /// path.
    /// </summary>
    private void SaveThumbnail(string path,byte[] data, bool commandPost = true)
    {
        if(commandPost)
        {
            MHFileManager.CreateDirectory("Icon");
        }
        else{
            MHFileManager.CreateDirectory("thumbnail");
        }
        

        File.WriteAllBytes(path,data);
    }

    /// <summary>
    /// LoadImage replaces the 2x2 placeholder with the file's actual size and pixels before the
    /// texture is assigned.
    /// </summary>
    private void LoadThumbnail(string path,string name, bool commandPost)
    {
        Texture2D tempT = new Texture2D(2,2);
        ImageConversion.LoadImage(tempT,File.ReadAllBytes(path));
        SetPackageInformation(tempT, name, commandPost);
    }

    /// <summary>
    /// Assigns the texture and a sprite with its pivot in the centre to the first entry with a
    /// matching name. MASTER/SLAVE names lose " NET" first, so the icon file name maps back to the
    /// list entry. A name that matches nothing leaves the texture unassigned and not destroyed.
    /// </summary>
    private void SetPackageInformation(Texture2D texture, string name, bool commandPost)
    {
        if(commandPost)
        {
            if(name.Contains("(MASTER)") || name.Contains("(SLAVE)"))
            {
                name = name.Replace(" NET", "");
            }
            for(int i = 0; i<listPackageInformation.Count; i++)
            {
                if(listPackageInformation[i].name.Equals(name)){
                    listPackageInformation[i].texture = texture;
                    var rect = new Rect(0f,0f, texture.width, texture.height);
                    listPackageInformation[i].sprite = Sprite.Create(texture, rect, new Vector2 (0.5f,0.5f));
                    break;
                }
            }
        }
        else{
            for(int i = 0; i<listPackageInstallInformation.Count; i++)
            {
                if(listPackageInstallInformation[i].name.Equals(name)){
                    listPackageInstallInformation[i].texture = texture;
                    var rect = new Rect(0f,0f, texture.width, texture.height);
                    listPackageInstallInformation[i].sprite = Sprite.Create(texture, rect, new Vector2 (0.5f,0.5f));
                    break;
                }
            }
        }

        
    }
    

    //--------------------------------------------
    //
    // Display Control
    //
    //--------------------------------------------
    public void BookmarkCheck(string game, bool bookmark)
    {
        // Updates the bookmark in both the UI list and the JSON, then saves. The list is not
        // sorted again here, so a bookmark sort shows the change only after the next
        // SortPackageList.
        for(int i = 0; i<listPackageInformation.Count; i++)
        {
            if(listPackageInformation[i].name.Equals(game)){
                listPackageInformation[i].book = bookmark;
                break;
            }
        }
        for(int i = 0; i < jArrayList.Count; i++)
        {
            if(((string)jArrayList[i]["name"]).Equals(game)){
                jArrayList[i]["book"] = bookmark;
                break;
            }
        }
        SaveJsonData();
    }
   
    /// <summary>
    /// Deletes the game's whole folder. The executable path ...\Games\X\X\X.exe gives packageFolder
    /// ...\Games\X\X and gameFolder ...\Games\X. With refresh, the name is also removed from the
    /// config's checkpackage list. Without it, the update page is told about the removal and the
    /// disk is rescanned, unless a factory reset is running.
    /// </summary>
    private void RemovePackage(RemoveItem item, bool refresh = true)
    {   
        string packageFolder = item.package.Substring(0,item.package.LastIndexOf('\\'));
        string gameFolder = packageFolder.Substring(0,packageFolder.LastIndexOf('\\'));
        
        if(Directory.Exists(gameFolder))
        {
            Directory.Delete(gameFolder,true);
        }
        

        if(refresh)
        {
            RemoveCheckPackage(item.name);
        }
        else{
            
            if(!_bIsFactoryReset)
            {
                Singleton<LauncherUIUpdatePage>.Instance.InstallPackageItem(item.name, item.package, true);
                CheckPackage();
            }
        }

        
    }

    /// <summary>
    /// Waits about 10 seconds of frame time, then reports the removal, rescans, rebuilds and sorts
    /// again.
    /// </summary>
    private IEnumerator CoDelayRemoveCheck(RemoveItem item)
    {
        float fTime = 0;
        float fCheckTime = 10f;

        while(true)
        {
            fTime += Time.deltaTime;
            if(fTime > fCheckTime)
            {
                break;
            }
            yield return null;
        }
        Singleton<LauncherUIUpdatePage>.Instance.InstallPackageItem(item.name,item.package,true);
        CheckPackage();
        SetPackageStruct();
        StartCoroutine(SortPackageList(sortIndex));
    }

    /// <summary>
    /// Rebuilds the UI list after delay seconds. Pass checkPackage false when jArrayList is already
    /// current and saved; otherwise a disk rescan runs first.
    /// </summary>
    private IEnumerator ListRefresh(float delay, bool checkPackage = true)
    {
        yield return new WaitForSeconds(delay);
        
        if(checkPackage){
            CheckPackage();
        }
        
        SetPackageStruct();   
        StartCoroutine(SortPackageList(sortIndex));
    }

    /// <summary>
    /// The "installing" text is skipped during a factory reset, because that flow shows its own
    /// progress.
    /// </summary>
    private void InstallPackage(string package)
    {  
        if(!_bIsFactoryReset)
        {
            Singleton<LauncherUIUpdatePage>.Instance.SetText(null,1);
                               
        }

        StartCoroutine(InstallZip(package));
    
    }
    
    /// <summary>
    /// Asks the helper to move a game's data. It returns "Fail" when the helper class is missing or
    /// the call throws.
    /// </summary>
    public string gameDataMove(string gameNum)
    {
        if(nu != null)
        {
            try{
                return nu.CallStatic<string>("MoveData", gameNum);
            }
            catch(Exception)
            {
                return "Fail";
            }
        }
        return "Fail";
    }
    /// <summary>
    /// Extracts a downloaded zip; only off Android, where packageZip exists. For "...\temp\X.zip"
    /// the piece after the last backslash is "\X", so the patch folder ends in Patches\X and the
    /// game path in Games\X\X. The result is reported through GetInstallSuccess, and the zip is
    /// deleted whether or not extraction worked.
    /// </summary>
    private IEnumerator InstallZip(string package)                          //IEnumerator InstallZip  => 안드로이드가 있을 때는 실행 X 
    {
        yield return null;
        
        if(packageZip != null)
        {
            string extractFolder = string.Format(@"C:\Fentador\Fentador\Patches{0}",
            package.Substring(package.LastIndexOf('\\')).Replace(".zip",""));


            string gamePath = string.Format(@"C:\Fentador\Fentador\Games{0}{0}",
            package.Substring(package.LastIndexOf('\\')).Replace(".zip",""));

            if(packageZip.UnZipFile(package,extractFolder,gamePath))
            {
                // Success
                GetInstallSuccess("Success");    
            }
            else{
                // Fail
                GetInstallSuccess("Fail");    
            }
            if(File.Exists(package))
            {
                File.Delete(package);
            }
        }
    }
    public void GetCmdResult(string result)
    {
    }

    /// <summary>
    /// An empty result is ignored; any other string is passed on, and only one that contains
    /// "Success" counts as a successful install.
    /// </summary>
    public void GetInstallSuccess(string result)
    {
        if(result != "")
        {
             StartCoroutine(CoInstallSuccess(result));
        }
    }

    // 다운로드 횟수
    public int downloadCountToReset = 0;
    /// <summary>
    /// downloadCount counts finished installs for the progress display. downloadCountToReset counts
    /// up to a memory cleanup.
    /// </summary>
    public int downloadCount = 0;

    /// <summary>
    /// Finishes one install and moves the queue on. After more than 10 completions (the 11th) it
    /// drops Android caches, forces a GC, clears cookies and restarts the count. On success outside
    /// a factory reset the package is recorded in checkpackage, and stale icons are deleted. A
    /// refresh runs one second later. After 5 seconds the next queued entry is downloaded normally,
    /// or during a factory reset passed straight to InstallPackage. An empty queue closes the
    /// update page, or finishes the factory reset.
    /// </summary>
    private IEnumerator CoInstallSuccess(string result)
    {
       
        downloadCountToReset++;
        downloadCount++;

        if(coInstallCheck != null)
        {
            StopCoroutine(coInstallCheck);
        }
        
        if(downloadCountToReset > 10)
        {
            
            AndroidDropCaches();
            GC.Collect();
            UnityWebRequest.ClearCookieCache();
            downloadCountToReset = 0;
        }
        
        if(result.Contains("Success"))
        {
            if(!_bIsFactoryReset)
            {
                AddCheckPackage(strInstallPackageName);
                Singleton<LauncherUIUpdatePage>.Instance.SetText(null,2);
                // 아이콘 지우기만
                if(iconList != null && iconList.Count > 0)
                {
                    string n = iconList.Dequeue();
                    RemoveIcon(n);
                    if(n.Contains("(MASTER)") || n.Contains("(SLAVE)"))
                    {
                        // A networked game also has Title and Network images under its base name.
                        // Example: "TRAINING II(MASTER) NET" gives "TRAINING II", so "TRAINING II
                        // Title" and "TRAINING II Network" are deleted too.
                        string new_n = n.Replace("(MASTER)","");
                        new_n = new_n.Replace("(SLAVE)","");
                        new_n = new_n.Replace(" NET","");
                        RemoveIcon(string.Format("{0} Title",new_n));
                        RemoveIcon(string.Format("{0} Network",new_n));
                    }
                    
                }
            }
            if(coListRefresh != null)
            {
                StopCoroutine(coListRefresh);
            }
            coListRefresh = StartCoroutine(ListRefresh(1f));

            yield return new WaitForSeconds(5f);

            if(apkList != null && apkList.Count > 0){
                if(!_bIsFactoryReset){
                    Singleton<LauncherUIUpdatePage>.Instance.UpdateDonwloadCount(downloadCount);
                    StartCoroutine(GetApkRequest(apkList.Dequeue()));
                }else{
                    InstallPackage(apkList.Dequeue());
                }
            }
            else {
                //업데이트 끝남.
                if(!_bIsFactoryReset){
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose();
                }else{
                    // Ends a factory reset: the flag is cleared, the list is reloaded with a
                    // rescan, install flags are recomputed once the rescan has had time to run,
                    // and the update page closes.
                    _bIsFactoryReset = false;
                    LoadThisPackageList();
                    StartCoroutine(FactoryResetInstallPackage());
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose(true);
                }
            }
           
        }
        else
        {
            if(!_bIsFactoryReset)
            {
                Singleton<LauncherUIUpdatePage>.Instance.SetText(null,2);
                if(iconList != null && iconList.Count > 0)
                {
                    string n = iconList.Dequeue();
                    RemoveIcon(n);
                    if(n.Contains("(MASTER)") || n.Contains("(SLAVE)"))
                    {
                        string new_n = n.Replace("(MASTER)","");
                        new_n = new_n.Replace("(SLAVE)","");
                        new_n = new_n.Replace(" NET","");
                        RemoveIcon(string.Format("{0} Title",new_n));
                        RemoveIcon(string.Format("{0} Network",new_n));
                    }
                    
                }
            }
            if(coListRefresh != null)
            {
                StopCoroutine(coListRefresh);
            }
            coListRefresh = StartCoroutine(ListRefresh(1f));

            yield return new WaitForSeconds(5f);

            if(apkList != null && apkList.Count > 0){
                if(!_bIsFactoryReset){
                    StartCoroutine(GetApkRequest(apkList.Dequeue()));
                }else{
                    InstallPackage(apkList.Dequeue());
                }

            }
            else {
                //업데이트 끝남.
                if(!_bIsFactoryReset){
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose();
                }else{
                    _bIsFactoryReset = false;
                    LoadThisPackageList();
                    StartCoroutine(FactoryResetInstallPackage());
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose(true);
                }
            }
        }
        


        
    }

    
    /// <summary>
    /// Starts a game. On Android, serial is disconnected, storage permissions are requested and the
    /// helper launches the app; serial is reconnected only if the launch fails. On Windows, the
    /// serial interface is deactivated and the process is started with exit events on. If a process
    /// with the executable's name is already running, it returns without starting another and
    /// leaves the interface inactive. A start exception reactivates it.
    /// </summary>
    public void Run(string p)
    {
        gameFocus = true;
        Singleton<LauncherUICommandPost>.Instance.PackageCheck(true);
        if (Application.platform == RuntimePlatform.Android)
        {
            if (nu != null)
            {
                SerialDisconnect();
                
                SetPermission(p);
                if (nu.CallStatic<bool>("RunApp", p))
                {
                    SerialDisconnect();
                }
                else
                {
                    SerialConnect();
                }
            }
        }
        else
        {
            Singleton<MHSerialInterface>.Instance.SetActive(false);
            strTempProcess = "";
            try
            {
                string hide_game = p.Substring(p.LastIndexOf('\\')+1);
                hide_game = hide_game.Replace(".exe","");
                if(MHFileManager.ProcessCheck(hide_game))
                {
                    return;
                }
                Process process = new Process{
                    StartInfo = {
                        FileName = p
                    },
                    EnableRaisingEvents = true
                };
                process.Exited += (sender, e) =>
                {
                    gameFocus = false;
                };
                process.Start();
                strTempProcess = hide_game;
            }
            catch (Exception)
            {
                Singleton<MHSerialInterface>.Instance.SetActive(true);
            }

        }
    }

    /// <summary>
    /// Calls the helper's write and read storage methods for the package before launch. The
    /// returned bools are ignored.
    /// </summary>
    private void SetPermission(string package)
    {
        if (nu != null)
        {
            nu.CallStatic<bool>("writeExternalStorage", package);
            nu.CallStatic<bool>("ReadExternalStorage", package);
        }
    }

    public void SerialDisconnect()
    {
        Singleton<NativeInternaluart>.Instance.Disconnect();
        Singleton<NativeInternaluart>.Instance.StopSerialCheck();
        
    }

    public void SerialConnect()
    {
        Singleton<NativeInternaluart>.Instance.Connect();
        Singleton<NativeInternaluart>.Instance.StopSerialCheck(false);
    }

    /// <summary>
    /// Destroys every thumbnail in the UI list and empties it. Used during a factory reset, after
    /// the games are deleted.
    /// </summary>
    private void OnDestroyItem()
    {
        for(int i = 0; i < listPackageInformation.Count; i++)
        {
            UnityEngine.Object.Destroy(listPackageInformation[i].texture);
            listPackageInformation[i].texture = null;
            UnityEngine.Object.Destroy(listPackageInformation[i].sprite);
            listPackageInformation[i].sprite = null;
        }
        listPackageInformation.Clear();
    }
    /// <summary>
    /// Waits 200 seconds of frame time, then refreshes and starts the next queued download. It
    /// reads apkList without a null check, so the queue must already exist.
    /// </summary>
    private IEnumerator ApkInstallCheckTimer()
    {
        float time = 0f;
        while(time < 200f )
        {
            time += Time.deltaTime;
            yield return null;
        }
        if(coListRefresh != null)
        {
            StopCoroutine(coListRefresh);
        }
        coListRefresh = StartCoroutine(ListRefresh(0.2f));
        if(apkList.Count > 0){
            StartCoroutine(GetApkRequest(apkList.Dequeue()));
        }
    }

    /// <summary>
    /// Waits 20 seconds of frame time, then refreshes the list with a rescan.
    /// </summary>
    private IEnumerator ApkRemoveCheckTimer()
    {
        float time = 0f;
        while(time < 20f )
        {
            time += Time.deltaTime;
            yield return null;
        }
        if(coListRefresh != null)
        {
            StopCoroutine(coListRefresh);
        }
        coListRefresh = StartCoroutine(ListRefresh(0.2f));
    }

    /// <summary>
    /// First stage of an online update. The registration check runs first, because its flags decide
    /// the branches below. The server's launcher version and Application.version are compared as
    /// integers without dots. Example: "1.2.5" gives 125, which is above 124 from "1.2.4". A newer
    /// launcher adds its line to the notice and records its version and URI. Registered devices go
    /// on to the package checks, and all packages end up in one combined notice. Unregistered
    /// devices see either the launcher notice or a registration or serial-error message.
    /// </summary>
    private IEnumerator GetLauncherVer()
    { 
        UnityEngine.Debug.LogError("launcher update check.....");
        string strUri;

        yield return StartCoroutine(ProductRegistraionCheck());

        strUri = string.Format("{0}/smt/device/SMT.LauncherCheck.php", strBaseAddress);
        if(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll")
        && File.Exists("C:/FentaDor/Fentador/Launcher/Output/warning_32A")){
            strUri = string.Format("{0}/smt/device/test/SMT.LauncherCheckTest.php", strBaseAddress);
        }
        else{
            strUri = string.Format("{0}/smt/device/SMT.LauncherCheck.php", strBaseAddress);
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_os",LauncherMainScript.strOS));

        using(UnityWebRequest uwr = UnityWebRequest.Post(strUri,formData))
        {
            uwr.SendWebRequest();
            
             while(!uwr.isDone){
                yield return null;
            }
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                uwr.Dispose();
               
                yield break;
            }
      
            JObject json = JObject.Parse(uwr.downloadHandler.text);
            int strver = int.Parse(((string)json["ver"]).Replace(".",""));
            int appVer = int.Parse(Application.version.Replace(".",""));

            try {
                // A missing "icon" field throws inside the try, and the icon base address keeps
                // its previous value.
                strIconBaseAddress = json["icon"].ToString();
            } 
            catch{    
            }
            
            


            if(strver > appVer)
            {               
                MHFileManager.CreateDirectory("temp");      //CreateDirectory에 temp폴더를 생성
                
                stringBuilder.AppendLine(strUpdateTitle);
                stringBuilder.AppendLine(string.Format("LAUNCHER VER {0}", (string)json["ver"]));
                launcherDownloadVer = (string)json["ver"];
                launcherDownloadUri = (string)json["uri"];
                is_New_Launcher_Detected = true;
            }
            else
            {
                is_New_Launcher_Detected = false;
            }
            uwr.Dispose();

        }


        if(is_New_Launcher_Detected)                                                                            // 새로운 런처가 있을 경우 
        {
            if(is_Product_Registration)
            {
                StartCoroutine(GetBasePackageRequest());
                yield break;
            }
            else
            {
                Singleton<LauncherUINoticePage>.Instance.StartShow(true);

                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);   
                GameSettingPage.Instance.bIsUpdateCheck = false;
            }
             
        }
        else 
        {
            if(is_Unique_Number_Error)                                                                          // 유니크 넘버가 에러가 있을 경우
            {
                // Setting Length to 0 discards any launcher text, so the error message stands
                // alone.
                stringBuilder.Length = 0;        
                stringBuilder.AppendLine(str_Unique_Number_Error);
                Singleton<LauncherUINoticePage>.Instance.StartShow(false);

                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                GameSettingPage.Instance.bIsUpdateCheck = false;
            }
            else
            {
                if(is_Product_Registration)
                {
                    StartCoroutine(GetBasePackageRequest());
                }   
                else
                {
                    stringBuilder.Length = 0;
                    stringBuilder.AppendLine(str_No_Product_Registration);

                    if(!MHSerialInterface.Instance.isDefaultKeyCheck)
                    {
                        Singleton<LauncherUINoticePage>.Instance.StartShow(false);

                        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                    }
                    
                    GameSettingPage.Instance.bIsUpdateCheck = false;
                }
            }
        }
    }

    /// <summary>
    /// Downloads the launcher archive to temp\launcher.zip with progress shown. On Android, when
    /// the URI contains "R_", the device-type suffix is inserted after the version in the file
    /// name: type 3 gives "_24", type 5 gives "_32", and any other type leaves just "_". Example:
    /// "App_R_1.2.5" becomes "App_R_1.2.5_24". After a 3-second pause it goes on to the package
    /// queue when registered, or closes the page.
    /// </summary>
    public IEnumerator GetLauncherPath(string ver, string uri)
    {
        string a = "launcher";

        Singleton<LauncherUIUpdatePage>.Instance.SetText(0);
        Singleton<LauncherUIUpdatePage>.Instance.LauncherUpdate(true);
        
        // 안드로이드 런처인 경우 기기 타입에 맞는 파일명으로 변경
        if(Application.platform == RuntimePlatform.Android && uri.Contains("R_"))
        {
            string fileName = Path.GetFileNameWithoutExtension(uri);
            string typeSuffix = "";
            switch(SingletonA<Config>.Instance.GetValueInt("type"))
            {    
                case 3: 
                    typeSuffix = "24";
                    break;
                case 5:
                    typeSuffix = "32";
                    break;
            }
            string nFileName = fileName.Replace
            (
                ver,string.Format("{0}_{1}",ver,typeSuffix)
            );
            uri = uri.Replace(fileName,nFileName);            
        }

        string path = string.Format(@"C:\FentaDor\FentaDor\Launcher\temp\{0}.zip",a);
        using(UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {
            
            uwr.downloadHandler  = new DownloadHandlerFile(path);
            uwr.SendWebRequest();
            bool downStart = false;
            while(!uwr.isDone){
                Singleton<LauncherUIUpdatePage>.Instance.SetTextDownloadPercent(uwr.downloadProgress);
                

                if(!downStart)
                {
                    Singleton<LauncherUIUpdatePage>.Instance.SetDownload(uwr.downloadProgress);
                    downStart = true;
                }
                yield return null;
            }
            if (uwr.isNetworkError || uwr.isHttpError) {
                Singleton<LauncherUIUpdatePage>.Instance.Close();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                uwr.downloadHandler.Dispose();
                uwr.Dispose();

            }
            else {
                uwr.downloadHandler.Dispose();
                uwr.Dispose();
                Singleton<LauncherUIUpdatePage>.Instance.SetTextDownloadPercent(1f);
                Singleton<LauncherUIUpdatePage>.Instance.SetText(1);
            }
        }   

        yield return new WaitForSeconds(3f);
        
        if(!is_Product_Registration){                                                           
            apkList = null;
        }
        if(apkList != null && apkList.Count > 0)
        {
            StartCoroutine(GetApkRequest(apkList.Dequeue()));
        }
        else {
            
            Singleton<LauncherUIUpdatePage>.Instance.DelayClose();
        }
    }


    /// <summary>
    /// Deletes a cached icon by name; a missing file is a no-op.
    /// </summary>
    public void RemoveIcon(string name)
    {
        string iconPath = string.Format(@"C:\FentaDor\FentaDor\Launcher\Icon\{0}.png", name);

        if(File.Exists(iconPath))
        {
            File.Delete(iconPath);
        }
    }
    /// <summary>
    /// Asks the helper to free RAM. CoInstallSuccess calls it after every batch of more than 10
    /// installs.
    /// </summary>
    public void AndroidDropCaches()
    {
        if(nu != null)
        {
            nu.CallStatic("CleanRam");
        }
    }

    /// <summary>
    /// Replaces the whole icon folder with the icons kept under OldVersion. GetFiles returns paths
    /// that start with the copy folder, and that folder ends in '/'. So the part from the last '/'
    /// is "/name.png", which is appended to the new folder. A missing source folder throws
    /// DirectoryNotFoundException.
    /// </summary>
    public void CopyIcon()
    {
        RemoveAllIcon();
        string copyFolder = "C:/Fentador/Fentador/OldVersion/Icon/";
        string newFolder = "C:/Fentador/Fentador/Launcher/Icon";
        MHFileManager.CreateDirectory("Icon");

        string[] iconDatas = Directory.GetFiles(copyFolder);
        for(int i = 0; i< iconDatas.Length; i++)
        {
            string fileName = iconDatas[i];
            string targetFileName = string.Format("{0}{1}", newFolder, fileName.Substring(fileName.LastIndexOf('/')));
            File.Copy(iconDatas[i],targetFileName,true);     
        }
    }

    /// <summary>
    /// Copies a folder tree file by file. CopyTo is called with overwrite false, so an existing
    /// target file throws IOException and the copy stops. CopyThread catches that.
    /// </summary>
    private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        // Get the subdirectories for the specified directory.
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: " 
                + sourceDirName);
        }

        DirectoryInfo[] dirs = dir.GetDirectories();
        // If the destination directory doesn't exist, create it.
        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            file.CopyTo(temppath, false);
        }

        // If copying subdirectories, copy them and their contents to new location.
        if (copySubDirs)
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }

    /// <summary>
    /// Deletes the package list so that the next load starts fresh, then copies the OldVersion
    /// games back on a background thread and waits for it.
    /// </summary>
    private IEnumerator PackageReset()
    {
        try{
            File.Delete(jPath);
            Debug.LogError("package Remove Ok");
        }
        catch(Exception e){
            Debug.LogError(e);
        }

        // SMT 실행에 필요 한 폴더 임시로 생성
        MHFileManager.CreateDirectory("temp");

        bIsCopy = true;
        if(copyThread != null) {
            // Any earlier copy thread is aborted first, so two copies never write the same folder.
            copyThread.Abort();
        }
        copyThread = null;
        copyThread = new Thread(new ThreadStart(CopyThread));
        copyThread.Start();   
        yield return StartCoroutine(CoCheckCopy());
    }

    /// <summary>
    /// Runs off the main thread. Apart from logging, it uses only System.IO and the bIsCopy flag,
    /// which stops the main-thread wait when it turns false.
    /// </summary>
    private void CopyThread()
    {
        string copyDataPath = "C:\\Fentador\\Fentador\\OldVersion\\Games";
        
        string newDataPath = "C:\\Fentador\\Fentador\\Games";

        try{
            DirectoryCopy(copyDataPath, newDataPath, true);
        }
        catch(Exception e){
            Debug.LogError(e);
        }

        bIsCopy = false;
    }

    /// <summary>
    /// Polls every frame until the copy finishes. Then it ends the factory reset the same way
    /// CoInstallSuccess does: the flag is cleared, the list is rescanned, install flags are
    /// recomputed and the update page closes.
    /// </summary>
    private IEnumerator CoCheckCopy()
    {
        while(bIsCopy)
        {
            yield return null;
        }

        _bIsFactoryReset = false;
        LoadThisPackageList(false);
        
        
        StartCoroutine(FactoryResetInstallPackage());


        Singleton<LauncherUIUpdatePage>.Instance.DelayClose(true);
    }

    /// <summary>
    /// Deletes the whole icon folder; a failure is only logged.
    /// </summary>
    private void RemoveAllIcon()
    {
        string iconFolder;

        if(Application.platform == RuntimePlatform.Android)
        {
            iconFolder = "/storage/emulated/0/Android/data/com.fentador.smt/Icon/";
        }
        else
        {
            iconFolder = MHFileManager.PathForDocumentsFile("Icon/");
        }

        try{
            
            Directory.Delete(iconFolder, true);
            Debug.LogError("Output/Icon Remove Ok");
        }
        catch(Exception e){
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Factory reset. With _bIsFactoryReset set, RemovePackage skips its UI updates and rescans.
    /// The basepackage list becomes checkpackage, the games folder is deleted, and each listed
    /// package is removed 2 seconds apart. The list and thumbnails are then dropped, icons are
    /// restored from OldVersion, and PackageReset copies the old games back and reloads.
    /// </summary>
    public IEnumerator RemoveAllPackage()
    {
        yield return null;
        _bIsFactoryReset = true;
        CheckListReplace();
        WaitForSeconds deleteTime = new WaitForSeconds(2f);
        yield return null;
        string path =  "C:\\Fentador\\Fentador\\Games";
        yield return null;
        if(Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }

        yield return null;
        // Both calls act only when the helper class exists, so on Windows removal uses the
        // existing jArrayList.
        GetInstallPackageIndex();
        GetInstallPackageInformation();


        if(jArrayList != null){
            Queue<RemoveItem> removeList = new Queue<RemoveItem>();
            for(int i = 0; i < jArrayList.Count; i++)
            {
                string package = ((string)jArrayList[i]["package"]);
                string name = ((string)jArrayList[i]["name"]);
                RemoveItem item = new RemoveItem{
                    name = name,
                    package = package
                };
                removeList.Enqueue(item);
            }

            while(removeList.Count > 0)
            {
                RemovePackage(removeList.Dequeue(),false);
                yield return deleteTime;
            }
        }
        
        yield return deleteTime;
        
        jArrayList = null;
        
        OnDestroyItem();
        
        yield return null;

        CopyIcon();
        yield return null;
        Singleton<LauncherUIUpdatePage>.Instance.SetFactoryInstallText();
        yield return null;
        yield return StartCoroutine(PackageReset());
    }

    /// <summary>
    /// Makes the installed-content list equal to the base list, so after a reset only base packages
    /// count as installed.
    /// </summary>
    private void CheckListReplace()
    {
        JObject jobjectConfig = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        jobjectConfig["checkpackage"] = jobjectConfig["basepackage"];
        SingletonA<ATSConfig>.Instance.Replace(jobjectConfig.ToString());
        
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Records a finished install. The name is added to the config's checkpackage list once, and
    /// installing "JOYSTICK PACKAGE" turns joystick use on. The matching user-data item gets
    /// factoryReset false and the version of the download. The data is then saved and sent to the
    /// server. A name without a user-data item gets no item update.
    /// </summary>
    private void AddCheckPackage(string AppName)
    {
        JObject jobjectConfig = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        JArray checkPackage = jobjectConfig["checkpackage"] as JArray;
        
        bool IsCheckTrue = false;
        for(int i = 0; i < checkPackage.Count; i++)
        {
            JObject checkpackage = checkPackage[i] as JObject;
            string name = ((string)checkpackage["name"]);
            if(name.Equals(AppName))
            {
                IsCheckTrue = true;
                break;
            }
        }
        if(!IsCheckTrue)
        {
            JObject games = new JObject() 
            {
                { "name",  AppName }
            };
            checkPackage.Add(games);
        }

        jobjectConfig["checkpackage"] = checkPackage;
        if(AppName.CompareTo("JOYSTICK PACKAGE") == 0)
        {
            SingletonA<Config>.Instance.CheckUsingJoystick(true);
        }
        
        SingletonA<ATSConfig>.Instance.Replace(jobjectConfig.ToString());
        SingletonA<ATSConfig>.Instance.Save();


        JArray jArrayData = jObjectUserData["item"] as JArray;
        
        for(int i = 0; i < jArrayData.Count; i++)
        {
            string nameitem = ((string)jArrayData[i]["name"]);
            if(nameitem.Equals(AppName))
            {
                jArrayData[i]["factoryReset"] = false;
                jArrayData[i]["ver"] = strInstallVer;
                break;
            }
        }
        jObjectUserData["item"] = jArrayData;
        OnInstallDataSave(jObjectUserData.ToString());
        
        OnSendInstallItem(jArrayData);

    }

    /// <summary>
    /// Removes one name from the config's checkpackage list and saves. Removing "JOYSTICK PACKAGE"
    /// turns joystick use off.
    /// </summary>
    private void RemoveCheckPackage(string AppName)
    {
        JObject jobjectConfig = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        JArray checkPackage = jobjectConfig["checkpackage"] as JArray;
        
        for(int i = checkPackage.Count - 1; i >= 0; i--)
        {
            JObject checkpackage = checkPackage[i] as JObject;
            string name = ((string)checkpackage["name"]);
            if(name.Equals(AppName))
            {
                checkPackage.RemoveAt(i);
                break;
            }
        }
 
        jobjectConfig["checkpackage"] = checkPackage;
        if(AppName.CompareTo("JOYSTICK PACKAGE") == 0)
        {
            SingletonA<Config>.Instance.CheckUsingJoystick(false);
        }
        SingletonA<ATSConfig>.Instance.Replace(jobjectConfig.ToString());
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Removes games whose display name and executable name are both absent from the config's
    /// checkpackage list. Each such game loses its icon and list entry, and its folder is deleted 2
    /// seconds apart. It does not save; BootCheckPackage saves after it.
    /// </summary>
    private IEnumerator CheckUserPackages()
    {
        JArray jarray = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString())["checkpackage"] as JArray;
        
        if(removeApks != null){
            removeApks.Clear();
        }
        else{
            removeApks = new Queue<RemoveItem>();
        }

        for(int i = 0; i < jArrayList.Count; i++)
        {
            string name = ((string)jArrayList[i]["name"]);
            string package = ((string)jArrayList[i]["package"]);
            string hide_game = package.Substring(package.LastIndexOf('\\')+1);
            hide_game = hide_game.Replace(".exe","");

            bool remove = true;

            for(int j = 0; j < jarray.Count; j++)
            {
                string packageList = ((string)jarray[j]["name"]);

                if(name.Equals(packageList) || hide_game.Equals(packageList))
                {
                    remove = false;
                    break;
                }
            }
            if(remove)
            {
                RemoveIcon(name);
                RemoveItem items = new RemoveItem{
                    name = name,
                    package = package
                };
                removeApks.Enqueue(items);
                

            }
        }

        for(int i = removeApks.Count-1; i >= 0; i--)
        {
            for(int j = jArrayList.Count - 1; j >= 0; j--)
            {
                if(((string)jArrayList[j]["package"]).Equals(removeApks.ElementAt(i).package))
                {
                    jArrayList.RemoveAt(j);
                    break;
                }
            }
        }

        while(removeApks.Count > 0)
        {
            RemoveItem item = removeApks.Dequeue();
            RemovePackage(item);
            
            yield return new WaitForSeconds(2f);
        }
    }


    
    /// <summary>
    /// Rebuilds the network list. Existing entries are destroyed first, then one entry is made per
    /// MASTER/SLAVE base name and its Title and Network images are loaded. Example: "TRAINING
    /// II(SLAVE)" gives entry "TRAINING II" and images "TRAINING II Title" and "TRAINING II
    /// Network". Both halves of a pair request the images, but CreateNetworkPackage keeps a single
    /// entry.
    /// </summary>
    private IEnumerator SetNetworkPackages(List<PackageInformation> packages)
    {
        
        if(listNetPackageInformation == null)
        {
            listNetPackageInformation = new List<NetPackageInformation>();
        }
        else{
            yield return StartCoroutine(NetworkPackageReset());
        }
        
        for(int i = 0; i<packages.Count; i++)
        {
            if(packages[i].name.Contains("(MASTER)") || packages[i].name.Contains("(SLAVE)"))
            {
                string n = packages[i].name.Replace("(MASTER)","");
                n = n.Replace("(SLAVE)","");
                CreateNetworkPackage(n);
                GetNetworkGameThumbnail(string.Format("{0} Title",n));
                GetNetworkGameThumbnail(string.Format("{0} Network",n));
            }
        }
    }
    /// <summary>
    /// Adds an entry only if none with that name exists.
    /// </summary>
    private void CreateNetworkPackage(string name)
    {
        bool match = false;
        for(int i = 0; i < listNetPackageInformation.Count; i++)
        {
            if(listNetPackageInformation[i].name.Equals(name))
            {
                match = true;
                break;
            }
        }

        if(!match)
        {
            NetPackageInformation add = new NetPackageInformation
            {
                name = name,
            };

            listNetPackageInformation.Add(add);
        }

    }
    /// <summary>
    /// Destroys all four images of each entry, clears the fields and empties the list.
    /// </summary>
    private IEnumerator NetworkPackageReset()
    {
        
        if(listNetPackageInformation == null)
        {
            yield break;
        }
        for(int i = 0; i < listNetPackageInformation.Count; i++)
        {
            if(listNetPackageInformation[i].titletexture != null)
            {
                UnityEngine.Object.Destroy(listNetPackageInformation[i].titletexture);
            }
            if(listNetPackageInformation[i].titlesprite != null)
            {
                UnityEngine.Object.Destroy(listNetPackageInformation[i].titlesprite);
            }
            if(listNetPackageInformation[i].mastertexture != null)
            {
                UnityEngine.Object.Destroy(listNetPackageInformation[i].mastertexture);
            }
            if(listNetPackageInformation[i].mastersprite != null)
            {
                UnityEngine.Object.Destroy(listNetPackageInformation[i].mastersprite);   
            }
            listNetPackageInformation[i].titletexture = null;
            listNetPackageInformation[i].titlesprite = null;
            listNetPackageInformation[i].mastertexture = null;
            listNetPackageInformation[i].mastersprite = null;
            listNetPackageInformation[i].name = null;
        }
        listNetPackageInformation.Clear();
        yield break;
    }

    /// <summary>
    /// Works like GetIconRequest for network images: it always uses the full icon folder and the CP
    /// fallback. MASTER/SLAVE markers are stripped before the image is assigned to its entry.
    /// </summary>
    public IEnumerator GetNetworkIconRequest(string path,string game, bool title)
    {
        string gameIcon = game.Replace(' ', '_');
        string strUri;
        
        strUri = string.Format("{1}/img/apkicons/{0}.png", gameIcon,strIconBaseAddress);
        
        

        Texture2D tempTexture = null;

        
        using(UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(strUri))
        {
            uwr.disposeCertificateHandlerOnDispose = true;
            uwr.disposeDownloadHandlerOnDispose = true;
            uwr.disposeUploadHandlerOnDispose = true;
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError) {

                Debug.Log("Thumbnail Load error");
                Debug.Log(uwr.error);
                string resources = string.Format("Texture/Thumbnails/CP/{0}",game);
                
                tempTexture = Resources.Load(resources) as Texture2D;
                
                if(tempTexture == null)
                {
                    tempTexture = new Texture2D(2,2);
                }
                
            }
            else {
                tempTexture = DownloadHandlerTexture.GetContent(uwr);
                byte[] bytes = tempTexture.EncodeToPNG();
                
                SaveThumbnail(path,bytes, true);
            }
            uwr.Dispose();
        }

        if(tempTexture != null)
        {
            game = game.Replace("(MASTER)","");
            game = game.Replace("(SLAVE)","");
            SetNetworkPackageInformation(tempTexture,game, title);
        }
    }

    /// <summary>
    /// Removes the " Network" or " Title" suffix to find the entry. title true fills the title
    /// images; otherwise the Network image goes into the master texture and sprite. Nothing happens
    /// before the list exists.
    /// </summary>
    private void SetNetworkPackageInformation(Texture2D texture, string name, bool title)
    {
        if(listNetPackageInformation == null)
        {
            return;
        }
        name = name.Replace(" Network","");
        name = name.Replace(" Title","");

        for(int i = 0; i<listNetPackageInformation.Count; i++)
        {
            if(listNetPackageInformation[i].name.Equals(name)){
                if(title)
                {
                    listNetPackageInformation[i].titletexture = texture;
                    var rect = new Rect(0f,0f, texture.width, texture.height);
                    
                    listNetPackageInformation[i].titlesprite = Sprite.Create(texture, rect, new Vector2 (0.5f,0.5f));
                    
                    break;
                }
                else
                {
                    listNetPackageInformation[i].mastertexture = texture;
                    var rect = new Rect(0f,0f, texture.width, texture.height);
                    listNetPackageInformation[i].mastersprite = Sprite.Create(texture, rect, new Vector2 (0.5f,0.5f));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Any name containing "Title" is treated as a title image. The image comes from the icon cache
    /// if it exists and from the server otherwise.
    /// </summary>
    private void GetNetworkGameThumbnail(string game)
    {
        bool title = false;
        if(game.Contains("Title"))
        {
            title = true;
        }
        string path;
        path = string.Format(@"C:\Fentador\Fentador\Launcher\Icon\{0}.png", game);
        
        if(File.Exists(path))
        {
            LoadNetworkThumbnail(path,game, title);
        }
        else{
            StartCoroutine(GetNetworkIconRequest(path,game, title));
        }
    }

    private void LoadNetworkThumbnail(string path,string name, bool title)
    {
        Texture2D tempT = new Texture2D(2,2);
        ImageConversion.LoadImage(tempT,File.ReadAllBytes(path));
        SetNetworkPackageInformation(tempT, name, title);
    }

    /// <summary>
    /// Returns the title or master sprite for a game name with MASTER/SLAVE removed. It returns
    /// null when the entry or image is not loaded yet.
    /// </summary>
    public Sprite GetNetworkThumnail(string name, bool title)
    {
        
        name = name.Replace("(MASTER)","");
        name = name.Replace("(SLAVE)","");

        Sprite sprite = null;
        for(int i = 0; i<listNetPackageInformation.Count; i++)
        {
            if(listNetPackageInformation[i].name.Equals(name))
            {
                if(title)
                {
                    sprite = listNetPackageInformation[i].titlesprite;
                    break;
                }
                else
                {
                    sprite = listNetPackageInformation[i].mastersprite;
                    break;
                }
                
            }
        }
        return sprite;
    }

    /// <summary>
    /// Looks up key + "(MASTER)" and key + "(SLAVE)". Returns null if neither exists, [master,
    /// slave] if both do, or a one-element array holding whichever one was found.
    /// </summary>
    public object[] GetPackage(string key)  // 리스트에 있는지없는지 확인
    {
        object[] returnpackages = null;
        int[] listIndex = {-1,-1};

        int returnSize = 0;
        for(int i = 0; i < 2 ; i++)
        {
            string strname;
            if(i == 0)
            {
                strname = string.Format("{0}(MASTER)", key);
            }
            else
            {
                strname = string.Format("{0}(SLAVE)", key);
            }
            for(int j = 0; j< listPackageInformation.Count; j++)
            {
                if(listPackageInformation[j].name.Equals(strname))
                {
                    listIndex[i] = j;
                    returnSize++;
                    break;
                }
            }
            
        }
        if(returnSize > 0)
        {
            returnpackages = new object[returnSize];
            if(returnSize == 2)
            {
                for(int k = 0; k< returnSize; k++)
                {
                    int j = listIndex[k];
                    returnpackages[k] = listPackageInformation[j];
                }
            }
            else
            {
                for(int k = 0; k<listIndex.Length; k++)
                {
                    if(listIndex[k] != -1)
                    {
                        int j = listIndex[k];
                        returnpackages[0] = listPackageInformation[j];
                        break;
                    }
                }
            }
            
        }
        return returnpackages;
    }
    /// <summary>
    /// v 0 looks up the MASTER entry and v 1 the SLAVE entry. Any v of 2 or more searches the
    /// network list for the plain key. A negative v also looks up the SLAVE entry, because only 0
    /// selects MASTER.
    /// </summary>
    public object GetPackage(string key, int v)  // 리스트에 있는지없는지 확인
    {
        string strname = key;
        object returnpackages = null;

        if(v < 2)
        {
            if(v == 0)
            {
                strname = string.Format("{0}(MASTER)", key);
            }
            else
            {
                strname = string.Format("{0}(SLAVE)", key);
            }

            for(int i = 0; i< listPackageInformation.Count; i++)
            {
                if(listPackageInformation[i].name.Equals(strname))
                {
                    returnpackages = listPackageInformation[i];
                    return returnpackages;
                }
            }
        }
        else
        {
            for(int i = 0; i< listNetPackageInformation.Count; i++)
            {
                if(listNetPackageInformation[i].name.Equals(strname))
                {
                    returnpackages = listNetPackageInformation[i];
                    return returnpackages;
                }
            }
        }
        return returnpackages;
    }

    /// <summary>
    /// Only waits 0.3 seconds.
    /// </summary>
    private IEnumerator CoRunItem()
    {
        yield return new WaitForSeconds(0.3f);
    }


    /// <summary>
    /// Allows a launch only for listed games. Without checkPass the name must be in the config's
    /// basepackage list; with it, the name must be in checkpackage. Anything else shows the
    /// run-error notice instead of starting the game.
    /// </summary>
    public void RunItem(string strName, string package)
    {
        if( !SingletonA<ATSConfig>.Instance.GetValueBool("checkPass") )
        {
            JArray basePackage = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString())["basepackage"] as JArray;
            bool IsCheckTrue = false;
            for(int i = 0; i < basePackage.Count; i++)
            {
                string nameitem = ((string)basePackage[i]["name"]);
                if(strName.Equals(nameitem))
                {
                    IsCheckTrue = true;
                    break;
                }
            }

            if(IsCheckTrue)
            {
                Run(package);
            }
            else
            {
                Singleton<LauncherUICommandPost>.Instance.SetRunErrorNotice();
            }
            
        }
        else
        {
            JArray checkPackage = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString())["checkpackage"] as JArray;
            bool IsCheckTrue = false;
            for(int i = 0; i < checkPackage.Count; i++)
            {
                string nameitem = ((string)checkPackage[i]["name"]);
                if(strName.Equals(nameitem))
                {
                    IsCheckTrue = true;
                    break;
                }
            }

            if(IsCheckTrue)
            {
                Run(package);
            }
            else
            {
                Singleton<LauncherUICommandPost>.Instance.SetRunErrorNotice();
            }

        }
    }
    #region MENT_INFO
    /// <summary>
    /// Sends the serial and the install item JSON to the server. A failure is only logged and not
    /// retried.
    /// </summary>
    public IEnumerator OnInstallDataUpdate(string mb_item)
    {
        string strUri;
        
        strUri = string.Format("{0}/smt/device/SMT.InstallCheck.php",strBaseAddress);

        string pcbSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_pcbserial",pcbSerial));
        formData.Add(new MultipartFormDataSection("mb_item",mb_item));
        
        using(UnityWebRequest uwr = UnityWebRequest.Post(strUri,formData))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("get load error");
                
                uwr.Dispose();
               
                yield break;
            }

            uwr.Dispose();
            
        }
    }
    #endregion
    
    
    /// <summary>
    /// Merges what is actually installed into the user-data items, adding factoryReset false where
    /// it is missing and setting install true. Android reads the helper list, which requires
    /// GetInstallPackageIndex to have run. Windows scans the games folder and needs
    /// jObjectGameName. Nothing is saved here; OnInstallDataCheck saves through
    /// SetInstallPackagNameClear afterwards.
    /// </summary>
    public void OnGetDeviceInstallData()
    {
        JArray jArrayData = jObjectUserData["item"] as JArray;

        if(Application.platform == RuntimePlatform.Android)
        {
            if (nu != null)
            {
                
                for (int i = 0; i < _listPackageIndex.Length; i++)
                {
                    JObject package_Information = JObject.Parse(nu.CallStatic<string>("GetAPPInfo", _listPackageIndex[i]));
                    bool match = false;
                    for(int j = 0; j< jArrayData.Count; j++)
                    {
                        JObject json = jArrayData[j] as JObject;
                        if(json.ContainsKey("name"))
                        {
                            if(((string)json["name"]).Equals(((string)package_Information["name"])))
                            {
                                match = true;
                                if(!json.ContainsKey("factoryReset"))
                                {
                                    json.Add("factoryReset",false);
                                    jArrayData[j] = json;
                                }
                                
                                if(!(bool)json["install"])
                                {
                                    json["install"] = true;
                                    jArrayData[j] = json;
                                }
                                break;
                            }
                        }
                        
                    }
                    if(!match)
                    {
                        package_Information.Add("install", true);
                        package_Information.Add("factoryReset", false);
                        jArrayData.Add(package_Information);
                    }
                }
                jObjectUserData["item"] = jArrayData;
            }
        }
        else{
            string targetDir = @"C:\FentaDor\FentaDor\Games";
            
            if(Directory.Exists(targetDir))
            {
                List<string> list = Directory.GetDirectories(targetDir).ToList<string>();
                for(int i = 0; i < list.Count; i++)
                {
                    string[] gameFloder = list[i].Split('\\');

                    if(jObjectGameName.ContainsKey(gameFloder[4]))
                    {
                        string game = jObjectGameName[gameFloder[4]].ToString();
            
                        //game Name & path
                        string package = Path.Combine(list[i], string.Format("{0}\\{0}.exe",gameFloder[4]));
                        // Unlike GetGames this call has no try, so a game executable without
                        // version info throws out of the method.
                        string ver = GetFileVersion(package);

                        
                        //check add
                        bool match = false;
                        for(int j = 0; j < jArrayData.Count; j++)
                        {
                            JObject json = jArrayData[j] as JObject;
                            
                            if(json.ContainsKey("name"))
                            {   
                                if(((string)json["name"]).Equals(game))
                                {
                                    match = true;
                                    if(!json.ContainsKey("factoryReset"))
                                    {
                                        json.Add("factoryReset",false);
                                        if(!json.ContainsKey("ver"))
                                        {
                                            json.Add("ver",ver);
                                        }
                                        jArrayData[j] = json;
                                    }
                                    
                                    if(!(bool)json["install"])
                                    {
                                        json["install"] = true;
                                        jArrayData[j] = json;
                                    }
                                    break;
                                }
                            }
                        }
                        if(!match)
                        {
                            JObject items = new JObject() 
                            {
                                { "ver",ver },
                                { "package",  package },
                                { "name",game},
                                { "install",true},
                                { "factoryReset",false}
                            };
                            jArrayData.Add(items);
                        }
                            
                    }
                }
                jObjectUserData["item"] = jArrayData;
            }
        
        }
    }

    /// <summary>
    /// Writes the install data encrypted, after making sure the thumbnail folder exists.
    /// </summary>
    private void OnInstallDataSave(string v)
    {
        string installDataPath = @"C:/FentaDor/Fentador/Launcher/thumbnail/thumbnail.bin";
        
        MHFileManager.CreateDirectory("thumbnail");

        Singleton<LibAES256>.Instance.Write(installDataPath,v);
    }
    /// <summary>
    /// Returns the decrypted install data, or null when the file does not exist yet.
    /// </summary>
    private string OnInstallDataLoad()
    {
        string installDataPath = @"C:/FentaDor/Fentador/Launcher/thumbnail/thumbnail.bin";
        if(File.Exists(installDataPath))
        {
            return Singleton<LibAES256>.Instance.Read(installDataPath);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Loads the user install data, or starts an empty "item" array when the file is missing or
    /// unreadable. It then fetches the name map, merges the device's installs, and drops items
    /// whose names are not display names in the map. Last, it builds the install-screen list.
    /// Anything that reads jObjectUserData needs this to finish first.
    /// </summary>
    public IEnumerator OnInstallDataCheck()
    {
        
        //데이터 로드

        yield return null;
        string jsonData = OnInstallDataLoad();
        Debug.Log(jsonData);
        if(jsonData == null)
        {
            jObjectUserData = new JObject();
            jObjectUserData.Add("item",new JArray());
        }
        else
        {
            try{
                jObjectUserData = JObject.Parse(jsonData);
            }
            catch
            {
                jObjectUserData = new JObject();
                jObjectUserData.Add("item",new JArray());
            }
        }
        yield return null;
        yield return null;
        yield return StartCoroutine(GetGameNames());
        yield return null;
        OnGetDeviceInstallData();
        
        // GetGameNames was awaited above and sets the map on its shown paths, so this loop only
        // guards against it still being null.
        while(true)     // 패키지 리스트를 받아줌.
        {
            if(jObjectGameName != null)
            {
                
                break;   
            }
            yield return null;
        }
        SetInstallPackagNameClear();
        yield return null;
        SetInstallPackageStruct();

    }

    /// <summary>
    /// Adds install items that are not in the UI list yet; existing entries are never removed here.
    /// All thumbnails are then destroyed and reloaded from the thumbnail folder.
    /// </summary>
    private void SetInstallPackageStruct()
    {
        JArray jArrayData = jObjectUserData["item"] as JArray;
        if(listPackageInstallInformation.Count > 0)
        {
            for(int i = 0; i < jArrayData.Count; i++)
            {
                string game = ((string)jArrayData[i]["name"]);
                bool listAdd = true;
                for(int j = 0; j< listPackageInstallInformation.Count;j++)
                {
                    if(listPackageInstallInformation[j].name.Equals(game))
                    {
                        listAdd = false;
                        break;
                    }
                }
                if(listAdd){
                    PackageInstallInformation item = new PackageInstallInformation
                    {
                        name = (string)jArrayData[i]["name"],
                        package = (string)jArrayData[i]["package"],
                        install = (bool)jArrayData[i]["install"]
                    };

                    listPackageInstallInformation.Add(item);
                }
            }
        }
        else
        {
            for(int i = 0; i < jArrayData.Count; i++)
            {
                PackageInstallInformation item = new PackageInstallInformation
                {
                    name = (string)jArrayData[i]["name"],
                    package = (string)jArrayData[i]["package"],
                    install = (bool)jArrayData[i]["install"]
                };

                listPackageInstallInformation.Add(item);
            }

        }

        for(int i = 0; i<listPackageInstallInformation.Count;i++)
        {
            // 초기화
            if(listPackageInstallInformation[i].texture != null)
            {
                
                UnityEngine.Object.Destroy(listPackageInstallInformation[i].texture);
            }
            if(listPackageInstallInformation[i].sprite != null)
            {
                UnityEngine.Object.Destroy(listPackageInstallInformation[i].sprite);
            }
            
            
            GetGameThumbnail(listPackageInstallInformation[i].name,false);
        }
    }
    /// <summary>
    /// With remove, the user-data item is deleted, saved and sent, and the install list is rebuilt.
    /// Otherwise the game is uninstalled: it is marked not installed in the data and the UI,
    /// dropped from jArrayList, and its icon, joystick setting and folder are removed. The list is
    /// then rebuilt and sorted by the UI's selected tab.
    /// </summary>
    public void RemoveItem(string name,string package,bool remove = false)
    {
        JArray jArrayData = jObjectUserData["item"] as JArray;
        if(remove)
        {
            for(int i = jArrayData.Count - 1; i >= 0; i--)
            {
                if(((string)jArrayData[i]["name"]).Equals(name))
                {
                    jArrayData.RemoveAt(i);
                    break;
                }
            }
            jObjectUserData["item"] = jArrayData;
            OnInstallDataSave(jObjectUserData.ToString());
            OnSendInstallItem(jArrayData);
            SetInstallPackageStruct();
            return;
        }

        

        for(int i = 0; i < jArrayData.Count; i++)
        {

            if(((string)jArrayData[i]["name"]).Equals(name))
            {
                jArrayData[i]["install"] = false;
                              
                break;        
            }
        }
        for(int i = 0; i<listPackageInstallInformation.Count;i++)
        {
            if(listPackageInstallInformation[i].name.Equals(name))
            {
                listPackageInstallInformation[i].install = false;
                
                break;        
            }
        }

        jObjectUserData["item"] = jArrayData;
        OnInstallDataSave(jObjectUserData.ToString());
        OnSendInstallItem(jArrayData);

        for(int i = jArrayList.Count - 1; i >= 0; i--)
        {
            if(((string)jArrayList[i]["name"]).Equals(name))
            {
                jArrayList.RemoveAt(i);
                break;
            }
        }

        RemoveIcon(name);

        // RemoveItem is a struct, since its fields are set without new.
        RemoveItem item;
        
        item.name = name;
        item.package = package;
        
        #region "For Joystick"
        if(name.CompareTo("JOYSTICK PACKAGE") == 0)
        {
            SingletonA<Config>.Instance.CheckUsingJoystick(false);
        }
        #endregion

        RemovePackage(item,false);
        SetPackageStruct();
        StartCoroutine(SortPackageList(Singleton<LauncherUICommandPost>.Instance.nSelectTabIndex));
         
    }

    /// <summary>
    /// Marks an existing user-data item as installed and asks the server for its download. Names
    /// without an item are ignored, so only games known to the install data can be installed here.
    /// </summary>
    public void InstallItem(string name)
    {
        //설치인지 파일 체크
        bool check = false;
        JArray jArrayData = jObjectUserData["item"] as JArray;

        for(int i = 0; i < jArrayData.Count; i++)
        {
            if(((string)jArrayData[i]["name"]).Equals(name))
            {
                jArrayData[i]["install"] = true;
                check = true;
                break;
            }
        }
        if(!check)
        {
            // 파일이 없을 경우
            return;
        }

    
        StartCoroutine(GetInstallItem(name));

        //------------------------------------
        for(int i = 0; i<listPackageInstallInformation.Count;i++)
        {
            if(listPackageInstallInformation[i].name.Equals(name))
            {
                listPackageInstallInformation[i].install = true;
                
                break;        
            }
        }
        

        jObjectUserData["item"] = jArrayData;
        OnInstallDataSave(jObjectUserData.ToString());
        OnSendInstallItem(jArrayData);
    }

    /// <summary>
    /// Asks the server for one game's URI and fullname and starts GetApkRequest for it as an item
    /// install. A failed request or unreadable reply shows the network error.
    /// </summary>
    public IEnumerator GetInstallItem(string name)
    {
        Debug.LogError("Install item check");
        string _url = string.Format("{0}/smt/device/SMT.GetInstallItem.php",strBaseAddress);  
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_game",name));
        formData.Add(new MultipartFormDataSection("mb_os",LauncherMainScript.strOS));

        using(UnityWebRequest uwr = UnityWebRequest.Post(_url,formData))
        {
            uwr.SendWebRequest();
            while(!uwr.isDone){
                yield return null;
            }
          
             if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("NetworkError");
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                uwr.Dispose();
               
                yield break;
            }
            
            try {
                JObject json = JObject.Parse(uwr.downloadHandler.text);
                StartCoroutine(GetApkRequest(((string)json["uri"]), ((string)json["fullname"]),true));
            } 
            catch
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
            }
            uwr.Dispose();
        }
        Debug.LogError("Install item checked");
    }
    /// <summary>
    /// Waits just over 3 seconds of frame time, then sets install to true for items present in
    /// listPackageInformation and to false for the rest. factoryReset is set to the opposite of
    /// install. The next server reconciliation treats factoryReset true as "install", so packages
    /// lost in the reset are downloaded again.
    /// </summary>
    public IEnumerator FactoryResetInstallPackage()
    {
        float fTime = 0;
        float fCheckTime = 3f;
        
        do{
            yield return null;
            fTime += Time.deltaTime;
        }
        while(fTime <= fCheckTime);

        JArray jArrayData = jObjectUserData["item"] as JArray;

        for(int i = 0; i < jArrayData.Count; i++)
        {
            string game = ((string)jArrayData[i]["name"]);
            bool matchGame = false;
            for(int j = 0; j < listPackageInformation.Count; j++)
            {
                if(game.Equals(listPackageInformation[j].name))
                {
                    matchGame = true;
                    break;
                }
            }

            jArrayData[i]["install"] = matchGame;
            jArrayData[i]["factoryReset"] = !matchGame;

            for(int j = 0; j < listPackageInstallInformation.Count; j++)
            {
                if(game.Equals(listPackageInstallInformation[j].name))
                {
                    listPackageInstallInformation[j].install = matchGame;
                    break;
                }
            }
        }
        jObjectUserData["item"] = jArrayData;
        OnInstallDataSave(jObjectUserData.ToString());
        OnSendInstallItem(jArrayData);
    }
    
    /// <summary>
    /// Sends the install list only while the boot page reports internet. Package paths are removed
    /// first. All whitespace is stripped from the JSON, including spaces inside names, so "TRAINING
    /// II" is sent as "TRAININGII".
    /// </summary>
    private void OnSendInstallItem(JArray jArrayItem)
    {
        if( Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            JArray dataList = new JArray(jArrayItem);
            for(int i = 0; i < dataList.Count; i++)
            {
                JObject tempTable = dataList[i] as JObject;
                tempTable.Remove("package");
                dataList[i] = tempTable;
            }
            JObject temp = new JObject();
            temp.Add("item",dataList);
            string installString = temp.ToString();
            installString = installString.Replace(" ","");
            installString = installString.Replace("\r","");
            installString = installString.Replace("\n","");
            installString = installString.Replace("\t","");

            StartCoroutine(OnInstallDataUpdate(installString));
        }
    }

    public string GetBaseAddress()
    {
        return strBaseAddress;
    }

    /// <summary>
    /// Drops user-data items whose names are not display names in jObjectGameName, then saves and
    /// sends.
    /// </summary>
    private void SetInstallPackagNameClear()
    {
        JArray jArrayData = jObjectUserData["item"] as JArray;
        JEnumerable<JToken> jEnum = jObjectGameName.PropertyValues();
        for(int i = jArrayData.Count - 1; i >= 0; i--)
        {
            
            bool remove = true;
            string name = ((string)jArrayData[i]["name"]);
            for(int j = jObjectGameName.Count-1; j >= 0; j--)
            {
                if(name.Equals(jEnum.ElementAt(j).ToString()))
                {
                    remove = false;
                    break;
                }
            }
            if(remove)
            {
                jArrayData.RemoveAt(i);      
            }
        }
        jObjectUserData["item"] = jArrayData;
        OnInstallDataSave(jObjectUserData.ToString());
        OnSendInstallItem(jArrayData);
    }

    /// <summary>
    /// Android only: asks the helper to go home and quit. It calls nu without a null check.
    /// </summary>
    public void ExitProgram()
    {
        nu.CallStatic<string>("GoToHome");
        nu.CallStatic("AppQuit");
    }

    /// <summary>
    /// Deletes every file left in the launcher temp folder, such as a download that did not finish.
    /// </summary>
    public void CheckFileNotDown()
    {
        string path = @"C:/FentaDor/Fentador/Launcher/temp/";

        if(Directory.Exists(path))
        {
            string[] filenames = Directory.GetFiles(path);
            foreach(string filename in filenames)
            {
                File.Delete(filename);
            }
        }
    }


    # region "USB Updater"
    /// <summary>
    /// True when any logical drive is removable. Only the PC search is used.
    /// </summary>
    public bool USBUpdateCheck()
    {
        return PCUsbSearch();
    }

    private bool PCUsbSearch()
    {
        bool status = false;
        string[] drives = Directory.GetLogicalDrives();
        for(int d = 0; d < drives.Length; d++)
        {
            status = IsRemovableDrive(drives[d]);
            if(status)
            {
                break;
            }
        }
        return status;
    }

    /// <summary>
    /// Treats a drive path containing the USB host mount as a USB stick only when it has at least
    /// one file or folder.
    /// </summary>
    private bool AndroidUsbSearch()
    {
        bool status = false;
        string[] drives = Directory.GetLogicalDrives();
        for (int i = 0; i < drives.Length; i++)
        {
            if (drives[i].Contains(@"/storage/usb3host"))
            {
                string[] folderList = Directory.GetDirectories(drives[i]);
                string[] fileList = Directory.GetFiles(drives[i]);
                if ((folderList.Length != 0) || (fileList.Length != 0))
                {
                    status = true;
                    break;
                }
            }
        }
        return status;
    }
    
    /// <summary>
    /// Gets the version from an update file name by removing the device-type suffix, then
    /// "UpdateFile_" and the dots. Example: type 3 and "UpdateFile_1.2.5_24" give "1.2.5", which is
    /// 125. Any parse failure returns -1. For type 0 a "_32A" file keeps its "A" and returns -1.
    /// </summary>
    private int USBUpdaterGetVersion(string fileName)
    {
        try{
            switch(SingletonA<Config>.Instance.GetValueInt("type"))
            {
                case 0: 
                    fileName = fileName.Replace("_32","");
                    break;
                case 1:
                    fileName = fileName.Replace("_49","");
                    break;
                case 2:
                    fileName = fileName.Replace("_20","");
                    break;
                case 3:
                    fileName = fileName.Replace("_24","");
                    break;
                case 4:
                    fileName = fileName.Replace("_27","");
                    break;
                case 5:
                    fileName = fileName.Replace("_32A","");
                    break;
            }
            
            return int.Parse(fileName.Replace("UpdateFile_","").Replace(".",""));
        }
        catch(Exception){
            return -1;
        }
    }

    /// <summary>
    /// True only when the USB version is strictly higher than Application.version with its dots
    /// removed.
    /// </summary>
    private bool CompareUpdaterVer(int usbLauncherVer)
    {

        if(int.Parse(Application.version.Replace(".","")) < usbLauncherVer)
        {
            return true;
            
        }
        return false;
    }
    
    /// <summary>
    /// Searches every removable drive recursively for files named "UpdateFile_*", and on Android
    /// also drives whose path contains "usb". It yields a frame for each directory. Results go into
    /// the set first, so duplicates are dropped before the list is built.
    /// </summary>
    public IEnumerator USBSearchUpdaterFilesCoroutine()
    {
        updateFilesList = new List<string>();
        updateFilesSet = new HashSet<string>();

        string[] drives = Directory.GetLogicalDrives();
        foreach (string drive in drives)
        {
            if (IsRemovableDrive(drive) || ((Application.platform == RuntimePlatform.Android) && drive.Contains("usb")))
            {
                yield return StartCoroutine(SearchForFilesCoroutine(drive, "UpdateFile_*"));
            }
        }
        updateFilesList = new List<string>(updateFilesSet);
    }   

    /// <summary>
    /// A directory whose files cannot be listed is logged and skipped with all of its subfolders.
    /// The other branches keep searching.
    /// </summary>
    private IEnumerator SearchForFilesCoroutine(string directory, string fileName)
    {
        string[] matchingFiles = null;
        try
        {
            matchingFiles = Directory.GetFiles(directory, fileName);
        }
        catch (Exception e)
        {
            Debug.LogError("Error accessing directory " + directory + ": " + e.Message);
            yield break;
        }

        foreach (string file in matchingFiles)
        {
            updateFilesSet.Add(file);
        }

        string[] subdirectories = Directory.GetDirectories(directory);
        foreach (string subdirectory in subdirectories)
        {
            yield return StartCoroutine(SearchForFilesCoroutine(subdirectory, fileName));
        }
    }


    /// <summary>
    /// Moves the USB file into the launcher temp folder as launcher.zip, so it is no longer on the
    /// stick. File.Move throws if launcher.zip already exists.
    /// </summary>
    private IEnumerator PCUSBUpdate(string file)
    {
        string update_path = @"C:\FentaDor\Fentador\Launcher\temp\launcher.zip";
        File.Move(file,update_path);
        yield return null;
    }

    /// <summary>
    /// Extracts an Android update archive into the temp folder. The first file whose name starts
    /// with "launcher" is renamed to "launcher" plus its extension, unless that name already
    /// exists.
    /// </summary>
    private IEnumerator AndroidUSBUpdate(string file)
    {
        string update_path = @"/storage/emulated/0/ATS/Temp/";
        PackageZip packageZip = new PackageZip();

        packageZip.UnZipFile(file, update_path);
        
        DirectoryInfo folderList = new DirectoryInfo(update_path);
        foreach(FileInfo fileList in folderList.GetFiles())
        {
            if(fileList.Name.StartsWith("launcher"))
            {
                string move_file_name = "launcher" + fileList.Extension;
                string launcher_path = Path.Combine(update_path, move_file_name);
                if(!File.Exists(launcher_path))
                {
                    fileList.MoveTo(launcher_path);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Restarts Windows at once through shutdown /r /t 0.
    /// </summary>
    public void SMTExitAndUpdate()
    {
        Process.Start("shutdown", "/r /t 0");
    }

    private bool IsRemovableDrive(string drive)
    {
        
       return new DriveInfo(drive).DriveType == DriveType.Removable;
    }
    
    private IEnumerator StartUSBUpdate(int updaterVersion)
    {
        
        yield return StartCoroutine(InternetCheck());
        if(internetCheck)
        {
            
            yield return StartCoroutine(GetOnlyLauncherVer());
            // launcherDownloadVer is empty when GetOnlyLauncherVer failed, and then the USB file
            // is offered.
            if(!launcherDownloadVer.Equals("") && int.Parse(launcherDownloadVer.Replace(".","")) > updaterVersion)
            {
                StartCoroutine(GetLauncherVer());
            }
            else
            {
                stringBuilder = new StringBuilder();
                string updateVersTemp = updaterVersion.ToString();
                string updateVer = "";
                for (int index = 0; index < updateVersTemp.Length; index++)
                {
                    updateVer += updateVersTemp[index];
                    if (index < updateVersTemp.Length - 1) updateVer += ".";
                }

                stringBuilder.AppendLine("NEW LAUNCHER HAS BEEN DETECTED");
                stringBuilder.AppendLine("TO PROCEED WITH THE UPDATE, PLEASE CLICK UPDATE BELOW.");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("새로운 런처가 감지되었습니다");
                stringBuilder.AppendLine("업데이트를 진행하시려면 아래의 UPDATE를 눌러주세요");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("LAUNCHER : " + updateVer);
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                Singleton<LauncherUINoticePage>.Instance.StartShow(true);
                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
            }
        }
        else
        {
            stringBuilder = new StringBuilder();
                string updateVersTemp = updaterVersion.ToString();
                string updateVer = "";
                for (int index = 0; index < updateVersTemp.Length; index++)
                {
                    updateVer += updateVersTemp[index];
                    if (index < updateVersTemp.Length - 1) updateVer += ".";
                }

                stringBuilder.AppendLine("NEW LAUNCHER HAS BEEN DETECTED");
                stringBuilder.AppendLine("TO PROCEED WITH THE UPDATE, PLEASE CLICK UPDATE BELOW.");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("새로운 런처가 감지되었습니다");
                stringBuilder.AppendLine("업데이트를 진행하시려면 아래의 UPDATE를 눌러주세요");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("LAUNCHER : " + updateVer);
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                Singleton<LauncherUINoticePage>.Instance.StartShow(true);
                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
            stringBuilder = new StringBuilder();
        }
    }

    /// <summary>
    /// Moves the USB file to the temp folder and shows the result. On success it waits up to 5
    /// seconds, checking every second whether the notice was closed, closes it if needed and
    /// restarts Windows. If the file is gone, only a failure message is shown.
    /// </summary>
    private IEnumerator RunUSBUpdate()
    {
        float time = 0f;
        stringBuilder = new StringBuilder();
        bool take = false;
        
        yield return new WaitForSeconds(0.5f);
        if(File.Exists(updateUSBPath))
        {
            yield return StartCoroutine(PCUSBUpdate(updateUSBPath));   
            stringBuilder.AppendLine("AFTER 5 SECONDS, SMT WILL REBOOT AND THE UPDATE WILL PROCEED.");
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("5초 후 SMT가 재부팅후 업데이트가 진행됩니다.");
            take = true;
            
        }
        else
        {
            stringBuilder.AppendLine("Update failed. Please check the USB connection status.");
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("업데이트를 실패했습니다. USB 연결상태를 확인해주세요.");
            take = false;
        }
        
        // 업데이트 되는 모습
        
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);

        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
        
        stringBuilder = new StringBuilder();

        if(take)
        {
            bool panelClosed = false;
            do{
                if(Singleton<LauncherUINoticePage>.Instance.m_goNoticePanel.gameObject.activeSelf == false)
                {
                    panelClosed = true;
                    break;
                }
                yield return new WaitForSeconds(1f);
                time++;
            }while(time < 5);
            

            if(!panelClosed)
            {
                Singleton<LauncherUINoticePage>.Instance.Close();
            }

            SMTExitAndUpdate();
        }
    }

    /// <summary>
    /// Asks the helper to run the installer app. It calls nu without a null check.
    /// </summary>
    public void UpdateRun()
    {
        // 내부 - 점검프로그램 App 실행
        nu.CallStatic<string>("InstallerRun");
    }
    

    /// <summary>
    /// Callback from the USB update notice. 11 starts the USB update with a "do not close" message,
    /// and 10 ends the USB step without updating.
    /// </summary>
    private void NoticeButtonSelect(int select)
    {
        if(select == 11)
        {
            stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("AN UPDATE IS IN PROGRESS. PLEASE WAIT FOR A MOMENT. DO NOT PRESS THE CLOSE BUTTON");
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("업데이트가 진행중입니다. 잠시만 기다려주세요. CLOSE 버튼을 누르지마세요");

            Singleton<LauncherUINoticePage>.Instance.StartShow(false);

            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
            
            stringBuilder = new StringBuilder();

            GameSettingPage.Instance.bIsUpdateCheck = false;
            StartCoroutine(RunUSBUpdate());
        }
        else if(select == 10)
        {
            bootUSBCheckFinish = true;
            GameSettingPage.Instance.bIsUpdateCheck = false;
        }
    }

    
    
    /// <summary>
    /// Sets internetCheck only when the reply body is exactly "web check ok". Errors, other text
    /// and the 3-second timeout all count as offline.
    /// </summary>
    private IEnumerator InternetCheck()
    {
        string str_Internet_Check = "";
        string strUri = "https://fentador.example/smt/core/SMT.Netcheck.php";

        using (UnityWebRequest www = UnityWebRequest.Get(strUri))
        {
            www.timeout = 3;
            yield return www.SendWebRequest();

            if (!www.isNetworkError && !www.isHttpError)
            {
                str_Internet_Check = www.downloadHandler.text;
            }
        }
        internetCheck = str_Internet_Check == "web check ok";
    }

    /// <summary>
    /// Records only the server's launcher version and icon base, without the URI or notice text
    /// that GetLauncherVer sets. StartUSBUpdate uses it to compare against the USB file.
    /// </summary>
    private IEnumerator GetOnlyLauncherVer()
    { 
        UnityEngine.Debug.Log("Only launcher Get Ver");
        
        string strUri = "";
        if(File.Exists("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll")
        && File.Exists("C:/FentaDor/Fentador/Launcher/Output/warning_32A")){
            strUri = string.Format("{0}/smt/device/test/SMT.LauncherCheckTest.php", strBaseAddress);
        }
        else{
            strUri = string.Format("{0}/smt/device/SMT.LauncherCheck.php", strBaseAddress);
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_os",LauncherMainScript.strOS));

        using(UnityWebRequest uwr = UnityWebRequest.Post(strUri,formData))
        {
            
            uwr.SendWebRequest();
            
             while(!uwr.isDone){
                yield return null;
            }
            
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                uwr.Dispose();
               
                yield break;
            }


            JObject json = JObject.Parse(uwr.downloadHandler.text);
            int strver = int.Parse(((string)json["ver"]).Replace(".",""));
            int appVer = int.Parse(Application.version.Replace(".",""));
            try {
                strIconBaseAddress = json["icon"].ToString();
                launcherDownloadVer = json["ver"].ToString();
            } 
            catch{    
            }
            uwr.Dispose();
        }
    }

    //----------------------------------------------
    // 서버 런쳐 및 USB 런쳐 다운로드 및 업데이트 여기서 처리함.
    public IEnumerator CheckUSB(bool popup = true,bool boot = false)
    {
        // Chooses between a USB update and an online update. It waits for the boot page's network
        // check, then looks for the highest matching update file on removable drives. A USB
        // version newer than the app starts the USB update. Otherwise, with internet, the online
        // check begins. Offline outside the command post the network error is shown; offline
        // inside it, the command post's run flag is cleared.
        int updaterVersion = 0;
        updateUSBPath = "";
        compareResultUSB = false;
        bool usbUpdate = USBUpdateCheck();
        
        yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());

        if (usbUpdate)
        {
            //Get version
            
            yield return StartCoroutine(USBSearchUpdaterFilesCoroutine());
            
            // Returns null when no file fits the device type, and then the version is -1, so the
            // online path is taken.
            updateUSBPath = ReturnHighVersionUSBPath();
            
            if(updateUSBPath != null)
            {
                updaterVersion = USBUpdaterGetVersion(Path.GetFileNameWithoutExtension(updateUSBPath));
            }
            else{
                                
                updaterVersion = -1;
            }
            
            if(updaterVersion != -1)
            {
                compareResultUSB = CompareUpdaterVer(updaterVersion);
            }
        }
        if(!compareResultUSB)
        {
            // The popup and boot flags are stored before GetLauncherVer starts, because
            // LoadThisPackageList(JObject) reads them at the end of the chain.
            if(Singleton<LauncherUIBootPage>.Instance.bIsInternet)
            {
                onlineUpdate = true;
                bIsPopup = popup;
                bIsBoot = boot;
                launcherDownloadVer = "";
                launcherDownloadUri = "";
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);

                if(stringBuilder != null)
                {
                    stringBuilder.Clear();
                }

                UnityEngine.Debug.LogError("Update Check!");
                bootUSBCheckFinish = true;
                StartCoroutine(GetLauncherVer());
            }
            else if(!Singleton<LauncherUIBootPage>.Instance.bIsInternet && LauncherMainScript.eGAME_STATE != GAME_STATE.COMMANDPOST)
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0,null);
                GameSettingPage.Instance.bIsUpdateCheck = false;
            }
            else
            {
                Singleton<LauncherUICommandPost>.Instance.bIsCheckRun = false;
            }
        }
        else // USB가 있을 경우.
        {
            onlineUpdate = false;
            StartCoroutine(StartUSBUpdate(updaterVersion));
        }
    }

    /// <summary>
    /// Keeps the files for this device type and returns the one with the highest version. Type 0
    /// keeps "_32" files but drops any with an "A" after "UpdateFile_", so "_32A" files are
    /// excluded. The version is the first dotted number found in the full path. Example:
    /// "E:\UpdateFile_1.2.4_24.zip" and "E:\UpdateFile_1.2.5_24.zip" give 124 and 125, so the
    /// second is chosen. An empty filtered list or any parse error returns null.
    /// </summary>
    private string ReturnHighVersionUSBPath()
    {
        int type = SingletonA<Config>.Instance.GetValueInt("type");
        List<string> updateFilesClone = updateFilesList.ToList<string>();

        if(updateFilesClone.Count > 0)
        {
            switch(type)
            {
                case 0: 
                    updateFilesList = updateFilesList.Where(file => file.Contains("_32")).ToList<string>();
                    for(int i = updateFilesList.Count - 1; i >= 0; i--)
                    {
                        if(updateFilesList[i].Replace("UpdateFile_","").Contains("A"))
                        {
                            updateFilesList.RemoveAt(i);
                        }
                    }
                    break;
                case 1:
                    updateFilesList = updateFilesList.Where(file => file.Contains("_49")).ToList<string>();
                    for(int i = 0; i < updateFilesList.Count; i++)
                    {
                        updateFilesClone[i] = updateFilesList[i].Replace("_49","");
                    }
                    break;
                case 2:
                    updateFilesList = updateFilesList.Where(file => file.Contains("_20")).ToList<string>();
                    for(int i = 0; i < updateFilesList.Count; i++)
                    {
                        updateFilesClone[i] = updateFilesList[i].Replace("_20","");
                    }
                    break;
                case 3:
                    updateFilesList = updateFilesList.Where(file => file.Contains("_24")).ToList<string>();
                    for(int i = 0; i < updateFilesList.Count; i++)
                    {
                        updateFilesClone[i] = updateFilesList[i].Replace("_24","");
                    }
                    break;
                case 4:
                    updateFilesList = updateFilesList.Where(file => file.Contains("_27")).ToList<string>();
                    for(int i = 0; i < updateFilesList.Count; i++)
                    {
                        updateFilesClone[i] = updateFilesList[i].Replace("_27","");
                    }
                    break;
                case 5:
                    updateFilesList = updateFilesList.Where(file => file.Contains("_32A")).ToList<string>();
                    for(int i = 0; i < updateFilesList.Count; i++)
                    {
                        updateFilesClone[i] = updateFilesList[i].Replace("_32A","");
                    }
                    break;
                default:
                break;
            }
            string newLauncher;
            try{
                List<string> launcherVer = 
                updateFilesList.Select(filename => ExtractVersionFromFilename(filename).Replace(".","")).ToList<string>();
                int highestVer = launcherVer.Select(version => Convert.ToInt32(version)).Max();
                int searchspot = launcherVer.IndexOf( highestVer.ToString());
                newLauncher = updateFilesList[searchspot];
            }
            catch(Exception){
                newLauncher = null;
            }

            return newLauncher;    
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first run of digits followed by one or more ".digits" groups. Example:
    /// "UpdateFile_1.2.5_24" gives "1.2.5". No match returns null, and the caller's Replace then
    /// throws, which gives a null result there.
    /// </summary>
    private string ExtractVersionFromFilename(string filename)
    {
        // 정규표현식을 이용하여 파일명에서 버전 정보 추출
        string pattern = @"\d+(\.\d+)+";
        Match match = Regex.Match(filename, pattern);

        // 추출된 버전 정보 반환
        if (match.Success)
        {
            return match.Value;
        }
        else
        {
            return null;
        }
    }


    //설치되다가 런쳐가 삭제되는 경우 방지
    private void IconMoveATS()
    {
        // Copies the app's icons into a shared folder on Android, creating the folder first.
        // Existing files are overwritten.
        string icon_copy_path = "/storage/emulated/0/Android/data/com.fentador.smt/Icon";
        string ats_icon_path = "/storage/emulated/0/ATS/Icon";

        if(!Directory.Exists(ats_icon_path))
        {
            Directory.CreateDirectory(ats_icon_path);
        }

        foreach (string sourcePath in Directory.GetFiles(icon_copy_path))
        {
            string targetPath = Path.Combine(ats_icon_path, Path.GetFileName(sourcePath));
            File.Copy(sourcePath, targetPath, true);
        }
    }

    /// <summary>
    /// Copies the shared icon folder back into the app's icon folder, overwriting files. It throws
    /// if the shared folder does not exist.
    /// </summary>
    public void GetATSIconFolder()
    {
        string icon_copy_path = "/storage/emulated/0/Android/data/com.fentador.smt/Icon";
        string ats_icon_path = "/storage/emulated/0/ATS/Icon";

        if(!Directory.Exists(icon_copy_path))
        {
            Directory.CreateDirectory(icon_copy_path);
        }

        foreach (string sourcePath in Directory.GetFiles(ats_icon_path))
        {  
            string targetPath = Path.Combine(icon_copy_path, Path.GetFileName(sourcePath));
            File.Copy(sourcePath, targetPath, true);
        }
    }
    #endregion


    #region "Server Update"
    /// <summary>
    /// Starts an online update check directly, with the same setup as CheckUSB's online branch but
    /// no USB or network check first.
    /// </summary>
    public void ServerUpdateCheck(bool popup = true, bool boot = false)
    {
        bIsPopup = popup;
        bIsBoot = boot;
        launcherDownloadVer = "";
        launcherDownloadUri = "";   
        Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);

        if(stringBuilder != null)
        {
            stringBuilder.Clear();
        }

        UnityEngine.Debug.LogError("Update Check!");
        StartCoroutine(GetLauncherVer());
    }
    
    /// <summary>
    /// USB-only update check. If no removable drive is found or no file is newer than the app, an
    /// error message is shown and nothing is updated. A newer file starts the USB update.
    /// </summary>
    public IEnumerator USBUpdateCheck_Test()
    {
        int updaterVersion = 0;
        updateUSBPath = "";
        compareResultUSB = false;
        bool usbUpdate = USBUpdateCheck();
        if (usbUpdate)
        {
            yield return StartCoroutine(USBSearchUpdaterFilesCoroutine());
            if(updateFilesList.Count == 0)
            {
                compareResultUSB = false;
            }
            else{
                updateUSBPath = ReturnHighVersionUSBPath();

                if(updateUSBPath != null)
                {
                    updaterVersion = USBUpdaterGetVersion(Path.GetFileNameWithoutExtension(updateUSBPath));
                }
                else{
                    updaterVersion = -1;
                }
                
                if(updaterVersion != -1)
                {
                    compareResultUSB = CompareUpdaterVer(updaterVersion);
                }
            }
            
        }
        else if(!usbUpdate)
        {
            Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(
            errorType : 4,
            text : "USB not recognized. Please reconnect the USB.\r\n\r\n\r\nUSB가 인식되지 않았습니다. USB를 다시 연결해주세요."
            );
            GameSettingPage.Instance.bIsUpdateCheck = false;
        }

        if(compareResultUSB)
        {
            GameSettingPage.Instance.bIsUpdateCheck = false;
            StartCoroutine(StartUSBUpdate(updaterVersion));
        }
        else if(!compareResultUSB)
        {
            if(usbUpdate)
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(
                errorType : 4,
                text : "There are no update files. Please check the file.\r\n\r\n\r\n업데이트 파일이 없습니다. 파일을 확인해주세요."
                );
                GameSettingPage.Instance.bIsUpdateCheck = false;
            }
        }
        
    }

    #endregion


    #region "FentaDor - FactoryReset"
    public void FactoryResetRun()
    {
        // Android only: asks the helper to run its factory reset and quit. It calls nu without a
        // null check.
        nu.CallStatic<string>("FactoryResetRun");
        nu.CallStatic("AppQuit");
    }

    /// <summary>
    /// Replaces _listPackageIndex with the factory-reset filter's list before reading it. Later
    /// calls that use the index list see this list until GetInstallPackageIndex runs again.
    /// </summary>
    public List<JObject> GetContentsInfo()
    {
        GetFactoryResetVer();
        return GetInstallContents();
    }

    /// <summary>
    /// Parses the helper's info for each index. It returns null without the helper class.
    /// </summary>
    private List<JObject> GetInstallContents()
    {
        if(nu != null)
        {
            listGameName = new List<JObject>();
            for(int i = 0; i < _listPackageIndex.Length; i++)
            {
                JObject temp = JObject.Parse(nu.CallStatic<string>("GetAPPInfo", _listPackageIndex[i]));
                listGameName.Add(temp);
            }
            return listGameName;
        }
        return null;
    }

    private void GetFactoryResetVer()
    {
        Debug.Log("GetInstallPackageIndex Loop");
        if (nu != null)
        {
            _listPackageIndex = nu.CallStatic<int[]>("GetList", "fentador.FactoryReset");              // _listPackageIndex 안드로이드 인덱스 번호를 가져옴.
        }
    }

    private List<JObject> listGameName = new List<JObject>();
    #endregion
    
    private string[] Deafault5GamesName = new string[]
    {
        "ZEROING", 
        "TARGET",
        "FLIPFLOP",
        "TRAINING II(SLAVE)",
        "TRAINING II(MASTER)"
    };
    //-------------------------------------------------
    // ATS CS SETTING
    //-------------------------------------------------
    public void InstallAPk(string filePath)
    {
        // These APK methods call the helper without checking nu, so they work only on Android
        // after StartA has run.
        nu.CallStatic<string>("InstallAPK", filePath);
    }
    #region Actual Resource
    public void InstallAPk_Thread(string filePath)
    {
        nu.CallStatic("InstallAPK_Thread", filePath);
    }
    #endregion
    public void DeleteApk(string value)
    {
        nu.CallStatic("DeleteApk", value);
    }
    
}
