// The launcher's scene (start: LauncherMainScript): what the scene held and the engine stand-in
// can't make by itself: the pages' panels and their layout on the 1080 x 1920 portrait screen, the
// touch targets (2D colliders) the pages hit-test, the scripts that sit on scene objects
// (GameSettingPage on the settings panel, the sensor check page, FocusWindow) with their serialized
// fields, the labels of the buttons, and the prefabs the pages copy (list rows, touch marks).
// The pages find their panels by name in their StartA; LauncherMainScript.Start hides them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole launcher UI from code in one static pass. Build calls one method per page, and
/// each page sits as a full-screen child of the canvas. The small helpers at the bottom (Panel,
/// Pic, Box, Txt, Button, Set) give every object a name, a position (x, y) relative to its parent
/// and a size (w, h). Pages look their objects up by these names, so renaming one here breaks the
/// lookup.
/// </summary>
static class LauncherScene
{
    /// <summary>
    /// The order of the calls is the sibling order under the canvas. Unity UI draws later siblings
    /// over earlier ones, so the shared overlays made after the pages cover every page.
    /// </summary>
    public static void Build()
    {
        // The prefab placeholders are filled in before any page exists, so every copy a page
        // clones later already has its children and collider.
        Prefabs();

        Canvas canvas = Scene.Canvas("Canvas");
        Transform root = canvas.transform;
        // Made as a bare, named object with no component added here.
        new GameObject("AudioPlayer");

        // Each page method makes its own full-screen panel. Every panel starts active here, and
        // hiding them is left to the pages' scripts.
        BootPage(root);
        WarningPage(root);
        CommandPost(root);
        MasterCommand(root);
        Announcement(root);
        SettingPage(root);
        SensorPage(root);
        ProductPage(root);
        SerialInputPage(root);
        PackageManagerPage(root);
        NoticePage(root);
        UpdatePage(root);

        // shown over every page
        GameObject runCheck = Pic("Package Run Check Image", root, 0, 0, 1080, 1920, "Image/Common/Dim");
        // "Loding Image" is spelled as the lookup expects; correcting it would break any search by
        // name.
        Pic("Loding Image", runCheck.transform, 0, 60, 160, 160, "Image/Common/Loading");
        Txt("Run Text", runCheck.transform, 0, -120, 900, 100, "");
        // At (380, -915) with height 50, the text spans y -940 to -890, inside the bottom edge of
        // the 1920-high screen (-960), at the right side.
        Txt("Ver Text", root, 380, -915, 300, 50, "");
        // Txt returns the Text component, so the colour can be set in the same statement.
        Txt("Available Text", root, 0, -840, 1000, 60, "ONLY THE BASIC CONTENT CAN BE RUN.").color = Color.red;
        GameObject popup = Pic("Popup Message Panel", root, 0, 0, 800, 400, "Image/Common/Popup");
        Txt("Message Text", popup.transform, 0, 0, 700, 300, "SENSOR ERROR");
        // The popup and its "SENSOR ERROR" text exist from the start but stay hidden until a
        // script activates the panel.
        popup.SetActive(false);
        // An empty full-screen holder, made after the pages so anything placed in it draws over
        // them.
        Scene.Make("InputDisplay", root, 0, 0, 1080, 1920);
        // The cursor comes after the pages and overlays so it draws over them; only the Log Text
        // made next is above it.
        GameObject cursor = Pic("Cursor", root, 0, 0, 64, 64, "Image/Common/Cursor");
        Text log = Txt("Log Text", root, 0, -880, 1000, 40, "");
        // The log line exists so it can be handed to the main script, but it starts hidden.
        log.gameObject.SetActive(false);

        // FocusWindow gets its own root object outside the canvas, so it does not depend on any
        // panel being active.
        new GameObject("FocusWindow").AddComponent<FocusWindow>();

        // the start script, made last: its Awake runs now, its Start on the first frame
        GameObject goMain = new GameObject("Launcher");
        // Unity does not run Awake for a component added to an inactive object. Deactivating first
        // lets both Set calls fill the serialized fields before LauncherMainScript's Awake can
        // read them.
        goMain.SetActive(false);
        LauncherMainScript main = goMain.AddComponent<LauncherMainScript>();
        // Set uses reflection, so a private field such as cursorObj can be filled the way the
        // inspector would fill it.
        Set(main, "cursorObj", cursor);
        Set(main, "logtext", log);
        // Activation runs Awake now, with cursorObj and logtext already in place.
        goMain.SetActive(true);
    }

    // ---- prefabs (Resources.Load gives one cached placeholder a path; copies clone it)
    static void Prefabs()
    {
        // touch mark (InputDisplay)
        GameObject bullet = Resources.Load<GameObject>("Prefab/Bullet");
        ((RectTransform)bullet.transform).sizeDelta = new Vector2(60, 60);
        // The touch mark is a plain picture with no collider, so a mark never becomes a touch
        // target itself.
        Scene.Picture(bullet, "Image/Common/TouchMark", false);

        // a row of the command post's list: its top edge at the row's place, 165 apart
        GameObject row = Resources.Load<GameObject>("Prefab/UserPackageGame");
        // The cast assumes the placeholder's transform is a RectTransform; any other transform
        // throws InvalidCastException here.
        RectTransform rt = (RectTransform)row.transform;
        // With the pivot at the top centre, a row's y is its top edge. For example, a row placed
        // at -330 covers -330 to -490.
        rt.pivot = new Vector2(0.5f, 1f);
        rt.sizeDelta = new Vector2(1000, 160);
        // The collider makes the whole 1000 x 160 row one touch target. The children below add no
        // colliders of their own.
        row.GetComponent<BoxCollider2D>();
        // Children sit at y -80, half of the 160 height, which centres them in a row whose pivot
        // is the top edge.
        Pic("Background Image", row.transform, 0, -80, 1000, 160, null);
        Pic("Thumbnail Image", row.transform, -400, -80, 140, 140, null);
        Txt("Name Text", row.transform, 40, -80, 620, 100, "");
        Pic("Bookmark Image", row.transform, 420, -80, 80, 80, null);
        // The selection frame is 5 units larger on every side than the row (1010 x 170) and starts
        // hidden.
        Pic("Select Image", row.transform, 0, -80, 1010, 170, "Image/CommandPost/Item_Select").SetActive(false);

        // a row of the content manager's list
        GameObject item = Resources.Load<GameObject>("Prefab/PackageInstallItem");
        // The same local is reused for the second prefab, with the same top-edge pivot and row
        // size.
        rt = (RectTransform)item.transform;
        rt.pivot = new Vector2(0.5f, 1f);
        rt.sizeDelta = new Vector2(1000, 160);
        item.GetComponent<BoxCollider2D>();
        Pic("Background Image", item.transform, 0, -80, 1000, 160, "Image/PackageManager/Item_Background");
        Pic("Thumbnail Image", item.transform, -400, -80, 140, 140, null);
        Txt("Name Text", item.transform, -20, -80, 500, 100, "");
        Txt("State Text", item.transform, 360, -80, 240, 100, "");
        // As in the other row, the frame starts hidden and is 5 units larger on each side.
        Pic("Select Image", item.transform, 0, -80, 1010, 170, "Image/PackageManager/Item_Select").SetActive(false);
    }

    // ---- boot
    static void BootPage(Transform root)
    {
        // Panel is a full-screen Pic with no collider, so the boot page has no touch targets.
        GameObject panel = Panel("BootPanel", root, "Image/Opening/Opening_Background");
        Pic("Quadrangle Image", panel.transform, 0, 260, 760, 760, "Image/Opening/Opening_Quadrangle");
        Pic("Inch Image", panel.transform, 0, 260, 700, 220, null);
        Image line = Pic("Line Image", panel.transform, 0, -420, 800, 16, "Image/Opening/Opening_Line").GetComponent<Image>();
        // A horizontally filled image draws only the left fraction given by its fillAmount, which
        // lets the line act as a progress bar.
        line.type = Image.Type.Filled;
        line.fillMethod = Image.FillMethod.Horizontal;
    }

    // ---- safety notices: Warning_0..3 (the last one only in the long cycle)
    static void WarningPage(Transform root)
    {
        GameObject panel = Panel("WarningPanel", root, "Image/WarningPage/Warning_Background");
        // All four warning pictures are stacked at the same place and size. Which one shows
        // depends on which ones are active.
        GameObject pages = Scene.Make("WarningPages", panel.transform, 0, 120, 1000, 1400);
        // Makes Warning_0 to Warning_3, each named and with a sprite path ending in its index.
        for (int i = 0; i < 4; i++)
            Pic("Warning_" + i, pages.transform, 0, 0, 1000, 1400, "Image/WarningPage/Warning_" + i);

        // The button row sits at y -740: left arrow at -400, agree in the middle, right arrow at
        // 400.
        GameObject buttons = Scene.Make("Warning_BTN", panel.transform, 0, -740, 1080, 200);
        // The final true adds a collider, so each arrow and the agree button are touch targets.
        // Their select pictures are not.
        GameObject left = Pic("Left_Btn", buttons.transform, -400, 0, 160, 160, "Image/WarningPage/Arrow_Left", true);
        Pic("Left Select Image", left.transform, 0, 0, 180, 180, "Image/WarningPage/Arrow_Select").SetActive(false);
        Scene.Label(left, "<");
        GameObject agree = Pic("Agree", buttons.transform, 0, 0, 420, 150, "Image/WarningPage/Agree", true);
        Pic("Agree Select Image", agree.transform, 0, 0, 440, 170, "Image/WarningPage/Agree_Select").SetActive(false);
        Scene.Label(agree, "AGREE");
        GameObject right = Pic("Right_Btn", buttons.transform, 400, 0, 160, 160, "Image/WarningPage/Arrow_Right", true);
        Pic("Right Select Image", right.transform, 0, 0, 180, 180, "Image/WarningPage/Arrow_Select").SetActive(false);
        Scene.Label(right, ">");

        // page marks: the short cycle shows three, the long one four
        Progress(panel.transform, "3 In progress", 3);
        // Both mark rows are made at the same place and both start hidden, so a script shows the
        // one that fits the current cycle.
        Progress(panel.transform, "4 In progress", 4);

        // A full-screen dim with a centred spinner, hidden until the boot check runs.
        GameObject check = Pic("Boot Check Image", panel.transform, 0, 0, 1080, 1920, "Image/Common/Dim");
        Pic("Loading Image", check.transform, 0, 0, 160, 160, "Image/Common/Loading");
        check.SetActive(false);
    }

    /// <summary>
    /// Makes a hidden row of n marks 80 apart, centred on x 0 at y -600. The first mark uses the
    /// selected picture and the rest use the unselected one.
    /// </summary>
    static void Progress(Transform parent, string name, int n)
    {
        // The row is 80 * n wide, e.g. 240 for three marks and 320 for four.
        GameObject bar = Scene.Make(name, parent, 0, -600, 80 * n, 40);
        // Each x is (i - (n - 1) / 2) * 80. For n = 3 this gives -80, 0, 80; for n = 4 it gives
        // -120, -40, 40, 120. The names run Progress_1 to Progress_n.
        for (int i = 0; i < n; i++)
            Pic("Progress_" + (i + 1), bar.transform, (i - (n - 1) / 2f) * 80, 0, 40, 40,
                i == 0 ? "Image/WarningPage/Warning_Selected" : "Image/WarningPage/Warning_NotSelected");
        bar.SetActive(false);
    }

    // ---- command post: notice banner and settings icon on top, tabs, the list (9 rows of 165)
    static void CommandPost(Transform root)
    {
        // The command post panel is the frame for all positions in this method. Its children's y
        // values are relative to its centre.
        GameObject panel = Panel("CommandPostUIPanel", root, "Image/CommandPost/CommandPost_Background");
        Transform p = panel.transform;

        // The banner spans x -500 to 360, leaving room at the right for the 110-wide settings icon
        // at 440 (385 to 495).
        GameObject banner = Pic("NOTICE_Banner", p, -70, 860, 860, 110, "Image/CommandPost/Notice_Banner", true);
        Pic("Notice_SelectImg", banner.transform, 0, 0, 880, 130, "Image/CommandPost/Notice_Select").SetActive(false);
        GameObject mask = Scene.Make("MASK_Content", banner.transform, 30, 0, 780, 90);
        // The Mask clips the banner text and its loading cover to the 780 x 90 area inside the
        // banner.
        mask.GetComponent<Mask>();
        Txt("TXT_Content", mask.transform, 0, 0, 780, 90, "");
        GameObject loading = Pic("Loading_BackIMG", mask.transform, 0, 0, 780, 90, "Image/Common/Dim");
        Pic("Loading Image", loading.transform, 0, 0, 70, 70, "Image/Common/Loading");
        // The loading cover sits inside the mask, over the text, and starts hidden.
        loading.SetActive(false);

        // The settings icon is a touch target with no select picture of its own.
        Pic("Setting Image", p, 440, 860, 110, 110, "Image/CommandPost/Setting_Icon", true);

        // the tabs' pictures: one shows at a time; On / Off light the tab while the list has focus
        GameObject tabs = Pic("Tab Background Image", p, 0, -30, 1040, 1620, null);
        string[] tabNames = { "Recent", "Favorites", "A-Z" };
        // Each pass makes one full-size tab picture with an On and an Off button picture at that
        // tab's own slot. The slot x is (i - 1) * 340, giving -340, 0 and 340.
        for (int i = 0; i < 3; i++)
        {
            GameObject tab = Pic(tabNames[i] + " Tab Image", tabs.transform, 0, 0, 1040, 1620, "Image/CommandPost/Tab_" + tabNames[i]);
            float x = (i - 1) * 340;
            // The label is the tab name in upper case: RECENT, FAVORITES or A-Z.
            Scene.Label(Pic("On", tab.transform, x, 750, 330, 100, "Image/CommandPost/Tab_On"), tabNames[i].ToUpper());
            Scene.Label(Pic("Off", tab.transform, x, 750, 330, 100, "Image/CommandPost/Tab_Off"), tabNames[i].ToUpper());
        }
        // The touch targets for the tabs are separate boxes named "Tab 0" to "Tab 2", at the same
        // slots as the tab pictures' On and Off.
        for (int i = 0; i < 3; i++)
            Box("Tab " + i, tabs.transform, (i - 1) * 340, 750, 330, 100);

        // The view's height is 1485 = 9 * 165, room for nine rows. In panel coordinates its centre
        // is at -30 - 52.5 = -82.5, so it spans -825 to 660.
        GameObject view = Scene.Make("Item View", tabs.transform, 0, -52.5f, 1000, 1485);
        // At y 742.5 (half of 1485) with a top pivot, the viewport's top edge lines up with the
        // view's top edge.
        GameObject viewport = Scene.Make("Viewport", view.transform, 0, 742.5f, 1000, 1485);
        ((RectTransform)viewport.transform).pivot = new Vector2(0.5f, 1f);
        // The Mask hides the parts of rows that fall outside the viewport.
        viewport.GetComponent<Mask>();
        // The row root also has a top pivot at the viewport's top, so a row placed at y 0 starts
        // at the top of the visible list.
        GameObject list = Scene.Make("Thumbnail Root", viewport.transform, 0, 0, 1000, 1485);
        ((RectTransform)list.transform).pivot = new Vector2(0.5f, 1f);
        // rows scrolled out of the view lie under these and are not touched
        Box("Top Dummy Image", p, 0, 810, 1080, 300);
        // This box spans -960 to -826, from the bottom of the screen to just below the view's
        // bottom edge at -825.
        Box("Bottom Dummy Image", p, 0, -893, 1080, 134);

        // The up and down arrows are touch targets that start hidden.
        GameObject up = Pic("Up Arrow Background", p, 0, 630, 240, 70, "Image/CommandPost/Arrow_Up", true);
        up.SetActive(false);
        GameObject down = Pic("Down Arrow Background", p, 0, -790, 240, 70, "Image/CommandPost/Arrow_Down", true);
        down.SetActive(false);
    }

    // ---- master / slave choice of a network game
    static void MasterCommand(Transform root)
    {
        // The panel for choosing master or slave is named "Network Packages", and that name is
        // what a lookup must use.
        GameObject panel = Panel("Network Packages", root, "Image/MasterCommand/Background");
        // The title picture has no sprite and is wrapped in a parent of the same size at y 600.
        Pic("Title Image", Scene.Make("Title GameObject", panel.transform, 0, 600, 900, 300).transform, 0, 0, 900, 300, null);
        GameObject games = Scene.Make("NetGame Object", panel.transform, 0, 0, 1000, 600);
        // "Mater" is the name a lookup must use. Each choice picture is 440 x 560 with a collider,
        // and it holds a select frame 20 larger that starts visible.
        Pic("Mater Select Image", Pic("Mater Image", games.transform, -250, 0, 440, 560, null, true).transform, 0, 0, 460, 580, "Image/MasterCommand/Select");
        Pic("Slave Select Image", Pic("Slave Image", games.transform, 250, 0, 440, 560, null, true).transform, 0, 0, 460, 580, "Image/MasterCommand/Select");
        // hideSelect false means SetActive(true), so this button's select picture starts visible
        // under the name "Network Back Select Image".
        Button("Network Back Btn Image", panel.transform, 0, -700, 360, 130, "BACK", "Network Back Select Image", false);
    }

    // ---- notices (pictures)
    static void Announcement(Transform root)
    {
        GameObject panel = Panel("AnnouncementUIPanel", root, "Image/Announcement/Background");
        Transform p = panel.transform;
        Txt("Title Text", p, 0, 860, 1000, 100, "NOTICE");
        // Content_RAWIMG carries a RawImage, which can show a Texture directly rather than a
        // Sprite.
        Scene.Make("Content_RAWIMG", p, 0, 80, 1000, 1400).GetComponent<RawImage>();
        // The "/" text is the parent of Left_TXT and Right_TXT, placed 60 units to each side of
        // it, so the three read as "left / right".
        Text num = Txt("Announcement_Num_TXT", p, 0, -720, 120, 60, "/");
        Txt("Left_TXT", num.transform, -60, 0, 80, 60, "");
        Txt("Right_TXT", num.transform, 60, 0, 80, 60, "");
        // The loading cover and the try-again text both start active over the content area.
        // Switching between them is left to the page's script.
        GameObject loading = Pic("Loading_BackIMG", p, 0, 80, 1000, 1400, "Image/Common/Dim");
        Pic("Loading Image", loading.transform, 0, 0, 160, 160, "Image/Common/Loading");
        Txt("Try_Again_Notice_TXT", p, 0, 80, 900, 200, "COULD NOT LOAD THE NOTICE.\nPLEASE TRY AGAIN.");
        Button("Prev_Img", p, -380, -820, 200, 130, "PREV");
        Button("Next_Img", p, 380, -820, 200, 130, "NEXT");
        // These three buttons use the default select name, "Select Image", and their select
        // pictures start hidden.
        Button("Back Image", p, 0, -820, 300, 130, "BACK");
    }

    /// <summary>
    /// A touch target with the common button sprite, a select frame 20 larger in each dimension,
    /// and a label. For example, 360 x 130 gives a 380 x 150 frame. The frame is hidden unless
    /// hideSelect is false.
    /// </summary>
    static GameObject Button(string name, Transform parent, float x, float y, float w, float h, string label, string select = "Select Image", bool hideSelect = true)
    {
        GameObject b = Pic(name, parent, x, y, w, h, "Image/Common/Button", true);
        // SetActive(!hideSelect) means that passing false shows the frame from the start.
        Pic(select, b.transform, 0, 0, w + 20, h + 20, "Image/Common/Button_Select").SetActive(!hideSelect);
        Scene.Label(b, label);
        return b;
    }

    // ---- settings: GameSettingPage sits on the settings panel and draws on it (its own panel)
    static readonly string[] s_settingRoots =
    {   // in BTNStatus order: GameSettingPage indexes these by it
        "Sensor Reverse Button", "Online Update Button", "USB Update Button", "Product Registration Button",
        "Content Management Button", "Shot Point Size", "Sound Volume", "BGM Volume",
        "Factory Reset Button", "Setting Reset Button", "Sensor Check Button", "Exit Program Button",
        "Save Button", "CP Button",
    };
    /// <summary>
    /// The labels match s_settingRoots index by index, 14 each. Reordering one array without the
    /// other mislabels the buttons.
    /// </summary>
    static readonly string[] s_settingLabels =
    {
        "SENSOR REVERSE", "ONLINE UPDATE", "USB UPDATE", "PRODUCT REGISTRATION", "CONTENT MANAGEMENT",
        "SHOT POINT SIZE", "SOUND VOLUME", "BGM VOLUME", "FACTORY RESET", "SETTING RESET",
        "SENSOR CHECK", "EXIT PROGRAM", "SAVE", "CP",
    };

    /// <summary>
    /// Builds the settings page and hands its objects to GameSettingPage through Set, by field
    /// name. Every Set happens while the panel is inactive, before the page's Awake.
    /// </summary>
    static void SettingPage(Transform root)
    {
        GameObject panel = Panel("Setting Panel", root, "Image/Setting/Setting_Background");
        Transform p = panel.transform;
        Txt("Title Text", p, 0, 860, 1000, 100, "SETTING");

        // Three arrays, one slot per row, in the same order as s_settingRoots.
        var roots = new GameObject[14];
        var selects = new GameObject[14];
        var texts = new Text[14];
        // (x, y) of each row's centre; slider rows have no hit area of their own, their arrows do
        float[,] at =
        {
            { 0, 700 }, { -240, 560 }, { 240, 560 }, { -240, 420 }, { 240, 420 },
            { 0, 250 }, { 0, 110 }, { 0, -30 },
            { -240, -390 }, { 240, -390 }, { -240, -530 }, { 240, -530 }, { -240, -700 }, { 240, -700 },
        };
        // Rows 5 to 7 are the sliders. Rows 0 and 5 to 7 are 940 wide; the others are 440 wide, in
        // two columns at x -240 and 240 with a 40-unit gap between them.
        for (int i = 0; i < 14; i++)
        {
            bool slider = i >= 5 && i <= 7;
            float w = i == 0 || slider ? 940 : 440;
            roots[i] = slider ? Scene.Make(s_settingRoots[i], p, at[i, 0], at[i, 1], w, 120)
                              : Pic(s_settingRoots[i], p, at[i, 0], at[i, 1], w, 120, "Image/Setting/Button", true);
            // Each row gets a hidden select frame 20 wider than the row and 140 high.
            selects[i] = Pic("Select Image", roots[i].transform, 0, 0, w + 20, 140, "Image/Setting/Button_Select");
            selects[i].SetActive(false);
            // In slider rows the label sits at the left (x -300, width 340) to leave room for the
            // arrows and bar. In other rows it fills the row. For example, row 6 shows "SOUND
            // VOLUME" at -300.
            texts[i] = Txt("Text", roots[i].transform, slider ? -300 : 0, 0, slider ? 340 : w, 120, s_settingLabels[i]);
        }

        // added while the panel is inactive so that its fields are set before its Awake
        panel.SetActive(false);
        // Added while the panel is inactive, so Awake waits for the activation at the end of this
        // method.
        GameSettingPage page = panel.AddComponent<GameSettingPage>();
        // The page's panel field points at the same object the page component sits on.
        Set(page, "m_goGameSettingPanel", panel);
        Set(page, "m_goRoots", roots);
        Set(page, "m_goSelects", selects);
        Set(page, "texts", texts);

        // sensor reverse: a check box
        Toggle reverse = roots[0].GetComponent<Toggle>();
        // The check mark sits at the right end of the 940-wide row (x 370 to 430). As the Toggle's
        // graphic, it is what the Toggle shows or hides for its state.
        reverse.graphic = Pic("Check Image", roots[0].transform, 400, 0, 60, 60, "Image/Setting/Check").GetComponent<Image>();
        // The check starts hidden.
        reverse.graphic.enabled = false;
        Set(page, "toggleSensorReverse", reverse);

        // sliders: bar, value, down / up arrows (named for GameSettingPage's touch matching)
        string[] keys = { "Shot", "Vol", "Bgm" };
        // keys, fields and valueFields match index by index: Shot, Vol and Bgm go to rows 5, 6 and
        // 7.
        string[] fields = { "sliderShotpoint", "sliderSoundvolume", "sliderBGMvolume" };
        string[] valueFields = { "textShotSize", "textSoundvolume", "textBGMvolume" };
        // Holds the three bar images, later handed to the page as a single array.
        var bars = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            Transform row = roots[5 + i].transform;
            // From left to right, each slider row holds the label, the down arrow (-110), the bar
            // (100, 360 wide), the up arrow (310) and the value text (390).
            Slider slider = Scene.Make("Slider", row, 100, 0, 360, 30).GetComponent<Slider>();
            slider.wholeNumbers = true;
            // With wholeNumbers and a maximum of 100, the slider holds whole values from its
            // minimum (Unity's default is 0) up to 100.
            slider.maxValue = 100;
            // The bar picture sits on the slider's own object, and that same Image goes into the
            // bars array.
            bars[i] = Scene.Picture(slider.gameObject, "Image/Setting/Slider_Bar", false);
            Set(page, fields[i], slider);
            Set(page, valueFields[i], Txt("Value Text", row, 390, 0, 100, 100, ""));
            // The format gives names such as "Slider Shot Down" or "Slider Bgm Up". The arrows are
            // the touch targets for the slider rows.
            Scene.Label(Pic(string.Format("Slider {0} Down", keys[i]), row, -110, 0, 90, 90, "Image/Setting/Slider_Down", true), "-");
            Scene.Label(Pic(string.Format("Slider {0} Up", keys[i]), row, 310, 0, 90, 90, "Image/Setting/Slider_Up", true), "+");
        }
        Set(page, "imageSliders", bars);
        // A 32 x 32 point at y 330, between the button rows above (bottom edge 360) and the
        // shot-size row (top edge 310).
        Set(page, "m_goShotPoint", Pic("Shot Point Image", p, 0, 330, 32, 32, "Image/Setting/Shot_Point"));

        // screen size (type): one toggle each, in the order GameSettingPage maps to types; they are
        // UI toggles, clicked with the mouse through the scene's event system (only mouse events)
        GameObject events = new GameObject("EventSystem");
        events.AddComponent<UnityEngine.EventSystems.EventSystem>();
        events.AddComponent<OnlyMouseInputModule>();
        Txt("Screen Size Text", p, 0, -150, 1000, 60, "SCREEN SIZE");
        // Six labels, in the order the toggles are made and handed to the page.
        string[] sizes = { "20\"", "24\"", "32\"", "50\"", "27\"", "32\" II" };
        GameObject group = Scene.Make("Screen Size Toggles", p, 0, -240, 1000, 100);
        // Toggles that share one ToggleGroup switch each other off, so one screen size is picked
        // at a time.
        ToggleGroup toggleGroup = group.GetComponent<ToggleGroup>();
        var toggles = new Toggle[6];
        var sizeTexts = new Text[6];
        for (int i = 0; i < 6; i++)
        {
            // x = -400 + 160 * i gives -400, -240, -80, 80, 240 and 400. With width 150,
            // neighbours are 10 apart.
            GameObject t = Scene.Make("Size Toggle " + i, group.transform, -400 + 160 * i, 0, 150, 90);
            Scene.Picture(t, "Image/Setting/Size_Button");
            toggles[i] = t.GetComponent<Toggle>();
            // The check picture covers the whole toggle and starts disabled. Each toggle is then
            // put in the shared group.
            toggles[i].graphic = Pic("Check Image", t.transform, 0, 0, 150, 90, "Image/Setting/Size_Check").GetComponent<Image>();
            toggles[i].graphic.enabled = false;
            toggles[i].group = toggleGroup;
            // Scene.Label returns the label's Text, which is kept so the page gets all six size
            // texts.
            sizeTexts[i] = Scene.Label(t, sizes[i]);
        }
        Set(page, "togglesScreenSize", toggles);
        Set(page, "textsScreenSize", sizeTexts);

        // save: progress bar, "saving" and "saved" pictures
        Transform save = roots[12].transform;
        // A 12-high bar at y -50 inside the save button (row 12, height 120), just above the
        // button's bottom edge at -60.
        Image progress = Pic("Save Progress Image", save, 0, -50, 400, 12, "Image/Setting/Save_Progress").GetComponent<Image>();
        // A horizontal fill shows the save progress as the left fraction of the bar.
        progress.type = Image.Type.Filled;
        progress.fillMethod = Image.FillMethod.Horizontal;
        // "imageSaveProgess" is the field's exact name; Set throws if the spelling does not match.
        Set(page, "imageSaveProgess", progress);
        // The "SAVING..." text is a child of the panel at (-240, -790), just below the save
        // button, which spans -760 to -640.
        GameObject saving = Txt("Saving Text", p, -240, -790, 440, 50, "SAVING...").gameObject;
        saving.SetActive(false);
        Set(page, "imageSaveText", saving);
        // imagesSave receives two objects: a picture with no sprite on the save button, and the
        // "SAVED" text object.
        Set(page, "imagesSave", new[] { Pic("Save Image", save, 0, 0, 440, 120, null), Txt("Saved Text", save, 0, 40, 440, 40, "SAVED").gameObject });

        // Rows 3 and 4 were made with Pic, so each has an Image to hand over. Row 3's label goes
        // to textReg.
        Set(page, "imageRegs", roots[3].GetComponent<Image>());
        Set(page, "textReg", texts[3]);
        Set(page, "imagePackage", roots[4].GetComponent<Image>());
        // The count text sits at the bottom left (-300, -860), below the two-column buttons.
        Set(page, "txtCount", Txt("Count Text", p, -300, -860, 400, 100, ""));

        // busy pictures over the page
        Set(page, "m_goUpdateCheck", Busy("Update Check Image", p, "CHECKING FOR UPDATES...", out Transform spin));
        // Busy hands the spinner back through out. Each spinner must be stored before the next
        // Busy call overwrites the spin variable.
        Set(page, "m_goProgressImage", spin);
        Set(page, "factoryResetCheck", Busy("Factory Reset Check Image", p, "PREPARING THE FACTORY RESET...", out spin));
        Set(page, "factoryResetProgressImage", spin);
        Set(page, "unregisterCheck", Busy("Unregister Check Image", p, "UNREGISTERING...", out spin));
        Set(page, "unregisterProgressImage", spin);

        // not shown by this launcher
        GameObject language = Scene.Make("Language Dropdown", p, 0, 0, 300, 80);
        // The dropdown is created and passed to the page, then hidden.
        Set(page, "dropdownLanguage", language.GetComponent<Dropdown>());
        language.SetActive(false);
        Text log = Txt("Log Text", p, 0, 0, 1000, 40, "");
        log.gameObject.SetActive(false);
        Set(page, "logtext", log);
        // Activation runs GameSettingPage's Awake, with every field above already set.
        panel.SetActive(true);
    }

    /// <summary>
    /// Makes a hidden full-screen dim with a spinner above the centre and a message below it. It
    /// returns the overlay and passes the spinner transform back through out.
    /// </summary>
    static GameObject Busy(string name, Transform parent, string text, out Transform spinner)
    {
        GameObject busy = Pic(name, parent, 0, 0, 1080, 1920, "Image/Common/Dim");
        spinner = Pic("Progress Image", busy.transform, 0, 60, 160, 160, "Image/Common/Loading").transform;
        Txt("Text", busy.transform, 0, -120, 900, 100, text);
        busy.SetActive(false);
        return busy;
    }

    // ---- sensor check (LauncherUISensorPage sits on its panel)
    static void SensorPage(Transform root)
    {
        // Builds three sub-pages on one panel (start, shooting, end) and hands them to
        // LauncherUISensorPage, which is added while the panel is inactive.
        GameObject panel = Panel("SensorCheckUIPanel", root, "Image/SensorCheck/Background");
        Transform p = panel.transform;
        Txt("Title Text", p, 0, 860, 1000, 100, "SENSOR CHECK");
        // focus holds the six select pictures: slots 0 to 2 for the start page's buttons and 3 to
        // 5 for the end page's buttons.
        var focus = new GameObject[6];

        GameObject start = Scene.Make("Start Page", p, 0, 0, 1080, 1920);
        Txt("Info Text", start.transform, 0, 300, 1000, 300, "PRESS START AND SHOOT THE SCREEN FIVE TIMES.");
        // SensorButton returns the button's select picture, not the button itself.
        focus[0] = SensorButton("Back Btn", start.transform, -340, -700, "BACK");
        focus[1] = SensorButton("Start Btn", start.transform, 0, -700, "START");
        focus[2] = SensorButton("CP Btn", start.transform, 340, -700, "CP");

        GameObject shooting = Scene.Make("Shooting Page", p, 0, 0, 1080, 1920);
        // Five shot pictures at x = -360 + 180 * i: -360, -180, 0, 180 and 360, all at y 300.
        var shots = new Image[5];
        for (int i = 0; i < 5; i++)
            shots[i] = Pic("Shot Image " + (i + 1), shooting.transform, -360 + 180 * i, 300, 140, 140, "Image/SensorCheck/Shot").GetComponent<Image>();
        // The count, the ":" and the result text sit at -150, 0 and 150 on one line.
        Text count = Txt("Shot Count Text", shooting.transform, -150, 0, 300, 80, "");
        Text colon = Txt("Semicolon Text", shooting.transform, 0, 0, 40, 80, ":");
        Text result = Txt("Shot Result Text", shooting.transform, 150, 0, 300, 80, "");

        GameObject end = Scene.Make("Shot End Page", p, 0, 0, 1080, 1920);
        GameObject resultPage = Scene.Make("Result Page", end.transform, 0, 0, 1080, 1920);
        var effects = new GameObject[4];
        var numbers = new Image[4];
        // Four sensor pictures at x = -360 + 240 * i: -360, -120, 120 and 360. Each holds a 220
        // effect picture behind its 180 number.
        for (int i = 0; i < 4; i++)
        {
            numbers[i] = Pic("Sensor " + (i + 1), resultPage.transform, -360 + 240 * i, 300, 180, 180, "Image/SensorCheck/Sensor_" + (i + 1)).GetComponent<Image>();
            // The effect pictures start active, and all four are handed over as
            // resultEffectImages.
            effects[i] = Pic("Effect Image", numbers[i].transform, 0, 0, 220, 220, "Image/SensorCheck/Pass");
        }
        Text resultText = Txt("Result Text", resultPage.transform, 0, 0, 1000, 120, "");
        focus[3] = SensorButton("Back Btn", end.transform, -340, -700, "BACK");
        focus[4] = SensorButton("TryAgain Btn", end.transform, 0, -700, "TRY AGAIN");
        focus[5] = SensorButton("CP Btn", end.transform, 340, -700, "CP");

        // Inactive before AddComponent, so the page's Awake runs only after every Set below.
        panel.SetActive(false);
        LauncherUISensorPage page = panel.AddComponent<LauncherUISensorPage>();
        Set(page, "startPage", start);
        Set(page, "shootingPage", shooting);
        Set(page, "shotEndPage", end);
        Set(page, "shotImages", shots);
        Set(page, "shotCountText", count);
        Set(page, "shootSemicolonText", colon);
        Set(page, "shotResult", result);
        Set(page, "resultPage", resultPage);
        Set(page, "resultEffectImages", effects);
        Set(page, "resultNumber", numbers);
        Set(page, "resultText", resultText);
        Set(page, "focusImage", focus);
        // Activation runs LauncherUISensorPage's Awake with all twelve fields set.
        panel.SetActive(true);
    }

    /// <summary>
    /// A 300 x 130 button whose select picture starts visible. Transform.Find picks the direct
    /// child named "Select Image", which Button always makes under the default select name.
    /// </summary>
    static GameObject SensorButton(string name, Transform parent, float x, float y, string label) =>
        Button(name, parent, x, y, 300, 130, label, hideSelect: false).transform.Find("Select Image").gameObject;

    // ---- product registration: fields, buttons, the on-screen keyboard's keys (Key 0..32)
    static void ProductPage(Transform root)
    {
        // The panel holds the login page, the on-screen keyboard and the result page. Both titles
        // start active at the same place.
        GameObject panel = Panel("ProductUIPanel", root, "Image/Product/Background");
        Transform p = panel.transform;
        Scene.Label(Pic("Title Register Image", p, 0, 840, 900, 120, null), "PRODUCT REGISTRATION");
        Scene.Label(Pic("Title UnRegister Image", p, 0, 840, 900, 120, null), "PRODUCT UNREGISTRATION");
        // The close button is a touch target labelled "X", with no select picture.
        GameObject close = Pic("Close Btn Image", p, 440, 840, 110, 110, "Image/Common/Close", true);
        Scene.Label(close, "X");

        GameObject login = Scene.Make("Product Login", p, 0, 0, 1080, 1920);
        Txt("Product Info Text", login.transform, 0, -150, 1000, 300, "ENTER YOUR ID, PASSWORD AND THE SERIAL NUMBER ON THE PRODUCT LABEL.");
        GameObject input = Scene.Make("Product Input", login.transform, 0, 450, 1000, 500);
        GameObject fields = Scene.Make("ID Input Image", input.transform, 0, 0, 1000, 500);
        string[] ids = { "ID", "PW", "SN" };
        string[] labels = { "User ID", "User PW", "User SN" };
        for (int i = 0; i < 3; i++)
        {
            // The fields are stacked at y = 150 - 150 * i: 150 for ID, 0 for PW and -150 for SN.
            // Each is a 900 x 120 touch target.
            GameObject b = Pic(ids[i] + " Button Image", fields.transform, 0, 150 - 150 * i, 900, 120, "Image/Product/Input", true);
            Txt("Label", b.transform, -330, 0, 220, 120, ids[i]);
            // The InputField sits to the right of its short label (x 100, 640 wide). Its name
            // comes from the labels array, for example "User PW InputField".
            InputField f = Scene.Make(labels[i] + " InputField", b.transform, 100, 0, 640, 100).GetComponent<InputField>();
            Scene.Label(f.gameObject, "");
            // Only the PW field masks its input.
            if (i == 1) f.contentType = InputField.ContentType.Password;
            Pic(ids[i] + " Select Image", b.transform, 0, 0, 920, 140, "Image/Product/Input_Select").SetActive(false);
        }
        // The register and unregister button rows share a place at y -420. The unregister row
        // starts hidden.
        GameObject reg = Scene.Make("Register Button", login.transform, 0, -420, 1000, 140);
        ProductButton("Reg Btn Image", "Reg Select Image", reg.transform, -220, "REGISTER");
        ProductButton("Later Btn Image", "Later Select Image", reg.transform, 220, "LATER");
        GameObject unreg = Scene.Make("UnRegister Button", login.transform, 0, -420, 1000, 140);
        ProductButton("UnReg Btn Image", "UnReg Select Image", unreg.transform, -220, "UNREGISTER");
        ProductButton("UnReg Close Btn Image", "UnReg Close Select Image", unreg.transform, 220, "CLOSE");
        unreg.SetActive(false);

        // the keyboard's keys where LauncherUIProductPage moves its key highlight
        GameObject keyboard = Scene.Make("Qwerty Keyboard", login.transform, 0, -300, 1000, 450);
        // Three keyboard pictures are stacked at the same place; which one shows depends on which
        // are active.
        Pic("Keyboard eng s", keyboard.transform, 0, -285, 1000, 400, "Image/Product/Keyboard_eng_s");
        Pic("Keyboard eng b", keyboard.transform, 0, -285, 1000, 400, "Image/Product/Keyboard_eng_b");
        Pic("Keyboard symb", keyboard.transform, 0, -285, 1000, 400, "Image/Product/Keyboard_symb");
        float[] x10 = { -405f, -315f, -225f, -135f, -45f, 45f, 135f, 225f, 315f, 405f };
        float[] x9 = { -382.5f, -270f, -180f, -90f, 0f, 90f, 180f, 270f, 382.5f };
        float[] x4 = { -382.5f, -45f, 270f, 382.5f };
        float[] y4 = { -150f, -240f, -330f, -420f };
        // Makes 33 key boxes. Keys 0 to 9 and 10 to 19 are two rows of ten, 90 apart, at y -150
        // and -240. Keys 20 to 28 form the row at -330. Keys 29 to 32 form the row at -420.
        for (int i = 0; i < 33; i++)
        {
            float x = i < 20 ? x10[i % 10] : i < 29 ? x9[i - 20] : x4[i - 29];
            // Keys 20, 28, 29 and 32 are 125 wide, key 30 is 530 wide, and the rest are 80. For
            // example, key 30 at x -45 spans -310 to 220, and key 31 at 270 spans 230 to 310.
            float w = i == 20 || i == 28 || i == 29 || i == 32 ? 125 : i == 30 ? 530 : 80;
            Box("Key " + i, keyboard.transform, x, y4[i < 20 ? i / 10 : i < 29 ? 2 : 3], w, 80);
        }
        // The key highlight starts at the keyboard's centre and matches an 80-wide key.
        Pic("Qwerty key Select Image", keyboard.transform, 0, 0, 80, 80, "Image/Product/Key_Select");
        keyboard.SetActive(false);

        GameObject result = Scene.Make("Product Result", p, 0, 0, 1080, 1920);
        Txt("Box Text", Pic("Box Image", result.transform, 0, 100, 900, 600, "Image/Product/Box").transform, 0, 0, 860, 560, "");
        // ProductButton places buttons at y 0, so the close button is moved down to -350
        // afterwards, below the 600-high box.
        ProductButton("Close Btn Image", "Close Select Image", result.transform, 0, "CLOSE").transform.localPosition = new Vector3(0, -350, 0);
        result.SetActive(false);
    }

    /// <summary>
    /// A 400 x 130 button at y 0 with a custom select name. Its select picture starts visible.
    /// </summary>
    static GameObject ProductButton(string name, string select, Transform parent, float x, string label) =>
        Button(name, parent, x, 0, 400, 130, label, select, false);

    // ---- serial number (the keys are placed and labelled by LauncherUISerialInputPage)
    static void SerialInputPage(Transform root)
    {
        GameObject panel = Panel("SerialInputUIPanel", root, "Image/SerialInput/Background");
        Transform p = panel.transform;
        Txt("Title Text", p, 0, 840, 1000, 100, "SERIAL NUMBER");
        GameObject box = Pic("Serial Input Image", p, 0, 500, 960, 130, "Image/SerialInput/Input");
        InputField field = Scene.Make("Serial InputField", box.transform, 0, 0, 920, 110).GetComponent<InputField>();
        Scene.Label(field.gameObject, "");
        Txt("Info Text", p, 0, 220, 1000, 300, "");
        GameObject keyboard = Scene.Make("Serial Keyboard", p, 0, -300, 1000, 500);
        // Forty key pictures with colliders and empty labels, all made at the keyboard's centre.
        for (int i = 0; i < 40; i++)
        {
            GameObject key = Pic("Key " + i, keyboard.transform, 0, 0, 80, 80, "Image/SerialInput/Key", true);
            Scene.Label(key, "");
        }
        Pic("Qwerty Select Image", keyboard.transform, 0, 0, 80, 80, "Image/SerialInput/Key_Select");
    }

    // ---- content manager
    static void PackageManagerPage(Transform root)
    {
        // The content manager has the same list layout as the command post, with a 1155 = 7 * 165
        // high view, room for seven rows.
        GameObject panel = Panel("PackageManagerUIPanel", root, "Image/PackageManager/Background");
        Transform p = panel.transform;
        Txt("Title Text", p, 0, 860, 1000, 100, "CONTENT MANAGEMENT");
        GameObject view = Scene.Make("Item View", p, 0, 30, 1000, 1155);
        // At y 577.5 (half of 1155) with a top pivot, the viewport's top edge lines up with the
        // view's top edge.
        GameObject viewport = Scene.Make("Viewport", view.transform, 0, 577.5f, 1000, 1155);
        ((RectTransform)viewport.transform).pivot = new Vector2(0.5f, 1f);
        viewport.GetComponent<Mask>();
        ((RectTransform)Scene.Make("Item Root", viewport.transform, 0, 0, 1000, 1155).transform).pivot = new Vector2(0.5f, 1f);
        // The info text shares the view's place (y 30).
        Txt("Info Text", p, 0, 30, 1000, 200, "");
        Button("Back Btn Image", p, 0, -800, 360, 130, "BACK", "Back Select Image", false);
    }

    // ---- notice pop-up: short (5 buttons) and long (3 buttons); child 0 of a button is its highlight
    static void NoticePage(Transform root)
    {
        // A full-screen dim made with Pic and no collider. It holds a short box and a long box,
        // both active.
        GameObject panel = Pic("NoticeUIPanel", root, 0, 0, 1080, 1920, "Image/Common/Dim");
        Transform p = panel.transform;

        GameObject shortBox = Pic("Short Notice", p, 0, 0, 900, 800, "Image/Notice/Short_Background");
        GameObject mask = Scene.Make("Background Image Mask", shortBox.transform, 0, 0, 900, 800);
        Txt("Short InfoText", mask.transform, 0, 100, 820, 500, "");
        GameObject shortButtons = Scene.Make("Button GameObjects", mask.transform, 0, -300, 900, 140);
        // Made in the order Close, Back, Ok, Unregister, Restart. Close and Restart share x 0, and
        // Ok and Unregister share -210, all starting active with their select pictures visible.
        NoticeButton("Close Button", shortButtons.transform, 0, "OK");
        NoticeButton("Back Button", shortButtons.transform, 210, "CANCEL");
        NoticeButton("Ok Button", shortButtons.transform, -210, "OK");
        NoticeButton("Unregister Button", shortButtons.transform, -210, "UNREGISTER");
        NoticeButton("Restart Button", shortButtons.transform, 0, "RESTART");

        GameObject longBox = Pic("Long Notice", p, 0, 0, 960, 1400, "Image/Notice/Long_Background");
        GameObject scroll = Scene.Make("Scroll View", longBox.transform, 0, 100, 900, 1000);
        GameObject viewport = Scene.Make("Viewport", scroll.transform, 0, 0, 900, 1000);
        // The Mask clips the long text to the 900 x 1000 viewport.
        viewport.GetComponent<Mask>();
        GameObject content = Scene.Make("Content", viewport.transform, 0, 0, 900, 1000);
        Txt("Long Info Text", content.transform, 0, 0, 880, 1000, "");
        GameObject longButtons = Scene.Make("Button GameObjects", longBox.transform, 0, -580, 960, 140);
        NoticeButton("Close Button", longButtons.transform, 0, "CLOSE");
        // Close and Back are both labelled "CLOSE" but have different names and places (0 and
        // 210).
        NoticeButton("Back Button", longButtons.transform, 210, "CLOSE");
        NoticeButton("Update Button", longButtons.transform, -210, "UPDATE");
    }

    /// <summary>
    /// A 380 x 130 button at y 0 whose "Select Image" child starts visible. That child is what the
    /// notice's child-0 highlight refers to.
    /// </summary>
    static void NoticeButton(string name, Transform parent, float x, string label) =>
        Button(name, parent, x, 0, 380, 130, label, hideSelect: false);

    // ---- update / wait overlay
    static void UpdatePage(Transform root)
    {
        // A full-screen dim with an info text above three centred circles and two download texts
        // below them.
        GameObject panel = Pic("UpdateUIPanel", root, 0, 0, 1080, 1920, "Image/Common/Dim");
        Transform p = panel.transform;
        Txt("Info Text", p, 0, 450, 1000, 400, "");
        // The circle sizes are 200 + 80 * i: 280, 360 and 440.
        for (int i = 1; i <= 3; i++)
            Pic(string.Format("Circle{0} Image", i), p, 0, 0, 200 + 80 * i, 200 + 80 * i, "Image/Update/Circle" + i);
        Txt("Download Info Text", p, 0, -350, 600, 80, "");
        Txt("Download Percent Text", p, 0, -450, 600, 80, "");
    }

    // ---- helpers
    static GameObject Panel(string name, Transform parent, string sprite) =>
        Pic(name, parent, 0, 0, 1080, 1920, sprite);

    // a picture (not a touch target unless collider)
    static GameObject Pic(string name, Transform parent, float x, float y, float w, float h, string sprite, bool collider = false)
    {
        // Pic makes the object and puts the sprite on it. A null sprite path is passed on as it
        // is.
        GameObject go = Scene.Make(name, parent, x, y, w, h);
        Scene.Picture(go, sprite, false);
        if (collider)
            go.GetComponent<BoxCollider2D>();
        return go;
    }

    // a touch target with nothing drawn
    static GameObject Box(string name, Transform parent, float x, float y, float w, float h)
    {
        // Box has a collider and no picture, so it is a touch target that draws nothing.
        GameObject go = Scene.Make(name, parent, x, y, w, h);
        go.GetComponent<BoxCollider2D>();
        return go;
    }

    static Text Txt(string name, Transform parent, float x, float y, float w, float h, string text)
    {
        Text t = Scene.Make(name, parent, x, y, w, h).GetComponent<Text>();
        t.text = text;
        // With raycastTarget off, the text does not catch UI raycasts, so it does not take a mouse
        // click from the element under it.
        t.raycastTarget = false;
        return t;
    }

    // a serialized field as the scene sets it (private fields included)
    static void Set(object script, string field, object value)
    {
        // Walks from the script's own type up through its base types, so a field declared on any
        // base class is found as well.
        for (System.Type t = script.GetType(); t != null; t = t.BaseType)
        {
            // DeclaredOnly with NonPublic looks at one type's own fields at each step, including
            // private ones, which GetField on a derived type does not return for its bases.
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                // The first match, on the most derived type, wins. SetValue throws if the value
                // does not fit the field's type.
                f.SetValue(script, value);
                return;
            }
        }
        // A misspelled or missing field name stops the build with an exception that names the
        // script's type and the field.
        throw new System.MissingFieldException(script.GetType().Name, field);
    }
}
