// The target app's scene (start: Game_Mgr): what the scene held and the engine stand-in can't
// make by itself: the pages' layout, the buttons' wiring, the slide animation's end event, the
// target paper's hit areas and the bullet prefab.
using UnityEngine;
using UnityEngine.UI;

static class TargetScene
{
    /// <summary>
    /// The bullet template is finished first, then each page, the slide menu, the loading page and
    /// the cursor, and Game_Mgr comes last because it is handed references to all of them.
    /// </summary>
    public static void Build()
    {
        // These changes are made on the loaded prefab itself, not on an object in the scene.
        GameObject bullet = Resources.Load<GameObject>("Prefabs/Bullet");
        ((RectTransform)bullet.transform).sizeDelta = new Vector2(60, 60);
        Scene.Picture(bullet, null, false);
        Scene.Picture(Scene.Make("BulletEffect", bullet.transform, 0, 0, 60, 60), null, false).gameObject.GetComponent<Animator>();
        // The count label sits 40 units above the bullet's centre.
        Scene.Make("Count", bullet.transform, 0, 40, 60, 40).GetComponent<Text>().raycastTarget = false;

        Canvas canvas = Scene.Canvas("Canvas");
        new GameObject("Define").AddComponent<Define>();

        GameObject goPage1 = Scene.Make("Page1", canvas.transform, 0, 0, 1080, 1920);
        Scene.Picture(goPage1, "Image/Page1/Background", false);
        Page1 page1 = goPage1.AddComponent<Page1>();
        Scene.Picture(Scene.Place(goPage1.transform.Find("Img_ButtonSelect").gameObject, goPage1.transform, 0, 0, 100, 100), "Image/Page1/ButtonSelect", false);
        // Ready and CP sit 220 units either side of the centre and 500 units below it.
        Scene.Button(Scene.Place(goPage1.transform.Find("Btn_Ready").gameObject, goPage1.transform, -220, -500, 360, 140), "Ready", page1.Button_Ready);
        Scene.Button(Scene.Place(goPage1.transform.Find("Btn_CP").gameObject, goPage1.transform, 220, -500, 360, 140), "CP", page1.Button_CP);

        GameObject goPage2 = Scene.Make("Page2", canvas.transform, 0, 0, 1080, 1920);
        Scene.Picture(goPage2, "Image/Page2/Background", false);
        goPage2.AddComponent<Page2>();
        // The paper is looked up as m_TargetPaper and then renamed TargetPaper.
        GameObject paper = Scene.Place(goPage2.transform.Find("m_TargetPaper").gameObject, goPage2.transform, 0, 150, 900, 900);
        paper.name = "TargetPaper";
        Scene.Picture(paper, "Image/Page2/TargetPaper", false);
        Scene.Make("Area1", paper.transform, 0, 0, 800, 800).GetComponent<BoxCollider2D>();
        // Both areas are centred on the paper, so the 300-unit Area0 lies wholly inside the
        // 800-unit Area1.
        Scene.Make("Area0", paper.transform, 0, 0, 300, 300).GetComponent<BoxCollider2D>();

        // the slide menu lies over the pages; SlideButton.Release puts it back at (0, -1678)
        GameObject slideRoot = Scene.Make("SlideRoot", canvas.transform, 0, 818, 1080, 200);
        // Worked position: 818 + (-1678) = -860 on the canvas. With a 1920-unit page (half is
        // 960), the 200-unit menu spans -960 to -760, along the bottom edge.
        GameObject goSlide = Scene.Make("SlideMenu", slideRoot.transform, 0, -1678, 1080, 200);
        SlideButton slide = goSlide.AddComponent<SlideButton>();
        Scene.Picture(Scene.Place(goSlide.transform.Find("Img_ButtonSelect").gameObject, goSlide.transform, 0, 0, 100, 100), "Image/Page2/ButtonSelect", false);
        GameObject buttons = Scene.Make("Button", goSlide.transform, 0, 0, 1080, 200);
        // The three buttons are found under the menu but moved into the Button container before
        // they are renamed and wired.
        slide.Btn_SlideArrow = Scene.Place(goSlide.transform.Find("Btn_SlideArrow").gameObject, buttons.transform, -440, 0, 160, 160);
        slide.Btn_SlideArrow.name = "SlideArrow";
        Scene.Button(slide.Btn_SlideArrow, ">", slide.SlideArrow);
        slide.Btn_Clear = Scene.Place(goSlide.transform.Find("Btn_Clear").gameObject, buttons.transform, -150, 0, 240, 140);
        slide.Btn_Clear.name = "Clear";
        Scene.Button(slide.Btn_Clear, "Clear", slide.Clear);
        slide.Btn_CP = Scene.Place(goSlide.transform.Find("Btn_CP").gameObject, buttons.transform, 150, 0, 240, 140);
        slide.Btn_CP.name = "CP";
        Scene.Button(slide.Btn_CP, "CP", slide.CP);
        // This adds an event 0.5 seconds into the RightSlide clip that calls AnimationPause.
        goSlide.GetComponent<Animator>().AddEvent("RightSlide", 0.5f, "AnimationPause");
        goSlide.SetActive(false);

        GameObject goLoad = Scene.Make("Page_Load", canvas.transform, 0, 0, 1080, 1920);
        Scene.Label(Scene.Picture(goLoad, "Image/Loading/Background").gameObject, "LOADING");
        // The cursor is made after the pages and the loading page, so as a later sibling it is
        // drawn above them.
        GameObject cursor = Scene.Make("img_Cursor", canvas.transform, 0, 0, 64, 64);
        Scene.Picture(cursor, "Image/Cursor", false);

        GameObject goMgr = Scene.Make("Game_Mgr", canvas.transform, 0, 0, 1080, 1920);
        // The manager stays inactive while its fields are set. Unity defers Awake on an inactive
        // object, so Awake runs only at SetActive(true), when every reference below is already
        // filled in.
        goMgr.SetActive(false);
        Game_Mgr mgr = goMgr.AddComponent<Game_Mgr>();
        mgr.m_canvas = canvas;
        mgr.page1 = page1;
        // The Page2 component is fetched again here because the AddComponent result was not kept.
        mgr.page2 = goPage2.GetComponent<Page2>();
        mgr.SlideMenu = goSlide;
        mgr.Page_Load = goLoad;
        mgr.img_Cursor = cursor.GetComponent<Image>();
        // The pages are hidden before the manager wakes, so it starts with both of them off.
        goPage1.SetActive(false);
        goPage2.SetActive(false);
        goMgr.SetActive(true);
    }
}
