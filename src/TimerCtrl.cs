/*
 * Keeps the round clock as four digits, tens and units of minutes and seconds, advanced in
 * FixedUpdate. timer accumulates timerStep * timerSpeed, and each time it reaches 1 the clock
 * gains one second. It runs while timerStart is set, a puzzle exists and curRoundTime is under
 * timeLimit. Failing that, it clears timerStart and starts GameCtrl's BadFinalGame once.
 * TimerReset zeroes the digits, and TimerFreeze slows counting for freezeTime.
 */
using UnityEngine;
using System.Collections;

public class TimerCtrl : MonoBehaviour
{
    [HideInInspector]
    public GameCtrl gameScr;
    [HideInInspector]
    public bool timerStart;
    [HideInInspector]
    public string curRoundTimeText;
    [HideInInspector]
    public string totalTime;
    [HideInInspector]
    public float curRoundTime;
    [HideInInspector]
    public bool freezeOrder;

    float timer;

    int sec_1;
    int sec_10;
    int min_1;
    int min_10;

    public float timerStep = 0.02f;
    public float freezeTime = 5;

    float timerSpeed = 1;
   
    void FixedUpdate()
    {
        // Digits pack into minutes plus seconds/100: 01:25 gives 1 + 0.2 + 0.05 = 1.25, the value
        // compared with timeLimit and used for scoring.
        curRoundTime = min_10 * 10 + min_1 + sec_10 / 10.0f + sec_1 / 100.0f;

        if (timerStart && gameScr.puzleScr && curRoundTime < gameScr.puzleScr.timeLimit)
        {
            curRoundTimeText = min_10.ToString() + min_1.ToString() + ":" + sec_10.ToString() + sec_1.ToString();

            if (timer < 1)
            {
                timer += timerStep * timerSpeed;
            }
            else
            {
                timer = 0;
                
                if (sec_1 < 9)
                {
                    sec_1++;
                }
                else
                {
                    sec_1 = 0;

                    if (sec_10 < 5)
                    {
                        sec_10++;
                    }
                    else
                    {
                        sec_10 = 0;

                        if (min_1 < 9)
                        {
                            min_1++;
                        }
                        else
                        {
                            min_1 = 0;

                            if (min_10 < 6)
                            {
                                min_10++;
                            }
                        }
                    }
                }
            }
        }
        else if (timerStart)
        {
            timerStart = false;
            gameScr.StartCoroutine("BadFinalGame");
        }
    }

    IEnumerator TimerReset() {
        sec_1 = 0;
        sec_10 = 0;
        min_1 = 0;
        min_10 = 0;

        yield return null;
    }

    /// <summary>
    /// At half speed a second takes twice as many steps. The header fades to colors[8] meanwhile,
    /// and freezeOrder is re-armed afterwards.
    /// </summary>
    IEnumerator TimerFreeze() {
        timerSpeed = 0.5f;
        gameScr.headColIndex = 8;

        yield return new WaitForSeconds(freezeTime);

        timerSpeed = 1;
        gameScr.headColIndex = 9;
        freezeOrder = true;
    }
}
