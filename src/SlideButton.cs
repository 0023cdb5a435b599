/*
 * Drives the slide menu with its arrow, Clear and CP buttons and a highlight frame. SlideArrow
 * plays the opening animation and sets Define.bSlide. AnimationPause then sets Define.bStopSlide
 * and waits until another script or a U or D key clears it, after which it plays the closing
 * animation and resets the selection. Clear only raises Define.bClaer for Page2 to act on; CP
 * quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlideButton : MonoBehaviour
{
    enum SELECTTAB
    {
        SELECTTAB_SlideArrow = 0,
        SELECTTAB_Clear,
        SELECTTAB_CP,
    }

    /// <summary>
    /// The selection starts on the arrow and returns there after each close; SlideArrow moves it to
    /// Clear.
    /// </summary>
    SELECTTAB eSelect = SELECTTAB.SELECTTAB_SlideArrow;

    public GameObject Btn_SlideArrow;
    public GameObject Btn_Clear;
    public GameObject Btn_CP;
    [SerializeField]
    GameObject Img_ButtonSelect;

    public void initialize()
    {
        gameObject.SetActive(true);
        eSelect = SELECTTAB.SELECTTAB_SlideArrow;

        Define.ButtonSelected(Img_ButtonSelect, Btn_SlideArrow);
    }

    public void SlideArrow()
    {
        this.gameObject.GetComponent<Animator>().Play("RightSlide");
        Define.bSlide = true;

        // The selection jumps to Clear so that keys act on the open menu's buttons.
        eSelect = SELECTTAB.SELECTTAB_Clear;

        Define.ButtonSelected(Img_ButtonSelect, Btn_Clear);
    }

    public void Clear()
    {
        Define.bClaer = true;
    }

    public void CP()
    {
        Game_Mgr.Instance.QuitGame();
    }
    //AI용 애니매이션에서 멈춤처리에 들어감
    public void AnimationPause()
    {
        Define.bStopSlide = true;
        StartCoroutine(StopSlideCheck());
    }

    IEnumerator StopSlideCheck()
    {
        // The do-while yields at least one frame before its first check, then waits for any
        // clearing of bStopSlide, such as a Page2 touch or clear, a U or D key here, or Release.
        do
        {
            yield return null;
        } while (Define.bStopSlide);
        Define.bSlide = false;
        this.gameObject.GetComponent<Animator>().Play("LeftSlide");

        eSelect = SELECTTAB.SELECTTAB_SlideArrow;

        Define.ButtonSelected(Img_ButtonSelect, Btn_SlideArrow);
    }

    public void OnArcadePush(string keys)
    {
        // L and R only move between Clear and CP; on the arrow they change nothing.
        if (keys == "L")
        {
            if (eSelect == SELECTTAB.SELECTTAB_CP)
            {
                eSelect = SELECTTAB.SELECTTAB_Clear;
            }
        }
        else if (keys == "R")
        {
            if (eSelect == SELECTTAB.SELECTTAB_Clear)
            {
                eSelect = SELECTTAB.SELECTTAB_CP;
            }
        }
        else if (keys == "U")
        {
            // With the menu paused, U or D on Clear or CP clears bStopSlide, which ends
            // StopSlideCheck's wait and closes the menu.
            switch (eSelect)
            {
                case SELECTTAB.SELECTTAB_SlideArrow:

                    break;
                case SELECTTAB.SELECTTAB_Clear:
                    Define.bStopSlide = false;
                    break;
                case SELECTTAB.SELECTTAB_CP:
                    Define.bStopSlide = false;
                    break;
            }
        }
        else if (keys == "D")
        {
            switch (eSelect)
            {
                case SELECTTAB.SELECTTAB_SlideArrow:

                    break;
                case SELECTTAB.SELECTTAB_Clear:
                    Define.bStopSlide = false;
                    break;
                case SELECTTAB.SELECTTAB_CP:
                    Define.bStopSlide = false;
                    break;
            }
        }
        else if (keys == "S")
        {
            switch (eSelect)
            {
                case SELECTTAB.SELECTTAB_SlideArrow:
                    SlideArrow();
                    break;
                case SELECTTAB.SELECTTAB_Clear:
                    Clear();
                    break;
                case SELECTTAB.SELECTTAB_CP:
                    CP();
                    break;
            }

            Define.PlayUISound();
        }

        MoveSelectTab();
    }

    public void Release()
    {
        // Moves the menu to anchored y -1678 and clears the pause flag before hiding it.
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1678);
        Define.bStopSlide = false;
        gameObject.SetActive(false);
    }

    public void MoveSelectTab()
    {
        // There is no case for the arrow, so its frame is drawn only by initialize and
        // StopSlideCheck; with the arrow selected, the frame stays where it was.
        switch (eSelect)
        {
            case SELECTTAB.SELECTTAB_Clear:                
                Define.ButtonSelected(Img_ButtonSelect, Btn_Clear);
                break;
            case SELECTTAB.SELECTTAB_CP:                
                Define.ButtonSelected(Img_ButtonSelect, Btn_CP);
                break;
        }
    }

    public void MoveButtonSelect(int iSelectTab)
    {
        // The int is cast unchecked: 0 is the arrow, 1 Clear and 2 CP.
        eSelect = (SELECTTAB)iSelectTab;

        MoveSelectTab();
    }
}
