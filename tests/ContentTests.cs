using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Cabinet;

// The launcher's contents as the README starts it, against the server stand-in that run.sh starts
// on 127.0.0.1 (its requests go to server.log in the run folder), with the factory's contents in
// Games (ZEROING, TARGET, TRAINING II(MASTER) and (SLAVE)) unless a test installs others first.
// The cabinet is unregistered. Screen points: command post rows from 540,380 every 165, notice
// banner 470,100, settings icon 980,100; settings: ONLINE UPDATE 300,400, CONTENT MANAGEMENT
// 780,540, CP 780,1660; content manager BACK 540,1760; long notice UPDATE 330,1540.
[Collection("in-process engine")]
public class ContentTests
{
    /// <summary>
    /// The tests always join these onto RunDir, so the launcher's folders are looked for inside the
    /// run folder.
    /// </summary>
    const string Launcher = "C:/FentaDor/Fentador/Launcher/";
    const string Games = "C:/FentaDor/Fentador/Games";
    const string ToCommandPost = "wait 17\nboard key S\nwait 2\n";           // the boot, AGREE on the notices
    /// <summary>
    /// Builds on ToCommandPost, then touches the settings icon and CONTENT MANAGEMENT, with a wait
    /// for each panel to open.
    /// </summary>
    const string ToContentManager = ToCommandPost + "board touch 980 100\nwait 0.5\nboard touch 780 540\nwait 1\n";

    /// <summary>
    /// This hides Cabinet.Online inside this class. With no names it skips Install, so the run
    /// keeps the factory contents.
    /// </summary>
    static Cabinet Online(params string[] installed)
    {
        var c = Cabinet.Online();
        if (installed.Length > 0)
            Install(c, installed);
        return c;
    }

    // contents in Games (NAME or NAME=VER), written by the server stand-in as the launcher installs them
    static void Install(Cabinet c, params string[] names)
    {
        // Each name goes to the script as its own argument, for example Install(c, "TRAINING2M"),
        // which the launcher then lists as TRAINING II(MASTER).
        string args = $"\"{Path.Combine(Cabinet.Root, "stubs/server/server.py")}\" --install \"{Path.Combine(c.RunDir, Games)}\" {string.Join(" ", names)}";
        // WaitForExit holds the test until the script has written the contents, so the next Run
        // already finds them.
        using (var p = Process.Start(new ProcessStartInfo("python3", args) { UseShellExecute = false }))
            p.WaitForExit();
    }

    /// <summary>
    /// server.log builds up over every run on the same Cabinet, so any count taken from it covers
    /// all the runs made so far.
    /// </summary>
    static string Log(Cabinet c) => c.ReadFile("server.log");

    /// <summary>
    /// Takes every Name Text label in print order, so it serves both the command post rows and the
    /// content manager rows.
    /// </summary>
    static string[] Rows(string screen) =>
        Regex.Matches(screen, "Name Text \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

    // the names in the launcher's encrypted package list (package.bin)
    static string[] Packages(Cabinet c) =>
        JObject.Parse(c.ReadEncrypted(Launcher + "Output/package.bin"))["valtelix"].Select(p => (string)p["name"]).ToArray();

    // ------------------------------------------------------------------ the jobs

    [Fact]
    public void Sensor_maths_is_unzipped_from_Resources_offline_then_updated_from_the_server_then_left_alone()
    {
        var c = Offline();
        string ver = Launcher + "Output/Sensor_dll/DllVer.txt";
        c.Run("launcher", "wait 2\nquit\n");
        Assert.Equal("2.0.0.4", c.ReadFile(ver));
        // The 50 KiB floor checks that a real dll was unpacked, not an empty file.
        Assert.True(new FileInfo(Path.Combine(c.RunDir, Launcher + "Output/Sensor_dll/NewMath.dll")).Length >= 50 * 1024);
        Assert.Contains("[log] NewMath config: {", c.Output);
        c.Env["UNITY_WEB_HOST"] = "";
        c.Run("launcher", "wait 2\nquit\n");
        Assert.Equal("2.0.1.0", c.ReadFile(ver));
        Assert.Contains("[log] NewMath config: {", c.Output);
        c.Run("launcher", "wait 2\nquit\n");
        Assert.Equal(2, Count(Log(c), "GET /smt/core/NewmathDllVer.php"));
        Assert.Equal(1, Count(Log(c), "GET /smt/core/NewMath_2.0.1.0.zip"));
        Assert.False(File.Exists(Path.Combine(c.RunDir, Launcher + "Output/Sensor_dll/NewMath.zip")));
    }

    [Fact]
    public void Boot_lists_the_contents_in_Games_by_their_names_new_ones_first_online_and_offline()
    {
        var c = Online("AIMING", "FLIPFLOP");
        c.Run("launcher", ToCommandPost + "show\nquit\n");
        Assert.Equal(new[] { "AIMING", "FLIPFLOP" }, Rows(c.Screens[0]));
        Assert.Contains("POST /smt/device/SMT.GetPackages.php", Log(c));
        // OrderBy makes the check independent of the order package.bin stores the names in.
        Assert.Equal(new[] { "AIMING", "FLIPFLOP" }, Packages(c).OrderBy(n => n));

        // offline: the name list saved from the server, the icons cached; a content installed since is new
        Install(c, "TRAINING2M");
        c.Env["UNITY_WEB_HOST"] = OfflineHost;
        // The two LeftArrow presses switch to the A-Z tab, where rows are sorted by name.
        c.Run("launcher", ToCommandPost + "show\nkey LeftArrow\nkey LeftArrow\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Equal("TRAINING II(MASTER)", Rows(s[0])[0]);   // (the others follow by name)
        Assert.Equal(3, Rows(s[0]).Length);
        Assert.Contains("A-Z Tab Image", s[1]);
        Assert.Equal(new[] { "AIMING", "FLIPFLOP", "TRAINING II(MASTER)" }, Rows(s[1]));
        // a cached icon is a picture read from its file (no name); the new one's is the bundled fallback
        Assert.Contains("Thumbnail Image [] @140,380", s[1]);
        Assert.Contains("Thumbnail Image [] @140,545", s[1]);
        Assert.Contains("Thumbnail Image [TRAINING II(MASTER) NET] @140,710", s[1]);
    }

    [Fact]
    public void Online_update_offers_a_newer_launcher_and_downloads_it_else_says_the_cabinet_is_not_registered()
    {
        // Touches the settings icon, then ONLINE UPDATE, and waits 3 s for the check before the
        // first show.
        const string Update = ToCommandPost + "board touch 980 100\nwait 0.5\nboard touch 300 400\nwait 3\nshow\n";
        var c = Online();
        // 0.9.0 is below the server's 1.0.0, so an update is offered; the later run at 1.0.0 gets
        // none.
        c.Env["UNITY_APP_VERSION"] = "0.9.0";
        // 330,1540 is UPDATE on the long notice, which starts the download.
        c.Run("launcher", Update + "board touch 330 1540\nwait 1\nshow\nquit\n");
        var s = c.Screens;
        // The backslash-n pairs are matched literally, because quoted screen text prints its line
        // breaks escaped.
        Assert.Contains("UPDATE LIST</color>\\nLAUNCHER VER 1.0.0\\n\"", s[0]);
        Assert.Contains("Info Text \"DOWNLOAD COMPLETE.\\nTHE UPDATE WILL PROCEED ON THE NEXT BOOT.\"", s[1]);
        Assert.Contains("Download Percent Text \"100 %\"", s[1]);
        Assert.Contains("GET /smt/launcher/launcher_1.0.0.zip", Log(c));
        Assert.True(File.Exists(Path.Combine(c.RunDir, Launcher + "temp/launcher.zip")));

        c.Env["UNITY_APP_VERSION"] = "1.0.0";
        c.Run("launcher", Update + "quit\n");
        Assert.Contains("Short InfoText \"PRODUCT REGISTRATION AT ", c.Screens[0]);
        Assert.DoesNotContain("LAUNCHER VER", c.Screens[0]);
    }

    [Fact]
    public void Banner_scrolls_the_server_notice_and_S_opens_its_pictures_to_browse_and_Back_returns()
    {
        var c = Online();
        // Screens in order: s[0] after the boot, s[1] after the banner touch, s[2] after S, s[3]
        // after L and S, s[4] after R, R and S.
        c.Run("launcher", ToCommandPost + "show\nboard touch 470 100\nwait 2\nshow\nboard key S\nwait 0.5\nshow\n" +
                          "board key L\nboard key S\nwait 0.5\nshow\nboard key R\nboard key R\nboard key S\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("TXT_Content \"WELCOME TO THE SHOOTING RANGE. (STAND-IN SERVER NOTICE)          THIS NOTICE", s[0]);
        Assert.Contains("Content_RAWIMG [Notice0]", s[1]);
        Assert.Matches("Left_TXT \"1\".*\\n.*Right_TXT \"3\"", s[1]);
        Assert.Contains("Content_RAWIMG [Notice1]", s[2]);
        Assert.Contains("Left_TXT \"2\"", s[2]);
        Assert.Contains("Content_RAWIMG [Notice0]", s[3]);
        Assert.Contains("CommandPostUIPanel", s[4]);
        Assert.DoesNotContain("AnnouncementUIPanel", s[4]);
        // The third picture is requested even though the screens only reach Notice1.
        Assert.Contains("GET /smt/notice/Notice2.png", Log(c));
    }

    // The manager's rows come in the order the Games folder lists: the test takes the first row.
    [Fact]
    public void Content_manager_removes_a_content_and_installs_it_again_reporting_each_and_Back_returns()
    {
        var c = Online();
        // The 9 s wait lets the removal finish before the second show.
        c.Run("launcher", ToContentManager + "show\nboard key S\nwait 0.5\nboard key S\nwait 9\nshow\nquit\n");
        var s = c.Screens;
        string name = Rows(s[0])[0];
        // Four rows are the four factory contents; removing the first leaves three folders in
        // Games.
        Assert.Equal(4, Rows(s[0]).Length);
        Assert.Contains("State Text \"INSTALLED\"", s[0]);
        Assert.Matches("Thumbnail Image \\[[^\\]]*\\] @140,432", s[0]);
        Assert.Matches($"Name Text \"{Regex.Escape(name)}\" .*\\n.*State Text \"NOT INSTALLED\"", s[1]);
        Assert.Equal(3, Directory.GetDirectories(Path.Combine(c.RunDir, Games)).Length);
        Assert.DoesNotContain(name, Packages(c));
        Assert.False(File.Exists(Path.Combine(c.RunDir, Launcher + $"Icon/{name}.png")));
        // (the data sent to InstallCheck loses the spaces of the names)
        Assert.Contains($"\"name\":\"{name.Replace(" ", "")}\",\"install\":false", Log(c));

        // This second run starts from the removed state the first run left in the run folder, so
        // the same first row is installed again.
        c.Run("launcher", ToContentManager + "show\nboard key S\nwait 0.5\nboard key S\nwait 10\nshow\n" +
                          "board touch 540 1760\nwait 0.5\nshow\nquit\n");
        s = c.Screens;
        Assert.Matches($"Name Text \"{Regex.Escape(name)}\" .*\\n.*State Text \"NOT INSTALLED\"", s[0]);
        Assert.Matches($"Name Text \"{Regex.Escape(name)}\" .*\\n.*State Text \"INSTALLED\"", s[1]);
        Assert.Contains($"POST /smt/device/SMT.GetInstallItem.php mb_game={name} ", Log(c));
        Assert.Matches("GET /smt/contents/\\w+_[0-9.]+\\.zip", Log(c));
        Assert.Equal(4, Directory.GetDirectories(Path.Combine(c.RunDir, Games)).Length);
        Assert.Contains(name, Packages(c));
        Assert.True(File.Exists(Path.Combine(c.RunDir, Launcher + $"Icon/{name}.png")));
        Assert.Empty(Directory.GetFiles(Path.Combine(c.RunDir, Launcher + "temp"), "*.zip"));
        // Taking the log from the last GetInstallItem onward makes this match the reinstall only,
        // not the first run's install:false.
        Assert.Contains($"\"name\":\"{name.Replace(" ", "")}\",\"install\":true", Log(c).Substring(Log(c).LastIndexOf("GetInstallItem")));
        // s[2] follows the BACK touch at 540,1760, which returns to the settings panel.
        Assert.Contains("Setting Panel", s[2]);
        Assert.DoesNotContain("PackageManagerUIPanel", s[2]);
    }

    [Fact]
    public void Network_pair_opens_its_master_slave_page_where_U_D_choose_a_side_S_runs_it_and_Back_returns()
    {
        var c = Online();
        // 540,545 is the second command post row (380 + 165), where the network pair sits.
        c.Run("launcher", ToCommandPost + "board touch 540 545\nwait 0.5\nshow\nboard key D\nshow\nboard key U\nshow\n" +
                          "board key D\nboard key D\nboard key S\nwait 0.5\nshow\nboard touch 540 545\nwait 0.5\nboard key D\nboard key S\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Matches("Title Image \\[[^\\]]*\\] @540,360", s[0]);
        // Mater is the screen's own object name and is matched as it stands.
        Assert.Matches("Mater Image \\[[^\\]]*\\] @290,960\\n\\s+Mater Select Image", s[0]);
        Assert.Matches("Slave Image \\[[^\\]]*\\] @790,960\\n", s[0]);
        Assert.Contains("Slave Select Image", s[1]);
        Assert.DoesNotContain("Mater Select Image", s[1]);
        Assert.Contains("Mater Select Image", s[2]);
        Assert.Contains("CommandPostUIPanel", s[3]);
        Assert.DoesNotContain("Network Packages", s[3]);
        // the slave build is a base content: its start goes on (and fails here, see DESIGN.md)
        Assert.Contains("Package Run Check Image", s[4]);
        Assert.DoesNotContain("NOT REGISTERED", s[4]);
    }

    // ------------------------------------------------------------------ the rules they rest on

    [Fact]
    public void Sensor_maths_versions_compare_part_by_part_and_only_a_newer_one_replaces_the_copy()
    {
        var go = new GameObject("versions");
        // The GameObject is inactive, so AddComponent does not run Awake and the launcher does not
        // start.
        go.SetActive(false);   // no Awake: only its rules are used
        var main = go.AddComponent<LauncherMainScript>();
        // Looks up a private instance method by name, so renaming that method breaks the test at
        // Invoke.
        object Call(string method, params object[] args) =>
            typeof(LauncherMainScript).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, args);
        // True means the cloud version would replace the local copy.
        bool Replaces(string local, string cloud) => (bool)Call("CompareVersion", new Version(local), new Version(cloud));
        Assert.True(Replaces("2.0.0.4", "2.0.1.0"));
        // Shows the compare is numeric part by part: in the fourth part 10 beats 9, which a string
        // compare would not give.
        Assert.True(Replaces("2.0.0.9", "2.0.0.10"));
        Assert.False(Replaces("2.0.1.0", "2.0.1.0"));
        Assert.False(Replaces("2.0.1.0", "2.0.0.4"));
        Assert.Equal(new Version("2.0.0.4"), Call("GetVersionFromResources"));
    }

    [Fact]
    public void Only_a_content_of_the_base_list_starts_another_gets_the_not_registered_notice()
    {
        var c = Online("TARGET", "SNIPER");
        // Written encrypted before the run, so the launcher reads SNIPER MISSION from ats.bin at
        // boot.
        c.WriteEncrypted(Launcher + "Output/ats.bin", "{\"checkpackage\":[{\"name\":\"SNIPER MISSION\"}]}");
        // SNIPER MISSION is touched first at 380. S then closes its notice before TARGET at 545 is
        // touched.
        c.Run("launcher", ToCommandPost + "show\nboard touch 540 380\nwait 0.5\nshow\nboard key S\nwait 0.5\nboard touch 540 545\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Equal(new[] { "SNIPER MISSION", "TARGET" }, Rows(s[0]));
        Assert.Contains("Short InfoText \"CONTENT CANNOT BE RUN.\\n(THIS CONTENT IS NOT REGISTERED.)\"", s[1]);
        Assert.DoesNotContain("Package Run Check Image", s[1]);
        Assert.Contains("Package Run Check Image", s[2]);
        Assert.DoesNotContain("NoticeUIPanel", s[2]);
    }

    [Fact]
    public void A_favourite_is_kept_in_the_encrypted_package_list_across_starts_and_leads_the_Favorites_tab()
    {
        var c = Online();
        // Two D presses reach the third row; M marks it, and the package.bin check shows that row
        // is ZEROING.
        c.Run("launcher", ToCommandPost + "board key D\nboard key D\nboard key M\nwait 0.5\nquit\n");
        string file = Path.Combine(c.RunDir, Launcher + "Output/package.bin");
        // The key is missing from the raw bytes, which shows the list is stored encrypted.
        Assert.DoesNotContain("valtelix", File.ReadAllText(file));
        Assert.True((bool)JObject.Parse(Aes.Read(file))["valtelix"].Single(p => (string)p["name"] == "ZEROING")["book"]);

        // Three LeftArrow presses with short waits reach the Favorites tab.
        c.Run("launcher", ToCommandPost + "show\nkey LeftArrow\nwait 0.3\nkey LeftArrow\nwait 0.3\nkey LeftArrow\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Equal(new[] { "TARGET", "TRAINING II(MASTER)", "ZEROING" }, Rows(s[0]));
        Assert.Matches("Name Text \"ZEROING\" .*\\n.*Bookmark Image \\[Bookmark_On_Icon\\]", s[0]);
        Assert.Contains("Favorites Tab Image", s[1]);
        // The favourite leads; the other two keep their order from the first tab.
        Assert.Equal(new[] { "ZEROING", "TARGET", "TRAINING II(MASTER)" }, Rows(s[1]));
    }

    [Fact]
    public void Icons_are_asked_for_with_underscores_and_kept_under_their_names_a_network_pair_with_its_title_and_network_pictures()
    {
        var c = Online("TRAINING2M", "TRAINING2S");
        // 17 s covers the boot, when the icons are fetched, so no further input is needed.
        c.Run("launcher", "wait 17\nquit\n");
        string log = Log(c);
        // Requests put underscores where the names have spaces, while the saved files below keep
        // the spaces.
        foreach (string icon in new[] { "TRAINING_II(MASTER)_NET", "TRAINING_II(SLAVE)_NET", "TRAINING_II_Title", "TRAINING_II_Network",
                                        "thumbnail/TRAINING_II(MASTER)", "thumbnail/TRAINING_II(SLAVE)" })
            Assert.Contains($"GET /img/apkicons/{icon}.png\n", log);
        foreach (string file in new[] { "Icon/TRAINING II(MASTER) NET", "Icon/TRAINING II(SLAVE) NET", "Icon/TRAINING II Title", "Icon/TRAINING II Network",
                                        "thumbnail/TRAINING II(MASTER)", "thumbnail/TRAINING II(SLAVE)" })
            Assert.True(File.Exists(Path.Combine(c.RunDir, Launcher + file + ".png")), file);
        Assert.DoesNotContain("Thumbnail Load error", c.Output);
    }
}
