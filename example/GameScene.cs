// The shooting game's scene (start: GameMainScript): what the scene held and the engine stand-in
// can't make by itself: the pages' layout, the touch targets' places, sizes and 2D colliders, the
// texts the pages write to, the prefabs' insides (tile, chance icon, bullet mark) and what the
// animation clips show (the tile's states, the menu spreading, the hit outline fading).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class GameScene
{
    public static void Build()
    {
        Prefabs();

        Canvas canvas = Scene.Canvas("Canvas");
        new GameObject("AudioPlayer");

        GameObject goGameUI = Scene.Make("GameUIPanel", canvas.transform, 0, 0, 1080, 1920);
        GameObject goPlayerUI = Scene.Make("PlayerUI", goGameUI.transform, 0, 0, 1080, 1920);
        ShootPanel(goPlayerUI.transform);
        ResultPanel(goPlayerUI.transform);
        ShooterPanel(goGameUI.transform);
        NotifyPanel(canvas.transform);

        Scene.Make("InputDisplay", canvas.transform, 0, 0, 1080, 1920);

        GameObject goDisconnect = Scene.Make("UI Disconnect Image", canvas.transform, 0, 0, 1080, 1920);
        Scene.Label(Scene.Picture(goDisconnect, "Image/UI/Disconnect", false).gameObject, "DISCONNECTED");
        Scene.Picture(Scene.Make("Loding Progress Image", goDisconnect.transform, 0, -200, 120, 120), "Image/UI/Loading", false);

        // the start object, last on the canvas: its cursor (field cursorObj) is drawn over everything
        GameObject goMain = Scene.Make("GameMainScript", canvas.transform, 0, 0, 1080, 1920);
        Scene.Picture(Scene.Make("cursorObj", goMain.transform, 0, 0, 64, 64), "Image/Cursor", false);
        goMain.AddComponent<GameMainScript>();
    }

    // The prefabs the code loads (placeholders cached by path): their insides.
    static void Prefabs()
    {
        // a tile; the code places the copies on the board and hit-tests "TargetPlate"
        GameObject tile = Resources.Load<GameObject>("Prefab/Game/Target");
        ((RectTransform)tile.transform).sizeDelta = new Vector2(100, 110);
        GameObject plate = Scene.Make("TargetPlate", tile.transform, 0, 0, 100, 110);
        Scene.Picture(plate, "Image/Game/TILE", false);
        plate.GetComponent<BoxCollider2D>();
        Animator animPlate = plate.GetComponent<Animator>();
        plate.AddComponent<TargetPlateClips>();
        foreach (string state in TargetPlateClips.Pictures.Keys)
            animPlate.AddEvent(state, 0f, "Look");

        // a chance icon; its first child is shown while the chance is left
        GameObject chance = Resources.Load<GameObject>("Prefab/Game/Chance");
        ((RectTransform)chance.transform).sizeDelta = new Vector2(60, 60);
        Scene.Picture(Scene.Make("Icon", chance.transform, 0, 0, 60, 60), "Image/Game/CHANCE", false);

        // a bullet mark (shots on the board, touches on the pages)
        GameObject bullet = Resources.Load<GameObject>("Prefab/Bullet");
        ((RectTransform)bullet.transform).sizeDelta = new Vector2(60, 60);
        Scene.Picture(bullet, "Image/Game/Bullet", false);
        bullet.AddComponent<PrefabBulletAnim>();
    }

    // The shoot page: board, scores, round, time, chances, press-button panel, menu.
    static void ShootPanel(Transform parent)
    {
        GameObject goShoot = Scene.Make("ShootPanel", parent, 0, 0, 1080, 1920);
        Scene.Picture(goShoot, "Image/Game/GAME_BG", false);

        GameObject goTarget = Scene.Make("Target", goShoot.transform, 0, 0, 1080, 1920);
        GameObject goBG = Scene.Make("BG", goTarget.transform, 0, 0, 1080, 1920);
        Scene.Picture(Scene.Make("Background_24", goBG.transform, 0, 0, 1000, 1000), "Image/Game/Background_24", false);
        Scene.Picture(Scene.Make("Background_32", goBG.transform, 0, 0, 1000, 1000), "Image/Game/Background_32", false);
        Scene.Make("Targets", goTarget.transform, 0, 0, 1080, 1920);

        Scene.Make("BulletList", goShoot.transform, 0, 0, 1080, 1920);

        GameObject goScoreCount = Scene.Make("ScoreCountUI", goShoot.transform, 0, 0, 1080, 1920);
        GameObject goPlayerScore = Scene.Make("PlayerScoreUI", goScoreCount.transform, 0, 0, 1080, 1920);
        Scene.Make("Player1ScoreText", goPlayerScore.transform, -380, 740, 200, 120).GetComponent<Text>().text = "0";
        Scene.Make("Player2ScoreText", goPlayerScore.transform, 380, 740, 200, 120).GetComponent<Text>().text = "0";

        GameObject goRound = Scene.Make("RoundUI", goScoreCount.transform, 0, 0, 1080, 1920);
        Scene.Picture(Scene.Make("CurRound", goRound.transform, 0, 740, 200, 120), null, false);
        Scene.Make("TimeText", goRound.transform, 0, 500, 300, 80).GetComponent<Text>().text = "0.00";
        GameObject goScoreDisplay = Scene.Make("ScoreDisplay", goRound.transform, 0, 620, 600, 40);
        Scene.Picture(Scene.Make("BlueBar", goScoreDisplay.transform, 0, 0, 600, 30), "Image/Game/BLUE_BAR", false);
        GameObject goRedBar = Scene.Make("RedBar", goScoreDisplay.transform, -300, 0, 600, 30);
        ((RectTransform)goRedBar.transform).pivot = new Vector2(0f, 0.5f);
        Scene.Picture(goRedBar, "Image/Game/RED_BAR", false);
        GameObject goIcon = Scene.Make("Icon", goScoreDisplay.transform, 0, 0, 60, 60);
        Scene.Picture(Scene.Make("Icon_red", goIcon.transform, 0, 0, 60, 60), "Image/Game/ICON_RED", false);
        Scene.Picture(Scene.Make("Icon_blue", goIcon.transform, 0, 0, 60, 60), "Image/Game/ICON_BLUE", false);
        GameObject goTurnSign = Scene.Make("TurnSign", goScoreDisplay.transform, 0, 0, 600, 40);
        Scene.Picture(Scene.Make("Turn_red", goTurnSign.transform, -340, 0, 60, 40), "Image/Game/TURN_RED", false);
        Scene.Picture(Scene.Make("Turn_blue", goTurnSign.transform, 340, 0, 60, 40), "Image/Game/TURN_BLUE", false);
        // the outline flash of the shooter's colour fades out in half a second
        GameObject goOutline = Scene.Make("HitOutlineEffect", goRound.transform, 0, 0, 1080, 1920);
        Image imageOutline = Scene.Picture(goOutline, null, false);
        imageOutline.color = new Color(1f, 1f, 1f, 0f);
        Animator animOutline = goOutline.GetComponent<Animator>();
        animOutline.AddEvent("CommonEffects_AlphaFadeOut", 0f, () => imageOutline.color = Color.white);
        animOutline.AddEvent("CommonEffects_AlphaFadeOut", 0.5f, () => imageOutline.color = new Color(1f, 1f, 1f, 0f));
        // the code puts the chance icons at y -820 of it
        Scene.Make("ChanceUI", goRound.transform, 0, 0, 1080, 1920);

        GameObject goPress = Scene.Make("PressButtonPanel", goShoot.transform, 0, -560, 900, 200);
        Scene.Picture(goPress, "Image/Game/PRESS_BUTTON", false);
        Scene.Make("P1Text", goPress.transform, 0, 30, 900, 100).GetComponent<Text>().text = "PLAYER 1 (RED): PRESS A BUTTON";
        Scene.Make("P2Text", goPress.transform, 0, 30, 900, 100).GetComponent<Text>().text = "PLAYER 2 (BLUE): PRESS A BUTTON";
        GameObject goLine = Scene.Make("Line Mask", goPress.transform, 0, -60, 900, 20);
        Scene.Picture(goLine, "Image/Game/PRESS_LINE", false);

        // HIT / MISS / LOSS floating text, hidden until a shot
        GameObject goHit = Scene.Make("HIT", goShoot.transform, 0, 0, 300, 100);
        goHit.GetComponent<TextMeshProUGUI>().color = new Color(1f, 1f, 1f, 0f);
        goHit.AddComponent<MovedHitEFF>();

        // the menu at the top right; Clear and CP spread out to its left
        GameObject goButtons = Scene.Make("Buttons", goShoot.transform, 460, 880, 120, 120);
        GameObject goMenu = Scene.Make("Menu Button", goButtons.transform, 0, 0, 120, 120);
        Scene.Picture(goMenu, "Image/Game/MENU");
        Scene.Label(goMenu, "MENU");
        goMenu.GetComponent<BoxCollider2D>();
        GameObject goClear = MenuItem(goMenu.transform, "Clear", -170);
        GameObject goCP = MenuItem(goMenu.transform, "CP", -340);
        Animator animMenu = goButtons.GetComponent<Animator>();
        animMenu.AddEvent("MenuButton_Spread", 0f, () => { goClear.SetActive(true); goCP.SetActive(true); });
        animMenu.AddEvent("MenuButton_Back", 0f, () => { goClear.SetActive(false); goCP.SetActive(false); });
        animMenu.AddEvent("MenuButton_Default", 0f, () => { goClear.SetActive(false); goCP.SetActive(false); });
    }

    static GameObject MenuItem(Transform menu, string name, float x)
    {
        GameObject go = Scene.Make(name + " Button", menu, x, 0, 150, 110);
        Scene.Picture(go, "Image/Game/" + name.ToUpperInvariant());
        Scene.Picture(Scene.Make(name + " Select Image", go.transform, 0, 0, 160, 120), "Image/Game/SELECT", false).gameObject.SetActive(false);
        Scene.Label(go, name);
        go.GetComponent<BoxCollider2D>();
        go.SetActive(false);
        return go;
    }

    // A row of buttons hit-tested by name; each button's first child is its selection mark.
    static void ButtonRow(Transform parent, string[] names, float spacing, float width)
    {
        for (int i = 0; i < names.Length; i++)
        {
            float x = (i - (names.Length - 1) / 2f) * spacing;
            GameObject go = Scene.Make(names[i], parent, x, 0, width, 140);
            Scene.Picture(go, "Image/Game/" + names[i].ToUpperInvariant());
            Scene.Picture(Scene.Make("Select Image", go.transform, 0, 0, width + 20, 160), "Image/Game/SELECT", false).gameObject.SetActive(false);
            Scene.Label(go, names[i]);
            go.GetComponent<BoxCollider2D>();
        }
    }

    // The result page: the winner, the play time, the screenshot slot and Back / Agree / Home.
    static void ResultPanel(Transform parent)
    {
        GameObject goPanel = Scene.Make("ResultPanel", parent, 0, 0, 1080, 1920);
        GameObject goResult = Scene.Make("GameResult", goPanel.transform, 0, 0, 1080, 1920);
        Scene.Picture(goResult, "Image/Game/RESULT_BG", false);
        GameObject goPage = Scene.Make("ResultPage", goResult.transform, 0, 0, 1080, 1920);
        Scene.Picture(Scene.Make("ResultEffect", goPage.transform, 0, 300, 700, 700), null, false);
        Scene.Picture(Scene.Make("ResultWinnerImg", goPage.transform, 0, 300, 500, 500), null, false);
        Scene.Picture(Scene.Make("ResultScreenShoot", goPage.transform, 0, -300, 480, 480), null, false);
        Scene.Make("PlayTime", goPage.transform, 0, -80, 400, 80).GetComponent<Text>();
        GameObject goThree = Scene.Make("ThreeBtn", goResult.transform, 0, -700, 1080, 160);
        ButtonRow(goThree.transform, new[] { "Back", "Agree", "Home" }, 340, 300);
    }

    // The ready page: two buttons (Home, Agree) at first, three (Back, Agree, Home) after a match.
    static void ShooterPanel(Transform parent)
    {
        GameObject goPanel = Scene.Make("ShooterPanel", parent, 0, 0, 1080, 1920);
        Scene.Picture(goPanel, "Image/Game/READY_BG", false);
        GameObject goTwo = Scene.Make("TwoBtn", goPanel.transform, 0, -700, 1080, 160);
        ButtonRow(goTwo.transform, new[] { "Home", "Agree" }, 440, 360);
        GameObject goThree = Scene.Make("ThreeBtn", goPanel.transform, 0, -700, 1080, 160);
        ButtonRow(goThree.transform, new[] { "Back", "Agree", "Home" }, 340, 300);
        Scene.Make("Ver Text", goPanel.transform, 360, -910, 320, 60).GetComponent<Text>();
    }

    // The notices over the board: each player's ready blink, and "None" (the admin end: no text).
    static void NotifyPanel(Transform parent)
    {
        GameObject goNotify = Scene.Make("NotifyPanel", parent, 0, 0, 1080, 1920);
        Scene.Picture(goNotify, null, false).color = new Color(0f, 0f, 0f, 0.5f);
        string[] colours = { "RED", "BLUE" };
        for (int i = 1; i <= 2; i++)
        {
            Scene.Make("Player" + i + "ReadyText", goNotify.transform, 0, 0, 900, 200).GetComponent<Text>().text = "PLAYER " + i + " READY";
            Scene.Picture(Scene.Make("Player" + i + "ReadyBGText", goNotify.transform, 0, 0, 900, 200), "Image/Game/READY_" + colours[i - 1], false);
            Scene.Make("Player" + i + "ShootText", goNotify.transform, 0, -200, 900, 200).GetComponent<Text>().text = "SHOOT!";
        }
        Scene.Make("None", goNotify.transform, 0, 0, 1080, 1920);
    }
}

/// <summary>
/// The tile's animation clips (on the tile prefab's TargetPlate): each state ends on a picture of
/// the tile. The stand-in's Animator calls Look when a state is played (events added in Build).
/// </summary>
public class TargetPlateClips : MonoBehaviour
{
    public static readonly Dictionary<string, string> Pictures = new Dictionary<string, string>
    {
        { "GamePersonalTarget_Default", "TILE" },
        { "GamePersonalTarget_HighLight", "TILE_HIGHLIGHT" },
        { "GamePersonalTarget_HighLightRed", "RED_TILE_HIGHLIGHT" },
        { "GamePersonalTarget_HighLightBlue", "BLUE_TILE_HIGHLIGHT" },
        { "GamePersonalTarget_SpinToRed", "RED_TILE" },
        { "GamePersonalTarget_SpinToBlue", "BLUE_TILE" },
    };

    void Look()
    {
        GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Game/" + Pictures[GetComponent<Animator>().currentState]);
    }
}
