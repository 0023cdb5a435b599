using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Cabinet;

// The shooting game (start: GameMainScript) as the README starts it, with the board stand-in.
// Screen points: ready page Home 320,1660  Agree 760,1660 (two buttons); Back 200,1660  Agree
// 540,1660  Home 880,1660 (three buttons, and the result page); menu 1000,80, Clear 830,80 and
// CP 660,80 once spread; 540,1450 hits nothing. Tiles come from the seeded Random, so they repeat
// run to run: the places below were read from `show` (the first highlight is always 643,684, the
// blue tile 231,921 and the red tiles 128,981 and 231,1039 of the first match).
public class GameTests
{
    const string Start = "wait 1\nkey Return\nwait 0.5\n";          // ready page: S on Agree
    const string Press = "board key S\nwait 2.3\n";                  // a turn: the press, the ready blink
    const string Miss = "wait 0.3\nboard touch 540 1450\n";          // an empty shot, after the grace
    const string Over = "wait 3.5\n";                                // a turn's end: 2 s, then 1 s to the next
    const string Clear = "board touch 1000 80\nwait 0.1\nboard touch 830 80\nwait 1.2\n";
    const string Again = "board touch 540 1660\nwait 0.1\nboard touch 540 1660\nwait 0.5\n";   // result Agree, ready Agree

    static string Repeat(string s, int n) => new StringBuilder().Insert(0, s, n).ToString();
    static string Scores(string screen) =>
        string.Join(":", Regex.Matches(screen, @"Player\dScoreText ""(-?\d+)""").Cast<Match>().Select(m => m.Groups[1].Value));

    // ------------------------------------------------------------------ the jobs

    [Fact]
    public void Ready_page_selection_moves_S_starts_a_match_and_Home_leaves()
    {
        var c = new Cabinet();
        c.Run("game", "wait 1\nshow\nboard key L\nshow\nboard key R\nshow\nboard key S\nwait 0.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("TwoBtn", s[0]);
        Assert.Contains("Agree [AGREE] @760,1660\n          Select Image", s[0]);
        Assert.Contains("Home [HOME] @320,1660\n          Select Image", s[1]);
        Assert.Contains("Agree [AGREE] @760,1660\n          Select Image", s[2]);
        Assert.DoesNotContain("ShooterPanel", s[3]);
        Assert.Contains("P1Text \"PLAYER 1 (RED): PRESS A BUTTON\"", s[3]);
        Assert.Equal(new[] { "Move", "Move", "Button" }, c.Sounds);

        var home = new Cabinet();
        home.Run("game", "wait 1\nboard touch 320 1660\nwait 0.5\necho not reached\n");
        Assert.Equal(new[] { "Button" }, home.Sounds);
        Assert.DoesNotContain("not reached", home.Output);
    }

    [Fact]
    public void A_match_highlights_for_3_s_captures_and_ends_after_three_rounds_of_two_turns()
    {
        var c = new Cabinet();
        c.Run("game", Start + "show\n" + Press + "show\nwait 3\nshow\nwait 1\nshow\nboard touch 334 627\nwait 0.1\nshow\n" +
                      Repeat(Miss, 3) + Over + Repeat("show\n" + Press + "show\n" + Repeat(Miss, 5) + Over, 5) +
                      "wait 1\nshow\nquit\n");
        var s = c.Screens;
        // waits for the press; then a highlight that goes after 3 s with a chance, and another 1 s later
        Assert.Contains("P1Text", s[0]);
        Assert.DoesNotContain("HIGHLIGHT", s[0]);
        Assert.Contains("TargetPlate [BLUE_TILE_HIGHLIGHT] @643,684", s[1]);
        Assert.Equal(5, Count(s[1], "Chance(Clone)"));
        Assert.DoesNotContain("HIGHLIGHT", s[2]);
        Assert.Equal(4, Count(s[2], "Chance(Clone)"));
        Assert.Contains("TargetPlate [BLUE_TILE_HIGHLIGHT] @334,627", s[3]);
        // the highlighted tile turns red, costs a chance, and the scores follow
        Assert.Contains("TargetPlate [RED_TILE] @334,627", s[4]);
        Assert.Equal("22:20", Scores(s[4]));
        Assert.Equal(3, Count(s[4], "Chance(Clone)"));
        // turns: red then blue, three rounds
        Assert.Equal(new[] { "P2Text", "P1Text", "P2Text", "P1Text", "P2Text" },
            new[] { 5, 7, 9, 11, 13 }.Select(i => s[i].Contains("P1Text") ? "P1Text" : s[i].Contains("P2Text") ? "P2Text" : "none"));
        Assert.Equal(new[] { "red1r", "blue1r", "red2r", "blue2r", "red3r", "blue3r" },
            new[] { 1, 6, 8, 10, 12, 14 }.Select(i => Regex.Match(s[i], @"CurRound \[(\w+)\]").Groups[1].Value));
        Assert.Contains("ResultWinnerImg [RESULT_RED-WIN-ICON]", s[15]);
        Assert.Equal("22:20", Scores(s[15]));
        Assert.Equal(22, Count(s[15], "[RED_TILE]"));
        Assert.Equal(20, Count(s[15], "[BLUE_TILE]"));
        Assert.Equal(new[] { "Beep", "LOSS_ATS", "Commantative" }, c.Sounds.SkipWhile(x => x != "Beep").Take(3));
    }

    [Fact]
    public void Menu_opens_Clear_and_CP_and_CP_quits()
    {
        var c = new Cabinet();
        c.Run("game", Start + Press + "show\nboard touch 1000 80\nwait 0.1\nshow\nboard touch 660 80\nwait 0.5\necho not reached\n");
        var s = c.Screens;
        Assert.DoesNotContain("Clear Button", s[0]);
        Assert.Contains("Clear Button [CLEAR] @830,80\n              Clear Select Image", s[1]);
        Assert.Contains("CP Button [CP] @660,80", s[1]);
        Assert.DoesNotContain("not reached", c.Output);
    }

    [Fact]
    public void Result_page_shows_the_winner_a_second_after_the_match_and_its_buttons_work()
    {
        var c = new Cabinet();
        c.Run("game", Start + Press + "board touch 1000 80\nwait 0.1\nboard touch 830 80\nwait 0.5\nshow\nwait 0.6\nshow\n" +
                      "board touch 200 1660\nwait 0.1\nshow\nboard touch 200 1660\nwait 0.1\nshow\n" +
                      "board touch 540 1660\nwait 0.1\nshow\nboard key L\nboard key S\nwait 0.1\nshow\n" +
                      "board touch 880 1660\nwait 0.5\necho not reached\n");
        var s = c.Screens;
        Assert.DoesNotContain("GameResult", s[0]);
        Assert.Contains("ResultWinnerImg [RESULT_DRAW-ICON]", s[1]);
        // Back: the board, with the three buttons on it; Back again: the results
        Assert.DoesNotContain("GameResult", s[2]);
        Assert.Contains("TargetPlate", s[2]);
        Assert.Contains("        ThreeBtn\n          Back [BACK] @200,1660", s[2]);
        Assert.Contains("ResultWinnerImg [RESULT_DRAW-ICON]", s[3]);
        // Agree: the ready page with three buttons; its Back shows the results again
        Assert.Contains("ShooterPanel", s[4]);
        Assert.Contains("ThreeBtn\n        Back [BACK] @200,1660\n", s[4]);
        Assert.Contains("Agree [AGREE] @540,1660\n          Select Image", s[4]);
        Assert.DoesNotContain("ShooterPanel", s[5]);
        Assert.Contains("ResultWinnerImg [RESULT_DRAW-ICON]", s[5]);
        Assert.Equal(3, c.Sounds.Count(x => x == "fanfare1"));
        Assert.DoesNotContain("not reached", c.Output);
    }

    [Fact]
    public void Disconnect_screen_hides_on_the_first_input_and_Alt_Ctrl_or_SM_end_the_match_at_once()
    {
        var c = new Cabinet();
        c.Run("game", "wait 1\nshow\nkey RightArrow\nshow\nboard touch 760 1660\nwait 0.5\n" + Press +
                      "board touch 643 684\nwait 0.3\nhold LeftAlt+LeftControl\nwait 0.1\nshow\nrelease LeftAlt+LeftControl\nwait 1.2\nshow\n" +
                      Again + Press + "board key SM\nwait 0.1\nshow\nwait 1.2\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("UI Disconnect Image", s[0]);
        Assert.DoesNotContain("UI Disconnect Image", s[1]);
        foreach (int i in new[] { 2, 4 })
        {
            Assert.Contains("NotifyPanel", s[i]);
            Assert.DoesNotContain("HIGHLIGHT", s[i]);
            Assert.DoesNotContain("GameResult", s[i]);
        }
        Assert.Contains("ResultWinnerImg [RESULT_RED-WIN-ICON]", s[3]);
        Assert.Contains("ResultWinnerImg [RESULT_DRAW-ICON]", s[5]);
    }

    // ------------------------------------------------------------------ the rules of the match

    [Fact]
    public void Capture_of_a_rival_tile_moves_a_point_and_a_chance()
    {
        var c = new Cabinet();
        c.Run("game", Start + Press + Repeat(Miss, 5) + Over + Press + "show\nboard touch 437 1038\nwait 0.1\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("TargetPlate [RED_TILE_HIGHLIGHT] @437,1038", s[0]);
        Assert.Contains("TargetPlate [BLUE_TILE] @437,1038", s[1]);
        Assert.Equal("20:22", Scores(s[1]));
        Assert.Equal(4, Count(s[1], "Chance(Clone)"));
        Assert.Equal(1, Count(s[1], "[RED_TILE_HIGHLIGHT]"));
        Assert.Contains("HIT \"HIT\"", s[1]);
        Assert.Equal(new[] { "LOSS_ATS", "Commantative" }, c.Sounds.Skip(c.Sounds.Length - 2));
    }

    [Fact]
    public void Own_tile_is_lost_a_miss_costs_a_chance_and_the_first_fifth_of_a_second_is_forgiven()
    {
        var c = new Cabinet();
        c.Run("game", Start + Press + "show\nboard touch 128 981\nshow\nboard touch 231 1039\nwait 0.1\nshow\n" +
                      "wait 0.2\nboard touch 231 921\nshow\n" + Miss + "wait 0.1\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("TargetPlate [RED_TILE] @128,981", s[0]);
        // own tile: it goes to the rival
        Assert.Contains("TargetPlate [BLUE_TILE] @128,981", s[1]);
        Assert.Equal("20:22", Scores(s[1]));
        Assert.Equal(4, Count(s[1], "Chance(Clone)"));
        // within 0.2 s of the new highlight: nothing lost
        Assert.Contains("TargetPlate [RED_TILE] @231,1039", s[2]);
        Assert.Equal("20:22", Scores(s[2]));
        Assert.Equal(4, Count(s[2], "Chance(Clone)"));
        // a rival tile that is not highlighted, and an empty shot: a chance each
        Assert.Contains("TargetPlate [BLUE_TILE] @231,921", s[3]);
        Assert.Equal(3, Count(s[3], "Chance(Clone)"));
        Assert.Equal(2, Count(s[4], "Chance(Clone)"));
        Assert.Equal("20:22", Scores(s[4]));
        Assert.Equal(new[] { "Whip", "HIT_ATS", "Miss", "Miss" }, c.Sounds.SkipWhile(x => x != "Whip"));
    }

    [Fact]
    public void A_24_inch_board_has_18_tiles_and_3_chances_a_turn()
    {
        var c = new Cabinet();
        c.WriteFile("C:/FentaDor/Fentador/Launcher/Output/config.json", "{\"nMoSize\":24}");
        // red takes three highlights, blue loses three own tiles, red takes the last three: the
        // round ends on the last tile and the next one waits for red's press
        c.Run("game", Start + Press + "show\nboard touch 540 820\nwait 0.3\nboard touch 252 820\nwait 0.3\nboard touch 540 1312\n" +
                      Over + "show\n" + Press + "show\nwait 0.3\nboard touch 396 738\nwait 0.3\nboard touch 396 1066\nwait 0.3\nboard touch 684 738\n" +
                      Over + Press + "board touch 828 820\nwait 0.3\nboard touch 828 984\nwait 0.3\nboard touch 684 1066\nwait 0.3\n" +
                      "board key S\nwait 3.5\nshow\nquit\n");
        var s = c.Screens;
        Assert.Contains("Background_24", s[0]);
        Assert.Equal(18, Count(s[0], "TargetPlate"));
        Assert.Equal("9:9", Scores(s[0]));
        Assert.Equal(3, Count(s[0], "Chance(Clone)"));
        Assert.Contains("P2Text", s[1]);
        Assert.Equal("12:6", Scores(s[1]));
        Assert.Equal(3, Count(s[2], "Chance(Clone)"));
        Assert.Equal("18:0", Scores(s[3]));
        Assert.Contains("CurRound [red3r]", s[3]);
        Assert.DoesNotContain("P2Text", s[3]);
    }

    [Fact]
    public void Winner_is_red_blue_or_draw_by_the_scores()
    {
        var c = new Cabinet();
        c.Run("game", Start + Press + Clear + "show\n" +
                      Again + Press + "board touch 746 627\nwait 0.1\n" + Clear + "show\n" +
                      Again + Press + "board touch 231 803\nwait 0.1\n" + Clear + "show\nquit\n");
        var s = c.Screens;
        Assert.Equal("21:21", Scores(s[0]));
        Assert.Contains("ResultWinnerImg [RESULT_DRAW-ICON]", s[0]);
        Assert.Equal("22:20", Scores(s[1]));
        Assert.Contains("ResultWinnerImg [RESULT_RED-WIN-ICON]", s[1]);
        Assert.Equal("20:22", Scores(s[2]));
        Assert.Contains("ResultWinnerImg [RESULT_BLUE-WIN-ICON]", s[2]);
    }

    [Fact]
    public void Idle_ready_and_result_pages_quit_after_5_minutes_but_the_board_view_does_not()
    {
        var ready = new Cabinet();
        ready.Env["UNITY_FRAME_SLEEP_MS"] = "0";
        ready.Run("game", "wait 299\necho still running\nwait 2\necho not reached\n");
        Assert.Contains("still running", ready.Output);
        Assert.DoesNotContain("not reached", ready.Output);

        // Back on the results stops the count (the board view); Back again starts it anew
        var result = new Cabinet();
        result.Env["UNITY_FRAME_SLEEP_MS"] = "0";
        result.Run("game", Start + Press + Clear + "board touch 200 1660\nwait 400\necho still running\n" +
                           "board touch 200 1660\nwait 299\necho still running\nwait 2\necho not reached\n");
        Assert.Equal(2, Count(result.Output, "still running"));
        Assert.DoesNotContain("not reached", result.Output);
    }

    [Fact]
    public void DisplayTime_gives_minutes_seconds_and_hundredths()
    {
        Assert.Equal("01:23.45", MHTime.DisplayTime(83456));
        Assert.Equal("00:00.00", MHTime.DisplayTime(-5));
        Assert.Equal("61:01.00", MHTime.DisplayTime(3661000));
    }
}
