/*
 * Runs the first page, a two-button menu of Ready and CP with a highlight frame over the selected
 * button. A touch selects a button, moves the frame and presses the button 0.2 seconds later;
 * arcade keys L and R move between the two, and S presses the selected one. Ready requests the
 * second page through Define.eNewGameState, which Game_Mgr applies later; CP quits.
 */
using UnityEngine;
using UnityEngine.UI;


public class Page1 : MonoBehaviour
{
    enum SELECTTAB
    {
        SELECTTAB_Ready = 0,
        SELECTTAB_CP,
    }

    /// <summary>
    /// The selected tab; its int value is the index MoveButtonSelect takes, 0 for Ready and 1 for
    /// CP.
    /// </summary>
    SELECTTAB eSelect = SELECTTAB.SELECTTAB_Ready;

    [SerializeField]
    GameObject Btn_Ready;
    [SerializeField]
    GameObject Btn_CP;
    [SerializeField]
    GameObject Img_ButtonSelect;

    /// <summary>
    /// Resets to Ready each time the page is entered, so the previous visit's selection is dropped.
    /// </summary>
    public void Initialize()
    {
        gameObject.SetActive(true);
        this.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        eSelect = SELECTTAB.SELECTTAB_Ready;

        Define.ButtonSelected(Img_ButtonSelect, Btn_Ready);
    }
    /// <summary>
    /// Destroys every marker in the shared list and then empties it, so the next page starts with
    /// none.
    /// </summary>
    public void Release()
    {
        Define.bUISound = false;
        
        foreach(GameObject obj in Define.BulletList)
        {
            GameObject.Destroy(obj);
        }
        Define.BulletList.RemoveAll(x => true);
        

        gameObject.SetActive(false);
    }

    public void OnClickEvent(Vector3 worldpos)
    {
        GameObject obj = Define.GetUIObj(worldpos);

        // A marker is left at every touch, hit or not, and fades over half a second.
        GameObject bullet = Define.CreateBullet(this.gameObject.transform, worldpos);
        StartCoroutine(Singleton<IEnumerators>.Instance.FadeOutCoroutine(bullet, 0.5f));

        if (null != obj)
        {
            if (obj.name.Contains("Ready"))
            {          
                MoveButtonSelect(0);
                // The frame moves at once, while the button's onClick is delayed 0.2 seconds
                // through a coroutine.
                StartCoroutine(Singleton<IEnumerators>.Instance.DelayButtonOnClick(Btn_Ready));
                return;
            }
            else if (obj.name.Contains("CP"))
            {
                MoveButtonSelect(1);
                StartCoroutine(Singleton<IEnumerators>.Instance.DelayButtonOnClick(Btn_CP));
                return;              
            }
        }

        // A touch that pressed no button plays the miss sound unless a UI sound was just flagged;
        // in that case the flag is only cleared.
        if(!Define.bUISound)
        {
            SoundMgr.Instance.Play_UIsound(SoundMgr.eUI_SOUND.eUI_SOUND_MISS);
        }
        else
        {
            Define.bUISound = false;
        }
    }

    public void OnArcadePush(string keys)
    {
        // L and R only step between the two tabs; L on Ready or R on CP leaves the selection as it
        // is.
        if(keys == "L")
        {
            if(eSelect == SELECTTAB.SELECTTAB_CP)
            {
                eSelect = SELECTTAB.SELECTTAB_Ready;
            }                
        }
        else if (keys == "R")
        {
            if (eSelect == SELECTTAB.SELECTTAB_Ready)
            {
                eSelect = SELECTTAB.SELECTTAB_CP;
            }
        }
        else if (keys == "U")
        {
            switch (eSelect)
            { 
                case SELECTTAB.SELECTTAB_Ready:
                
                    break;
                case SELECTTAB.SELECTTAB_CP:
                    
                    break;               
            }
        }
        else if (keys == "D")
        {
            switch (eSelect)
            {
                case SELECTTAB.SELECTTAB_Ready:

                    break;
                case SELECTTAB.SELECTTAB_CP:

                    break;                
            }
        }
        else if (keys == "S")
        {
            switch (eSelect)
            {
                case SELECTTAB.SELECTTAB_Ready:
                    Button_Ready();
                    break;
                case SELECTTAB.SELECTTAB_CP:
                    Button_CP();
                    break;              
            }

            // The UI sound plays after the action and sets bUISound.
            Define.PlayUISound();
        }

        // Every key, handled or not, redraws the frame at the selected tab.
        MoveSelectTab();
    }
    public void MoveSelectTab()
    {
        switch(eSelect)
        { 
            case SELECTTAB.SELECTTAB_Ready:
                Define.ButtonSelected(Img_ButtonSelect, Btn_Ready);
                break;
            case SELECTTAB.SELECTTAB_CP:
                Define.ButtonSelected(Img_ButtonSelect, Btn_CP);
                break;            
        }
    }

    public void MoveButtonSelect(int iSelectTab)
    {
        // The int is cast without checks; the calls in OnClickEvent pass 0 and 1.
        eSelect = (SELECTTAB)iSelectTab;

        MoveSelectTab();
    }

    public void Button_Ready()
    {
        // This is only a request; the page stays up until Game_Mgr.StagePlay releases it on its
        // next Update.
        Define.eNewGameState = Define.GAMESTATE.GAMESTATE_PAGE2;
    }

    public void Button_CP()
    {
        Game_Mgr.Instance.QuitGame();
    }
}
