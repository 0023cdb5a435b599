/*
 * Runs the launcher's settings, sensor check, product registration and serial number pages end to
 * end through the Cabinet helper. It checks the screens, the sounds, the output, and the files
 * left behind. The script constants chain: ToSettings boots, agrees to the notices and opens the
 * settings, while ToSensorCheck and ToProduct each add one more touch. Config and Ats read the
 * plain settings file and the encrypted state file back after a run, and Value pulls a row's
 * number out of a screen dump. The first group runs whole jobs; the second checks the rules those
 * jobs rest on.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static Cabinet;

// The launcher's settings, sensor check, product registration and serial number pages, as the
// README starts the launcher (board stand-in; no network unless a test starts the server stand-in).
// The screen points are the README's ("The launcher's input").
[Collection("in-process engine")]
public class SettingsTests
{
    const string Drive = "C:/FentaDor/Fentador/Launcher/Output/";
    /// <summary>
    /// The board key the serial tests set with setkey; a run with it is expected to open the serial
    /// number page.
    /// </summary>
    const string DefaultKey = "00NSMT00000000001JAN2000FENTADOR";
    // boot, the notices' AGREE, the command post's settings icon
    const string ToSettings = "wait 18\nboard key S\nwait 1.5\nboard touch 980 100\nwait 0.5\n";
    const string ToSensorCheck = ToSettings + "board touch 300 1490\nwait 0.5\n";
    const string ToProduct = ToSettings + "board touch 300 540\nwait 0.5\n";

    static JObject Config(Cabinet c) => JObject.Parse(c.ReadFile(Drive + "config.json"));

    static JObject Ats(Cabinet c) => JObject.Parse(c.ReadEncrypted(Drive + "ats.bin"));

    /// <summary>
    /// Builds one board shot line per mask, so Shots(1, 2) gives "board shot 1\nboard shot 2\n".
    /// </summary>
    static string Shots(params int[] masks) => string.Concat(masks.Select(m => $"board shot {m}\n"));

    // the settings' registration row (its text is coloured while the row has the focus)
    const string RegistrationLabel = @"Text ""PRODUCT REGISTRATION""( \{#BFFF55\})? @300,540";

    /// <summary>
    /// Finds the row's label, then the first Value Text on the indented lines after it. The lazy
    /// repeat stops at the nearest match, so the row's own value is taken, not a later row's. A
    /// missing row gives an empty string.
    /// </summary>
    static string Value(string screen, string row) => Regex.Match(screen, row + @"\n(?:\s+.*\n)*?\s+Value Text ""(\d+)""").Groups[1].Value;

    // ------------------------------------------------------------------ the jobs

    [Fact]
    public void Settings_rows_change_on_screen_and_as_sound_SAVE_keeps_them_over_a_restart_and_EXIT_quits_the_launcher_only()
    {
        var c = Offline();
        // sethc 1234 sets the count shown as DETECTION COUNT. Board S ticks sensor reverse, and
        // the click at 140,1200 picks Size Toggle 0, which is saved as type 2. The D, R and L keys
        // then move between rows and change values, ending at shot point size 52, sound 90 and BGM
        // 95.
        c.Run("launcher", "board sethc 1234\n" + ToSettings + "show\nboard key S\nclick 140 1200\n" +
                          "board key D\nboard key D\nboard key D\nboard key R\nboard key D\nboard key L\nboard key L\nboard key D\nboard key L\nshow\n" +
                          "board touch 300 1660\nwait 0.5\nshow\nwait 1.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Count Text \"DETECTION COUNT\\n1234\"", s[0]);
        Assert.Matches("Sensor Reverse Button \\[Button\\] @540,260\\n\\s+Select Image", s[0]);
        Assert.DoesNotContain("Check Image [Check]", s[0]);
        Assert.Contains("Check Image [Check]", s[1]);
        Assert.Contains("Size Toggle 0 [Size_Button] @140,1200\n        Check Image [Size_Check]", s[1]);
        Assert.Equal(new[] { "52", "90", "95" }, new[] { "Shot Point Size", "Sound Volume", "BGM Volume" }.Select(r => Value(s[1], r)));
        // Changing BGM volume changes the playing music at once, and changing sound volume plays
        // the button sound at the new level.
        Assert.Contains("[sound] CommandPost_BGM (volume now 0.95)", c.Output);
        Assert.Contains("[sound] Button (volume 0.90)", c.Output);
        // SAVE at 300,1660 shows SAVING with the progress partly filled after half a second, and
        // SAVED after 2 s.
        Assert.Contains("Saving Text \"SAVING...\"", s[2]);
        Assert.Matches(@"Save Progress Image \[Save_Progress\] \(fill 0\.[1-5]\d\)", s[2]);
        Assert.Contains("Saved Text \"SAVED\"", s[3]);
        JObject saved = Config(c);
        // The file holds SB true, type 2, shot point size 52, effect volume 90 and BGM volume 95.
        Assert.Equal(new object[] { true, 2, 52, 90, 95 }, new object[] { (bool)saved["SB"], (int)saved["type"], (int)saved["shotpointsize"], (int)saved["effectvolume"], (int)saved["bgmvolume"] });

        // the restart: a 20" screen (no sensor reverse row), the saved values, the music at 0.95
        c.Run("launcher", ToSettings + "show\nboard touch 780 1490\nwait 0.5\nshow\nboard touch 330 1260\nwait 0.5\necho not reached\n");
        s = c.Screens;
        Assert.DoesNotContain("Sensor Reverse Button", s[0]);
        Assert.Contains("Size Toggle 0 [Size_Button] @140,1200\n        Check Image [Size_Check]", s[0]);
        Assert.Equal(new[] { "52", "90", "95" }, new[] { "Shot Point Size", "Sound Volume", "BGM Volume" }.Select(r => Value(s[0], r)));
        Assert.Contains("[sound] CommandPost_BGM (volume 0.95)", c.Output);
        Assert.Contains("Short InfoText \"EXIT PROGRAM?\"", s[1]);
        Assert.DoesNotContain("not reached", c.Output);
        Assert.DoesNotContain("[shutdown]", c.Output);
    }

    [Fact]
    public void Sensor_check_marks_five_shots_shows_each_sensor_and_Try_Again_Back_and_CP_work()
    {
        var c = Offline();
        // Start is at 540,1660. Masks 1, 2, 4 and 8 take four shots, and mask 3 then completes the
        // pass. Try Again reruns with masks 1, 1, 0, 2, 1; no shot sets bit 2 or 3, so sensors 3
        // and 4 fail. Back at 200,1660 returns to the settings, and after reopening the check, CP
        // at 880,1660 goes to the command post.
        c.Run("launcher", ToSensorCheck + "show\nboard touch 540 1660\n" + Shots(1, 2, 4, 8) + "show\n" + Shots(3) + "wait 0.2\nshow\n" +
                          "board touch 540 1660\n" + Shots(1, 1, 0, 2, 1) + "wait 0.2\nshow\nboard touch 200 1660\nwait 0.5\nshow\n" +
                          "board touch 300 1490\nwait 0.5\nboard touch 880 1660\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Start Btn [Button] @540,1660\n        Select Image", s[0]);
        Assert.Contains("Shot Image 4 [Shot] {#FFFF00}", s[1]);
        // The unfired fifth shot shows at alpha 0.25, while the shot just fired is highlighted
        // yellow.
        Assert.Contains("Shot Image 5 [Shot] (alpha 0.25)", s[1]);
        Assert.Contains("Shot Count Text \"4th shot\"", s[1]);
        Assert.Contains("Result Text \"SENSOR PASS\"", s[2]);
        // After the pass, all four sensors are drawn in the pass green.
        Assert.Equal(4, Regex.Matches(s[2], @"Sensor \d \[Sensor_\d\] \{#00CC00\}").Count);
        Assert.Contains("Result Text \"No. 3, No. 4 SENSOR ERROR\"", s[3]);
        // Sensor 2 saw a shot with mask 2, so it passes and carries the Pass effect.
        Assert.Contains("Sensor 2 [Sensor_2] {#00CC00} @420,660\n          Effect Image [Pass]", s[3]);
        Assert.Contains("Sensor 3 [Sensor_3] {red}", s[3]);
        Assert.Contains("Setting Panel", s[4]);
        Assert.DoesNotContain("SensorCheckUIPanel", s[4]);
        Assert.Contains("CommandPostUIPanel", s[5]);
        Assert.DoesNotContain("Setting Panel", s[5]);
    }

    [Fact]
    public void Product_registration_types_on_the_keyboard_Register_shows_the_refusal_Later_and_Close_return()
    {
        var c = Online();
        // 540,660 focuses the serial field and opens the small-letter keyboard. 135,1410 types q,
        // 922,1680 closes the keyboard, and board S reopens it. After closing it again, 320,1380
        // brings the refusal and 540,1260 clears it. 760,1380 shows the setting button box, and
        // 540,1310 returns to the settings. 300,540 reopens the page on its login form, and
        // 980,120 leaves it.
        c.Run("launcher", ToProduct + "show\nboard touch 540 660\nshow\nboard touch 135 1410\nboard touch 922 1680\nshow\nboard key S\nshow\n" +
                          "board touch 922 1680\nboard touch 320 1380\nwait 2\nshow\nboard touch 540 1260\nwait 0.5\n" +
                          "board touch 760 1380\nwait 0.5\nshow\nboard touch 540 1310\nwait 0.5\nshow\n" +
                          "board touch 300 540\nwait 0.5\nshow\nboard touch 980 120\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Text \"PRODUCT REGISTRATION\" @540,120", s[0]);
        Assert.DoesNotContain("Qwerty Keyboard", s[0]);
        Assert.Contains("SN Select Image", s[1]);
        Assert.Contains("Keyboard eng s [Keyboard_eng_s]", s[1]);
        Assert.Contains("User SN InputField\n              Text \"q\"", s[2]);
        Assert.DoesNotContain("Qwerty Keyboard", s[2]);
        Assert.Contains("Qwerty Keyboard", s[3]);
        Assert.Contains("Short InfoText \"THIS PRODUCT IS NOT REGISTERED.\\n\\nCODE 101\"", s[4]);
        Assert.Contains("Box Text \"PRESS THE\\nSETTING BUTTON", s[5]);
        Assert.Contains("Setting Panel", s[6]);
        Assert.Matches(RegistrationLabel, s[6]);
        Assert.Contains("Product Login", s[7]);
        Assert.DoesNotContain("Product Result", s[7]);
        Assert.Matches(RegistrationLabel, s[8]);
        JObject ats = Ats(c);
        // The refused check still leaves checkFile true and checkPass false in ats.bin.
        Assert.True((bool)ats["checkFile"]);
        Assert.False((bool)ats["checkPass"]);
        Assert.Contains("SMT.SerialCheck.php mb_pcbserial=0000000000000000", c.ReadFile("server.log"));
    }

    [Fact]
    public void Serial_number_page_keeps_the_serial_it_sends_to_the_refusing_check_and_SKIP_from_the_settings_goes_on_updating()
    {
        var c = Online();
        // With the default key the boot opens the serial number page, where 135,1590 and 135,1410
        // type A1 and 945,1680 sends it. After SKIP and the notices, 300,400 in the settings
        // starts the online update, which opens the page again. SKIP at 855,1680 then brings back
        // the settings with the update check.
        c.Run("launcher", $"board setkey {DefaultKey}\nwait 18\nshow\nboard touch 135 1590\nboard touch 135 1410\nboard touch 945 1680\nwait 2\nshow\n" +
                          "board touch 855 1680\nwait 0.5\nboard key S\nwait 1.5\nboard touch 980 100\nwait 0.5\n" +
                          "board touch 300 400\nwait 4\nshow\nboard touch 855 1680\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("SerialInputUIPanel", s[0]);
        Assert.Contains("Serial InputField\n        Text \"A1\"", s[1]);
        Assert.Contains("Info Text \"THE SERIAL NUMBER COULD NOT BE CONFIRMED.", s[1]);
        // The sent serial is kept in userserial.txt, and the page shows it again when reopened.
        Assert.Equal("A1", c.ReadFile(Drive + "userserial.txt"));
        Assert.Contains("SMT.GetSerialCheck.php mb_type=0 mb_serial=A1", c.ReadFile("server.log"));
        // from the settings' ONLINE UPDATE: the page again, with the kept serial; SKIP resumes the update
        Assert.Contains("Serial InputField\n        Text \"A1\"", s[2]);
        Assert.DoesNotContain("Setting Panel", s[2]);
        Assert.Contains("Setting Panel", s[3]);
        Assert.Contains("Update Check Image", s[3]);
        Assert.DoesNotContain("SerialInputUIPanel", s[3]);
    }

    [Fact]
    public void USB_update_shows_that_no_drive_is_there_and_factory_reset_asks_resets_the_settings_and_fails_to_start_its_tool()
    {
        var c = Offline();
        // Only bgmvolume is stored, at 40, so the factory reset's effect on it is visible.
        c.WriteFile(Drive + "config.json", "{\"bgmvolume\":40}");
        // 780,400 is the USB update and 540,1260 clears its notice; 300,1350 asks for the factory
        // reset and 330,1260 confirms it.
        c.Run("launcher", ToSettings + "board touch 780 400\nwait 0.5\nshow\nboard touch 540 1260\nwait 0.5\n" +
                          "board touch 300 1350\nwait 0.5\nshow\nboard touch 330 1260\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Short InfoText \"USB not recognized. Please reconnect the USB.", s[0]);
        Assert.Contains("Short InfoText \"FACTORY RESET?", s[1]);
        Assert.Equal("100", Value(s[2], "BGM Volume"));
        Assert.Equal(100, (int)Config(c)["bgmvolume"]);
        // The reset is expected to log that its tool failed to start, and no shutdown may follow.
        Assert.Contains("Failed to start process", c.Output);
        Assert.DoesNotContain("[shutdown]", c.Output);
    }

    // ------------------------------------------------------------------ the rules they rest on

    [Fact]
    public void Settings_file_values_show_and_SETTING_RESET_asks_then_writes_the_shipped_defaults()
    {
        var c = Offline();
        // Non-default values are stored: shot point size 10, sound 30, BGM 40 and SB on.
        c.WriteFile(Drive + "config.json", "{\"shotpointsize\":10,\"effectvolume\":30,\"bgmvolume\":40,\"SB\":true,\"nMoSize\":16}");
        // 780,1350 asks SETTING RESET? and 750,1260 declines, leaving BGM at 40. Asking again and
        // pressing 330,1260 confirms, and the defaults are written.
        c.Run("launcher", ToSettings + "show\nboard touch 780 1350\nwait 0.5\nshow\nboard touch 750 1260\nwait 0.5\nshow\n" +
                          "board touch 780 1350\nwait 0.5\nboard touch 330 1260\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Equal(new[] { "10", "30", "40" }, new[] { "Shot Point Size", "Sound Volume", "BGM Volume" }.Select(r => Value(s[0], r)));
        Assert.Contains("Check Image [Check]", s[0]);
        Assert.Contains("Short InfoText \"SETTING RESET?", s[1]);
        Assert.Equal("40", Value(s[2], "BGM Volume"));
        Assert.Equal(new[] { "50", "100", "100" }, new[] { "Shot Point Size", "Sound Volume", "BGM Volume" }.Select(r => Value(s[3], r)));
        Assert.DoesNotContain("Check Image [Check]", s[3]);
        // The whole file must equal the shipped defaults, so joystick is added and nMoSize goes
        // back to 32.
        Assert.True(JToken.DeepEquals(JObject.Parse("{\"type\":0,\"nMoSize\":32,\"shotpointsize\":50,\"effectvolume\":100,\"bgmvolume\":100,\"SB\":false,\"joystick\":false}"), Config(c)));
    }

    [Fact]
    public void Sensor_masks_map_to_sensors_reversed_in_pairs_with_SB_and_a_shot_no_sensor_saw_counts()
    {
        var c = Offline();
        c.WriteFile(Drive + "config.json", "{\"SB\":true}");
        // With SB on, masks 0, 1, 1, 2, 0 light only sensors 3 and 4, so sensors 1 and 2 are never
        // seen and are listed as errors. The two mask 0 shots still count toward the five.
        c.Run("launcher", ToSensorCheck + "board touch 540 1660\n" + Shots(0, 1, 1, 2, 0) + "wait 0.2\nshow\nquit\n");
        var s = c.Screens;
        // bit 0 is sensor 3 and bit 1 sensor 4 when SB is on
        Assert.Contains("Result Text \"No. 1, No. 2, SENSOR ERROR\"", s[0]);
        Assert.Contains("Sensor 3 [Sensor_3] {#00CC00}", s[0]);
        Assert.Contains("Sensor 4 [Sensor_4] {#00CC00}", s[0]);
        // A shot that no sensor saw must not throw.
        Assert.DoesNotContain("Exception", c.Output);
    }

    [Fact]
    public void Keyboard_shifts_switches_to_symbols_and_back_deletes_and_moves_with_the_keypad()
    {
        var c = Offline();
        // After q, shift at 157,1590 switches to capitals, and the next key types Q. 157,1680
        // switches to symbols, where 135,1410 and 135,1500 type 1 and @, and 157,1680 returns to
        // small letters. Board U twice and S type a from the key at 135,1500, and 922,1590 deletes
        // the last character.
        c.Run("launcher", ToProduct + "board touch 540 360\nboard touch 135 1410\nboard touch 157 1590\nshow\nboard touch 135 1410\n" +
                          "board touch 157 1590\nboard touch 157 1680\nshow\nboard touch 135 1410\nboard touch 135 1500\n" +
                          "board touch 157 1680\nboard key U\nboard key U\nboard key S\nshow\nboard touch 922 1590\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Keyboard eng b [Keyboard_eng_b]", s[0]);
        Assert.Contains("User ID InputField\n              Text \"q\"", s[0]);
        Assert.Contains("Keyboard symb [Keyboard_symb]", s[1]);
        Assert.Contains("User ID InputField\n              Text \"qQ\"", s[1]);
        Assert.Contains("Keyboard eng s [Keyboard_eng_s]", s[2]);
        Assert.Contains("User ID InputField\n              Text \"qQ1@a\"", s[2]);
        Assert.Contains("Qwerty key Select Image [Key_Select] @135,1500", s[2]);
        Assert.Contains("User ID InputField\n              Text \"qQ1@\"", s[3]);
    }

    [Fact]
    public void Registration_stays_closed_when_the_server_refuses()
    {
        var c = Online();
        // Four seconds on the settings lets the online check finish; the refusing server leaves
        // registration and checkPass false.
        c.Run("launcher", ToSettings + "wait 4\nshow\nquit\n");
        var s = c.Screens;
        Assert.Matches(RegistrationLabel, s[0]);
        JObject state = Ats(c);
        Assert.False((bool)state["registration"]);
        Assert.False((bool)state["checkPass"]);
        string log = c.ReadFile("server.log");
        Assert.Contains("GetProductConnect_ID.php pcbSerialkey=0000000000000000", log);
    }
}
