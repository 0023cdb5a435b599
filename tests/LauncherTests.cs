/*
 * Drives the launcher end to end through the Cabinet helper. Each test builds an offline or online
 * cabinet, seeds files such as config.json or the encrypted package.bin and ats.bin, and runs a
 * script of waits, keys, board keys, touches and show commands. It then checks the captured
 * Screens, the Sounds in the order they played, and the console Output. Screens holds one text
 * dump per show, so s[i] is the i-th show of that run. The nested Parts class tests the pieces
 * underneath in-process: ATSConfig, the Aes file helper and PackageZip.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using Xunit;
using static Cabinet;

// The launcher (start: LauncherMainScript) as the README starts it, with the board stand-in and no
// network (UNITY_WEB_HOST names a port nothing listens on) unless a test says otherwise. The boot
// takes about 16.5 s; the safety notices then change every 2 s.
// Screen points: notices < 140,1700  AGREE 540,1700  > 940,1700; command post: notice banner
// 470,100, settings icon 980,100, rows from 540,380 every 165; settings: CP 780,1660, SENSOR CHECK
// 300,1490; serial number: SKIP 855,1680.
[Collection("in-process engine")]
public class LauncherTests
{
    /// <summary>
    /// Folder the launcher keeps its settings file and encrypted state files in; tests write and
    /// read there through the cabinet.
    /// </summary>
    const string Drive = "C:/FentaDor/Fentador/Launcher/Output/";

    // contents the cabinet has installed (package.bin), named as the base contents are
    static void Installed(Cabinet c, params string[] names)
    {
        var list = new JArray(names.Select(n => new JObject { { "name", n }, { "package", $"C:\\FentaDor\\FentaDor\\Games\\{n}\\{n}\\{n}.exe" },
                                                              { "ver", "1.0.0.0" }, { "book", false }, { "new", false } }));
        // package.bin is stored encrypted, so it is written through WriteEncrypted rather than as
        // plain text.
        c.WriteEncrypted(Drive + "package.bin", new JObject { { "valtelix", list } }.ToString());
    }

    /// <summary>
    /// Pulls the fill fraction out of the first Line Image entry of a screen dump, so "(fill 0.25)"
    /// gives 0.25. The invariant culture keeps the dot as the decimal separator. A dump with no
    /// such entry leaves the match empty, and Parse then throws.
    /// </summary>
    static float Fill(string screen) => float.Parse(Regex.Match(screen, @"Line Image \S+ \(fill ([0-9.]+)\)").Groups[1].Value, CultureInfo.InvariantCulture);

    [Fact]
    public void Boot_shows_the_version_and_inch_title_fills_its_line_asks_the_board_and_offline_goes_to_the_notices()
    {
        var c = Offline();
        // With type set to 1, the boot is expected to show the Opening_Title_50 image.
        c.WriteFile(Drive + "config.json", "{\"type\":1}");
        // Shows come at 1 s, 5 s and 18 s: the line is empty at first, partly filled at 5 s, and
        // the boot has ended by 18 s.
        c.Run("launcher", "wait 1\nshow\nwait 4\nshow\nwait 13\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Inch Image [Opening_Title_50]", s[0]);
        Assert.Equal(0f, Fill(s[0]));
        Assert.Contains("Ver Text \"VER : 1.0.0\"", s[1]);
        // At 5 s the fill lies between 0.1 and 0.3, so the line fills gradually rather than at
        // once.
        Assert.InRange(Fill(s[1]), 0.1f, 0.3f);
        Assert.Contains("WarningPanel", s[2]);
        Assert.Contains("4 In progress", s[2]);   // unregistered: the long cycle
        Assert.DoesNotContain("BootPanel", s[2]);
        Assert.Equal("Opening_BGM", c.Sounds[0]);
        // The launcher is expected to send both Q and S to the board during the boot.
        Assert.Contains("[board] <- Q", c.Output);
        Assert.Contains("[board] <- S", c.Output);
    }

    [Fact]
    public void Notices_change_every_2s_L_and_R_browse_and_stop_them_and_S_goes_on_a_second_later()
    {
        var c = Offline();
        // Notice 0 shows from 18 s, and 2 s later the cycle has moved to notice 1. LeftArrow goes
        // back to notice 0 and stops the cycle, so it is still 0 three seconds later. RightArrow
        // and board key R then step twice, to notice 2.
        c.Run("launcher", "wait 18\nshow\nwait 2\nshow\nkey LeftArrow\nwait 3\nshow\nkey RightArrow\nboard key R\nshow\n" +
                          "board key S\nwait 0.5\nshow\nwait 1\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Warning_0 [Warning_0]", s[0]);
        Assert.Contains("Progress_1 [Warning_Selected]", s[0]);
        Assert.Contains("Warning_1 [Warning_1]", s[1]);
        Assert.Contains("Warning_0 [Warning_0]", s[2]);
        Assert.Contains("Warning_2 [Warning_2]", s[3]);
        // Progress indicator 3 is selected while notice 2 shows, as indicator 1 was for notice 0,
        // so the progress index runs one above the notice index.
        Assert.Contains("Progress_3 [Warning_Selected]", s[3]);
        // Half a second after S the notices still show; the command post appears only after the
        // full second.
        Assert.Contains("WarningPanel", s[4]);
        Assert.Contains("CommandPostUIPanel", s[5]);
        Assert.DoesNotContain("WarningPanel", s[5]);
        Assert.Equal(new[] { "Opening_BGM", "Next", "Next", "Next", "Next", "Button", "CommandPost_BGM" }, c.Sounds);
    }

    [Fact]
    public void Command_post_focus_goes_to_the_settings_and_back_and_up_to_the_last_row_offline_and_SLR_powers_off()
    {
        var c = Offline();
        Installed(c, "ZEROING", "AIMING");
        // Touching AGREE at 540,1700 leads to the command post. UpArrow from the first row moves
        // the focus onto the settings icon, and Return opens the settings. CP at 780,1660 returns
        // to the command post, where UpArrow then lands on the last row.
        c.Run("launcher", "wait 17\nboard touch 540 1700\nwait 1.5\nshow\nkey UpArrow\nshow\nkey Return\nwait 0.5\nshow\n" +
                          "board touch 780 1660\nwait 0.5\nshow\nkey UpArrow\nshow\n" +
                          "key LeftShift+LeftAlt+LeftControl\nwait 1\necho not reached\n");
        var s = c.Screens;
        Assert.Contains("Notice_SelectImg", s[0]);
        Assert.Contains("TXT_Content \"INTERNET CONNECTION IS REQUIRED.", s[0]);
        Assert.Contains("Favorites Tab Image", s[0]);
        Assert.Contains("Setting Image [Setting_Icon] {#BFFF55}", s[1]);
        Assert.DoesNotContain("Notice_SelectImg", s[1]);
        Assert.Contains("Setting Panel", s[2]);
        Assert.Contains("Text \"PRODUCT REGISTRATION\"", s[2]);
        Assert.DoesNotContain("CommandPostUIPanel", s[2]);
        Assert.Contains("CommandPostUIPanel", s[3]);
        Assert.DoesNotContain("Setting Panel", s[3]);
        Assert.Contains("On [Tab_On]", s[4]);
        // Rows start at y 380 and step 165, so the fourth row sits at 380 + 3 × 165 = 875.
        Assert.Contains("Select Image [Item_Select] @540,875", s[4]);   // 4th row: AIMING + the 3 factory rows
        // Pressing LeftShift, LeftAlt and LeftControl together is expected to issue the shutdown
        // command and end the run before the echo.
        Assert.Contains("[shutdown] /s /t 0", c.Output);
        Assert.DoesNotContain("not reached", c.Output);
    }

    [Fact]
    public void Tabs_wrap_both_ways_also_with_no_content_installed()
    {
        var c = Offline();
        c.WriteFile("C:/FentaDor/Fentador/Games/OTHER/readme.txt", "");   // no content: the list is empty
        c.Run("launcher", "wait 17\nboard key S\nwait 1.5\n" + string.Concat(Enumerable.Repeat("key RightArrow\nshow\n", 3)) +
                          string.Concat(Enumerable.Repeat("board key L\nwait 0.1\nshow\n", 3)) + "quit\n");
        // Takes the word before "Tab Image" in each dump, which is the name of the tab shown at
        // that moment.
        string[] tabs = c.Screens.Select(x => Regex.Match(x, @"(\S+) Tab Image").Groups[1].Value).ToArray();
        // RightArrow goes Favorites, A-Z, Recent, Favorites, and board L walks back the other way,
        // so each direction wraps past its end even with an empty list.
        Assert.Equal(new[] { "A-Z", "Recent", "Favorites", "Recent", "A-Z", "Favorites" }, tabs);
        Assert.DoesNotContain("OutOfRange", c.Output);
    }

    [Fact]
    public void Focus_lost_turns_the_board_off_and_clicks_and_regained_closes_the_master_slave_page()
    {
        var c = Offline();
        // the factory's contents: TARGET, TRAINING II(MASTER) (its SLAVE hidden), ZEROING
        c.Run("launcher", "wait 17\nboard key S\nwait 1.5\nkey DownArrow\nkey DownArrow\nkey Return\nwait 0.5\nshow\nfocus off\nboard key D\nwait 0.5\nshow\n" +
                          "focus on\nwait 0.2\nshow\nboard key D\nboard key D\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Mater Image [TRAINING II(MASTER) NET]", s[0]);
        Assert.Contains("[user32] mouse_event(0x8002, 0, 0, 0, 0)", c.Output);
        Assert.Contains("Mater Select Image", s[1]);
        Assert.DoesNotContain("Slave Select Image", s[1]);
        Assert.Contains("CommandPostUIPanel", s[2]);
        Assert.DoesNotContain("Network Packages", s[2]);
        Assert.Contains("Setting Image [Setting_Icon] {#BFFF55}", s[3]);
    }

    [Fact]
    public void Ctrl_and_M_mark_a_favourite_and_Alt_Ctrl_leaves_the_sensor_check()
    {
        var c = Offline();
        Installed(c, "ZEROING");
        // DownArrow and then LeftControl mark the focused row a favourite, and board key M clears
        // the mark again. Two UpArrows and Return reach the settings, and 300,1490 opens the
        // sensor check, which Alt+Ctrl leaves.
        c.Run("launcher", "wait 17\nboard key S\nwait 1.5\nkey DownArrow\nkey LeftControl\nshow\nboard key M\nshow\n" +
                          "key UpArrow\nkey UpArrow\nkey Return\nwait 0.5\nboard touch 300 1490\nwait 0.5\nshow\nkey LeftAlt+LeftControl\nwait 0.2\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Bookmark Image [Bookmark_On_Icon]", s[0]);
        Assert.Contains("Bookmark Image [Bookmark_Off_Icon]", s[1]);
        Assert.Contains("SensorCheckUIPanel", s[2]);
        Assert.Contains("Setting Panel", s[3]);
        Assert.DoesNotContain("SensorCheckUIPanel", s[3]);
    }

    [Fact]
    public void A_board_key_other_than_the_stored_one_marks_a_copy_and_keeps_only_the_base_contents()
    {
        var c = Offline();
        // The stored checkPcbSerial differs from the board's key; the test expects the launcher to
        // set copyCheck and rewrite checkpackage to the base contents only.
        c.WriteEncrypted(Drive + "ats.bin", "{\"checkPcbSerial\":\"1111222233334444\",\"basepackage\":[{\"name\":\"SNIPER MISSION\"},{\"name\":\"ZEROING\"}]}");
        // Five seconds is enough for the check; no screen is needed because only the saved ats.bin
        // is examined.
        c.Run("launcher", "wait 5\nquit\n");
        JObject ats = JObject.Parse(c.ReadEncrypted(Drive + "ats.bin"));
        Assert.True((bool)ats["copyCheck"]);
        // SNIPER MISSION from the stored basepackage is not kept; the list is the launcher's own
        // six base contents.
        Assert.Equal(new[] { "ZEROING", "TARGET", "FLIPFLOP", "AIMING", "TRAINING II(SLAVE)", "TRAINING II(MASTER)" },
                     ats["checkpackage"].Select(p => (string)p["name"]));
    }

    [Fact]
    public void State_machine_online_default_key_goes_to_the_serial_number_whose_SKIP_goes_to_the_notices()
    {
        var c = Online();
        // With setkey giving the board this key, the online launcher goes to the serial number
        // page, and SKIP at 855,1680 goes on to the notices.
        c.Run("launcher", "board setkey 00NSMT00000000001JAN2000FENTADOR\nwait 17\nshow\nboard touch 855 1680\nwait 0.2\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Info Text \"THE PRODUCT SERIAL NUMBER IS NOT SET.", s[0]);
        Assert.Contains("WarningPanel", s[1]);
        Assert.DoesNotContain("SerialInputUIPanel", s[1]);
    }

    [Fact]
    public void State_machine_notices_page_returns_to_the_command_post_and_a_notice_to_the_settings()
    {
        var c = Offline();
        // Return on the notice banner opens the notices page, and board S goes back to the command
        // post. UpArrow and Return open the settings, and DownArrow and Return open a notice that
        // reports no server. Board S then closes that notice back to the settings, and DownArrow
        // moves the focus onto product registration.
        c.Run("launcher", "wait 17\nboard key S\nwait 1.5\nkey Return\nwait 0.5\nshow\nboard key S\nwait 0.5\nshow\n" +
                          "key UpArrow\nkey Return\nwait 0.5\nkey DownArrow\nkey Return\nwait 0.5\nshow\nboard key S\nkey DownArrow\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("AnnouncementUIPanel", s[0]);
        Assert.Contains("Content_RAWIMG [Notice0]", s[0]);
        Assert.Contains("CommandPostUIPanel", s[1]);
        Assert.Contains("Short InfoText \"COULD NOT CONNECT\\nTO SERVER.\"", s[2]);
        Assert.DoesNotContain("NoticeUIPanel", s[3]);
        Assert.Matches("Product Registration Button \\[Button\\] @[0-9,]+\\n\\s+Select Image", s[3]);
    }

    // What the launcher's jobs rest on, in-process.
    [Collection("in-process engine")]
    public class Parts
    {
        static string TempDir()
        {
            // A unique folder per call keeps runs from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ATSConfig_adds_what_is_missing_keeps_what_is_there_and_saves()
        {
            string old = Directory.GetCurrentDirectory();
            // The test switches into a fresh folder so no earlier ats.bin is found, and restores
            // the old folder in finally.
            Directory.SetCurrentDirectory(TempDir());
            try
            {
                string file = "C:/FentaDor/Fentador/Launcher/Output/ats.bin";
                // Only joystick and one checkpackage entry are stored; every other key must be
                // filled in when the singleton is first used.
                Aes.Write(file, "{\"joystick\":true,\"checkpackage\":[{\"name\":\"SNIPER MISSION\"}]}");
                ATSConfig ats = SingletonA<ATSConfig>.Instance;
                Assert.True(ats.GetValueBool("joystick"));
                Assert.False(ats.GetValueBool("registration"));
                Assert.Equal("", ats.GetValueString("checkPcbSerial"));
                JObject saved = JObject.Parse(Aes.Read(file));
                // The stored entry stays first and the six base contents are appended after it;
                // basepackage is written with those six.
                Assert.Equal(new[] { "SNIPER MISSION", "ZEROING", "TARGET", "FLIPFLOP", "AIMING", "TRAINING II(SLAVE)", "TRAINING II(MASTER)" },
                             saved["checkpackage"].Select(p => (string)p["name"]));
                Assert.Equal(6, ((JArray)saved["basepackage"]).Count);
                Assert.False((bool)saved["skipNotice"]);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }

        [Fact]
        public void LibAES256_reads_back_what_it_wrote_under_a_fresh_IV()
        {
            // The path is built with a backslash while the reads swap it for a slash, so the
            // written file is expected at the slash form of the path.
            string file = Path.Combine(TempDir(), "Output\\package.bin");
            Aes.Write(file, "{\"valtelix\":[]}");
            byte[] first = File.ReadAllBytes(file.Replace('\\', '/'));
            Aes.Write(file, "{\"valtelix\":[]}");
            Assert.Equal("{\"valtelix\":[]}", Aes.Read(file));
            // The first 16 bytes differ between two writes of the same text, which is what the
            // test takes as a fresh IV on each write.
            Assert.NotEqual(first.Take(16), File.ReadAllBytes(file.Replace('\\', '/')).Take(16));
            // The plain key name must not appear anywhere in the written bytes.
            Assert.DoesNotContain("valtelix", System.Text.Encoding.UTF8.GetString(first));
        }

        [Fact]
        public void PackageZip_installs_a_game_from_inside_its_top_folder_and_drops_the_staging_folder()
        {
            string dir = TempDir(), zipFile = Path.Combine(dir, "GAME_1.0.zip");
            using (var zip = new ZipFile())
            {
                // Entries sit under a GAME top folder; the install is expected to put that
                // folder's contents straight into the game folder.
                zip.AddEntry("GAME/GAME.exe", "exe");
                zip.AddEntry("GAME/Data/level.txt", "1");
                zip.Save(zipFile);
            }
            string staging = Path.Combine(dir, "temp"), game = Path.Combine(dir, "Games/GAME/GAME");
            // UnZipFile takes the zip, a staging folder and the destination, returns true on
            // success, and leaves no staging folder behind.
            Assert.True(new PackageZip().UnZipFile(zipFile, staging, game));
            Assert.Equal("exe", File.ReadAllText(Path.Combine(game, "GAME.exe")));
            Assert.Equal("1", File.ReadAllText(Path.Combine(game, "Data/level.txt")));
            Assert.False(Directory.Exists(staging));
            // A missing zip gives false rather than an exception.
            Assert.False(new PackageZip().UnZipFile(Path.Combine(dir, "missing.zip"), staging, game));
        }
    }
}
