/*
 * Runs the target app end to end through a fresh Cabinet per test and checks its screens, sounds
 * and output. The tests cover the first page's highlight between Ready and CP, board touches
 * acting there after a delay, the target paper's numbered hits and Clear, and the slide menu's
 * unnumbered marks and its CP.
 */
using System.Linq;
using Xunit;

// The target app (start: Game_Mgr) as the README starts it, with the board stand-in.
// Screen points: Ready 320,1460  CP 760,1460; target paper 540,810 (Area0 300 x 300 inside
// Area1 800 x 800); slide menu: arrow 100,1820, Clear 390,1820, CP 690,1820.
public class TargetAppTests
{
    [Fact]
    public void Page1_highlight_moves_within_its_ends_and_S_on_Ready_opens_the_target_paper()
    {
        var c = new Cabinet();
        c.Run("target", "wait 1\nshow\nkey RightArrow\nkey RightArrow\nshow\nkey LeftArrow\nkey LeftArrow\nshow\nkey Return\nwait 0.1\nshow\nquit\n");
        var s = c.Screens;
        Assert.DoesNotContain("LOADING", s[0]);
        // The highlight sits 6 points up and left of the button point, so 320,1460 becomes
        // 314,1454; arrows stop at either end.
        Assert.Contains("Img_ButtonSelect [ButtonSelect] @314,1454", s[0]);
        Assert.Contains("Img_ButtonSelect [ButtonSelect] @754,1454", s[1]);
        Assert.Contains("Img_ButtonSelect [ButtonSelect] @314,1454", s[2]);
        Assert.Contains("TargetPaper", s[3]);
        Assert.DoesNotContain("Btn_Ready", s[3]);
        Assert.Equal(new[] { "eUI_SOUND_BTN", "eEFT_SOUND_BEEP" }, c.Sounds);
    }

    [Fact]
    public void Page1_board_touches_act_after_a_fifth_of_a_second_and_mouse_clicks_are_ignored()
    {
        var c = new Cabinet();
        // The mouse click on Ready is ignored, and the touch at 100,300 misses and leaves a fading
        // mark. CP's touch has not acted 0.1 s later but has ended the run by 0.3 s.
        c.Run("target", "wait 1\nclick 320 1460\nwait 0.5\nboard touch 100 300\nwait 0.1\nshow\nwait 0.5\nshow\nboard touch 760 1460\nwait 0.1\necho still running\nwait 0.2\necho not reached\n");
        var s = c.Screens;
        Assert.Contains("Btn_Ready", s[0]);
        Assert.Contains("Bullet(Clone) [Bullet] (alpha", s[0]);
        // the mark fades out in its half second
        Assert.DoesNotContain("Bullet(Clone)", s[1]);
        Assert.Equal(new[] { "eUI_SOUND_MISS" }, c.Sounds);
        Assert.Contains("still running", c.Output);
        Assert.DoesNotContain("not reached", c.Output);
    }

    [Fact]
    public void Target_paper_numbers_hits_by_area_and_Clear_starts_again_at_one()
    {
        var c = new Cabinet();
        // Area0 spans y 660 to 960 around 810 and Area1 spans 410 to 1210, so 540,810 is green,
        // 540,500 is red, and 540,1500 misses unnumbered. The arrow and Clear empty the marks, and
        // the next hit is numbered 1 again.
        c.Run("target", "wait 1\nboard touch 320 1460\nwait 0.5\nboard touch 540 810\nboard touch 540 500\nboard touch 540 1500\nwait 0.1\nshow\n" +
                        "board touch 100 1820\nwait 1\nboard touch 390 1820\nwait 0.5\nshow\nboard touch 540 500\nwait 0.1\nshow\nquit\n");
        var s = c.Screens;
        // Numbers are drawn 40 points above the hit: 810 becomes 770 and 500 becomes 460.
        Assert.Contains("Count \"1\" {green} @540,770", s[0]);
        Assert.Contains("Count \"2\" {red} @540,460", s[0]);
        Assert.DoesNotContain("Count \"3\"", s[0]);
        Assert.Equal(new[] { "eEFT_SOUND_BEEP", "eEFT_SOUND_HIT2", "eEFT_SOUND_HIT1", "eUI_SOUND_MISS" }, c.Sounds.Take(4));
        Assert.DoesNotContain("Count \"", s[1].Replace("Count \"\"", ""));
        Assert.Contains("Count \"1\" {red}", s[2]);
    }

    [Fact]
    public void Slide_menu_marks_are_unnumbered_U_slides_it_back_and_its_CP_quits()
    {
        var c = new Cabinet();
        // Return twice opens the paper and then the slide menu, where a hit gets an empty number.
        // UpArrow slides the menu back, so the next hit is numbered 1. Return, RightArrow and
        // Return then reach the menu's CP, which ends the run.
        c.Run("target", "wait 1\nkey Return\nwait 0.5\nkey Return\nwait 1\nboard touch 540 810\nwait 0.1\nshow\n" +
                        "key UpArrow\nwait 0.1\nboard touch 540 810\nwait 0.1\nshow\nkey Return\nwait 1\nkey RightArrow\nkey Return\necho not reached\n");
        var s = c.Screens;
        Assert.Contains("Count \"\"", s[0]);
        Assert.DoesNotContain("Count \"1\"", s[0]);
        Assert.Contains("Count \"1\" {green}", s[1]);
        Assert.DoesNotContain("not reached", c.Output);
    }
}
