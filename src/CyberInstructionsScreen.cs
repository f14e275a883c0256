/*
 * Remembers whether the instructions were opened from the options menu and shows only the matching
 * back button. HitBackKey sends OnPress(true) to that button, acting as a press without needing a
 * receiver.
 */
using UnityEngine;

public class CyberInstructionsScreen : MonoBehaviour {

    public GameObject goToOptionsMenu;
    public GameObject goToGame;

    private bool fromOptionsMenu;

    public void ShowInstructions(bool fromOptions)
    {
        fromOptionsMenu = fromOptions;

        if(fromOptionsMenu)
        {
            goToOptionsMenu.SetActive(true);
            goToGame.SetActive(false);
        }else
        {
            goToOptionsMenu.SetActive(false);
            goToGame.SetActive(true);
        }
    }

    public void HitBackKey()
    {
        if (fromOptionsMenu)
        {
            goToOptionsMenu.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            goToGame.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
