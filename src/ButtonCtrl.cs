/*
 * Acts on a press by the pressed object's name: Start, Continue and Restart start StartGame with
 * that name, Pause and LiderBoard start the coroutine of the same name, Menu reloads scene 0, and
 * Music and Sound flip their source and save the choice as On or Off. Any other name is treated as
 * a bonus, used only while bonusSum is above zero.
 */
using UnityEngine;
using System.Collections;

public class ButtonCtrl : MonoBehaviour
{
    public GameCtrl gameScr;

    [HideInInspector]
    public int bonusSum;

    IEnumerator OnButtonDown()
    {
        if (name == "Start" || name == "Continue" || name == "Restart")
        {
            gameScr.StartCoroutine("StartGame", name);
        }
        else if (name == "Pause" || name == "LiderBoard")
        {
            gameScr.StartCoroutine(name);
        }
        else if (name == "FullVersion")
        {
            Application.OpenURL(gameScr.fullVersUrl);
        }
        else if (name == "Menu")
        {
            Application.LoadLevel(0);
        }
        else if (name == "Music")
        {
            gameScr.music.enabled = !gameScr.music.enabled;

            if (gameScr.music.enabled)
            {
                gameScr.music.Play();
            }

            PlayerPrefs.SetString("Music", gameScr.music.enabled ? "On" : "Off");
        }
        else if (name == "Sound")
        {
            gameScr.sound.enabled = !gameScr.sound.enabled;
            PlayerPrefs.SetString("Sound", gameScr.sound.enabled ? "On" : "Off");
        }
        else if (bonusSum > 0)
        {
            // Freeze works only while the timer's freezeOrder is set and clears it; Multiplier and
            // Protect put back 1 and true after their wait, whatever other uses happened
            // meanwhile.
            if (name == "Freeze" && gameScr.timerScr.freezeOrder)
            {
                bonusSum--;
                gameScr.timerScr.freezeOrder = false;
                gameScr.timerScr.StartCoroutine("TimerFreeze");
            }
            else if (name == "Multiplier")
            {
                bonusSum--;
                gameScr.curMultiplierKoef = gameScr.multiplierKoef;
                yield return new WaitForSeconds(gameScr.multiplierTime);
                gameScr.curMultiplierKoef = 1;
            }
            else if (name == "Protect")
            {
                bonusSum--;
                gameScr.errorState = false;
                yield return new WaitForSeconds(gameScr.errorExcTime);
                gameScr.errorState = true;
            }
        }

        yield return null;
    }
}
