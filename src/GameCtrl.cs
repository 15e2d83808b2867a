/*
 * Runs the puzzle game from saved progress through rounds to the level-up and final screens. Start
 * restores the sound settings and the player's level from PlayerPrefs and queues that level's
 * lvlStages puzzle prefabs. StartGame instantiates one, plays a timed intro, scatters its pieces
 * and starts TimerCtrl. TouchCtrl reports each drop to GameSoundPlay, which scores it and counts
 * correct placements. Update ends the round through GoodFinalGame once every piece is placed, and
 * TimerCtrl calls BadFinalGame on timeout. These coroutines share curRoundScore, curPartSumm,
 * curTime and the colour indexes that Update fades the header, frame and score text toward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCtrl : MonoBehaviour {

    [HideInInspector]
    public GameObject mainMenu;
    [HideInInspector]
    public GameObject goodMenu;
    [HideInInspector]
    public GameObject badMenu;
    [HideInInspector]
    public GameObject pauseMenu;
    [HideInInspector]
    public GameObject levelMenu;
    [HideInInspector]
    public GameObject finalMenu;
    [HideInInspector]
    public GameObject lbMenu;
    [HideInInspector]
    public GameObject lbButton;
    [HideInInspector]
    public GameObject pauseButton;
    [HideInInspector]
    public GameObject fullVersion;
    [HideInInspector]
    public GameObject buttonPause;
    [HideInInspector]
    public LidBoardCtrl lbScr;
    [HideInInspector]
    public TimerCtrl timerScr;
    [HideInInspector]
    public AudioSource sound;
    [HideInInspector]
    public AudioSource music;
    [HideInInspector]
    public TextMesh headText;
    [HideInInspector]
    public TextMesh fullVersBtnText;
    [HideInInspector]
    public TextMesh roundTimeText;
    [HideInInspector]
    public TextMesh roundScoreText;
    [HideInInspector]
    public TextMesh totalScoreText;
    [HideInInspector]
    public TextMesh messageText;
    [HideInInspector]
    public TextMesh startButton;
    [HideInInspector]
    public TextMesh messageLevel;
    [HideInInspector]
    public TextMesh messageFinal;
    [HideInInspector]
    public TextMesh messageLb;
    [HideInInspector]
    public Transform bonusBlock;
    [HideInInspector]
    public Transform imgPos;
    [HideInInspector]
    public SpriteRenderer ramka;
    [HideInInspector]
    public SpriteRenderer hammer;
    [HideInInspector]
    public string[] lvlStatus;
    [HideInInspector]
    public ButtonCtrl[] bonuses;
    [HideInInspector]
    public LevelCtrl[] levelScr;
    [HideInInspector]
    public GameObject[] puzles;
    [HideInInspector]
    public AudioClip[] clips;
    [HideInInspector]
    public Color[] colors;
    [HideInInspector]
    public Transform[] helpers;
    [HideInInspector]
    public PuzleCtrl puzleScr;
    [HideInInspector]
    public float curTime;
    [HideInInspector]
    public bool helpOrder;

    GameObject tempPuzleObj;
    /// <summary>
    /// Clone of the current puzzle prefab, destroyed by GoodFinalGame or BadFinalGame after
    /// puzleScr is cleared.
    /// </summary>
    GameObject curPuzleObj;
    /// <summary>
    /// Correctly placed pieces this round; Update ends the round when this reaches the puzzle's
    /// part count.
    /// </summary>
    int curPartSumm;
    /// <summary>
    /// Saved level index; it also selects the slice of puzles and the lvlStatus label.
    /// </summary>
    int plrLevel;
    /// <summary>
    /// Index in curPuzles of the puzzle in play; "Continue" removes it, and any state other than
    /// "Start" or "Continue" replays it.
    /// </summary>
    int tempPuzleInd;
    /// <summary>
    /// Built from drop hits and penalties plus the time bonus; it can go negative and is zeroed
    /// after each round.
    /// </summary>
    int curRoundScore;
    int curTotalScore;
    /// <summary>
    /// Indexes into colors for the frame (ramka) and the floating score text; Update fades toward
    /// them.
    /// </summary>
    int ramColIndex;
    int msgColIndex;

    /// <summary>
    /// Demo caps lvlLimit at 1 and shows the full-version object; Full caps it at 4.
    /// </summary>
    public GameType gameType = GameType.Demo;

    /// <summary>
    /// Puzzles per level: Start takes puzles from plrLevel*lvlStages onward, so puzles needs
    /// (lvlLimit+1)*lvlStages entries and lvlStatus needs lvlLimit+1 labels.
    /// </summary>
    public int lvlStages = 5;
    /// <summary>
    /// hitScore is multiplied by curMultiplierKoef for each correct drop. erorScore is taken for a
    /// wrong sector and failScore for a drop on no sector, both only while errorState is true.
    /// </summary>
    public int hitScore = 5;
    public int erorScore = 3;
    public int failScore = 1;
    public int multiplierKoef = 2;

    /// <summary>
    /// helpDelayTime is the idle count, in timerStep units, before a hint appears; helpViewTime is
    /// how long the hint stays, in seconds.
    /// </summary>
    public float helpDelayTime = 5;
    public float helpViewTime = 1;
    public float errorExcTime = 5;
    public float multiplierTime = 5;

    public float msgSpeed = 1;

    public string fullVersUrl = string.Empty;

    /// <summary>
    /// Highest reachable level index, overwritten in Start from gameType.
    /// </summary>
    [HideInInspector]
    public int lvlLimit = 1;
    /// <summary>
    /// TimerCtrl sets 8 while the timer is frozen and 9 otherwise.
    /// </summary>
    [HideInInspector]
    public int headColIndex = 9;
    [HideInInspector]
    public int curMultiplierKoef = 1;
    [HideInInspector]
    public bool errorState = true;

    /// <summary>
    /// Leaderboard lines: slot 0 holds the player's saved total and slots 1 to 10 the top entries.
    /// </summary>
    string[] PlrTexts = new string[11];
    string[] lbTexts = new string[11];

    ArrayList curPuzles = new ArrayList();

    /// <summary>
    /// Target the bonus block eases toward: y -1 outside a round, y 0 while one runs.
    /// </summary>
    Vector3 bonusPos = new Vector3(0, -1, 1);

    IEnumerator Start() {
        // Fixes a 1024x534 windowed resolution.
        Screen.SetResolution(1024, 534, false);
        buttonPause.SetActive(false);

        if (gameType == GameType.Demo)
        {
            lvlLimit = 1;
            fullVersion.SetActive(true);
        }
        else if (gameType == GameType.Full)
        {
            lvlLimit = 4;
            fullVersion.SetActive(false);
        }

        // A missing key counts as on; only the exact string "Off" disables.
        if (PlayerPrefs.HasKey("Music") && PlayerPrefs.GetString("Music") == "Off")
        {
            music.enabled = false;
        }
        else
        {
            music.enabled = true;
            music.Play();
        }

        if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetString("Sound") == "Off")
        {
            sound.enabled = false;
        }
        else
        {
            sound.enabled = true;
        }

        if (PlayerPrefs.HasKey("PlrLevel"))
        {
            plrLevel = PlayerPrefs.GetInt("PlrLevel");
        }
        else
        {
            // First run: seeds the progress keys and leaves plrLevel at 0.
            PlayerPrefs.SetInt("PlrLevel", 0);
            PlayerPrefs.SetInt("TotalScore", 0);
            PlayerPrefs.SetFloat("TotalTime", 0);
        }

        // Example: plrLevel 1 with lvlStages 5 queues puzles[5] to puzles[9].
        int tempStartInd = plrLevel * lvlStages;
        int tempFinalInd = tempStartInd + lvlStages;

        for (int i = tempStartInd; i < tempFinalInd; i++)
        {
            curPuzles.Add(puzles[i]);
        }

        startButton.text = "Start game "+lvlStatus[plrLevel];

        yield return null;
    }

    /// <summary>
    /// Shared entry for starting a round. "Start" picks a random queued puzzle, "Continue" first
    /// drops the finished one and then picks, and any other state reinstantiates the puzzle at
    /// tempPuzleInd. With nothing left queued, it promotes the player or shows the final screen
    /// instead.
    /// </summary>
    IEnumerator StartGame(string state) {
        yield return new WaitForSeconds(0.1f);

        // The guard keeps RemoveAt off an empty list.
        if(state == "Continue" && curPuzles.Count > 0)
        {
            curPuzles.RemoveAt(tempPuzleInd);
        }

        if(curPuzles.Count > 0)
        {
            mainMenu.SetActive(false);
            goodMenu.SetActive(false);
            badMenu.SetActive(false);

            if(state == "Start" || state == "Continue"){
                tempPuzleInd = (int)Random.Range(0.0f, curPuzles.Count);
            }

            tempPuzleObj = (GameObject) curPuzles[tempPuzleInd];
            
            curPuzleObj = Instantiate(tempPuzleObj, imgPos.position, Quaternion.identity) as GameObject;
            puzleScr = curPuzleObj.GetComponent<PuzleCtrl>();

            // Each bonus button takes its count from the puzzle, so bonusSum needs at least
            // bonuses.Length entries.
            for (int i = 0; i < bonuses.Length; i++)
            {
                bonuses[i].bonusSum = puzleScr.bonusSum[i];
            }


            // Timed intro: pieces scatter 6.2 s after this point, become draggable at 9.6 s and
            // the clock starts at 11.1 s.
            headText.text = "Please note image";
            yield return new WaitForSeconds(5);

            headText.text = "Attention!";
            // The frame fades toward colors[1] for the round and is set back to 0 when the round
            // ends.
            ramColIndex = 1;
            yield return new WaitForSeconds(1);

            if(sound.enabled){
                sound.clip = clips[0];
                sound.Play();
            }
            
            hammer.enabled = true;

            headText.text = "!!! BANG !!!";
            yield return new WaitForSeconds(0.2f);

            hammer.enabled = false;

            puzleScr.StartCoroutine("Disperse");
            yield return new WaitForSeconds(0.4f);
            
            headText.text = "Assemble the image";
            yield return new WaitForSeconds(1.5f);

            headText.text = "You have " + puzleScr.timeLimit.ToString("f2") + " minute";
            yield return new WaitForSeconds(1.5f);

            headText.text = "Start round!";
            // Tagging pieces "Part" makes them draggable and eligible for hints 1.5 s before the
            // clock runs.
            puzleScr.StartCoroutine("StartRound");

            bonusPos = new Vector3(0, 0, 1);
            
            pauseButton.SetActive(true);

            yield return new WaitForSeconds(1.5f);
            // Arms the clock, the freeze bonus and the hint cycle together.
            timerScr.timerStart = true;
            timerScr.freezeOrder = true;
            helpOrder = true;
        }
        else
        {
            // Level finished. Below lvlLimit the saved level rises by one, though curPuzles is
            // refilled only by Start; at the limit the final screen shows.
            if (plrLevel < lvlLimit)
            {
                plrLevel++;
                PlayerPrefs.SetInt("PlrLevel", plrLevel);

                messageLevel.text = "Your status upgraded to: " + plrLevel.ToString() + "\nYou have opened a new level: " + lvlStatus[plrLevel] + "\nGood game!\nGood luck in your progress!";
                levelMenu.SetActive(true);
                headText.text = "Art Power Puzzle";
            }
            else
            {
                int savTotalScore = PlayerPrefs.GetInt("TotalScore");
                float savTotalTime = PlayerPrefs.GetFloat("TotalTime");
                
                // lvlLimit 1 means the Demo edition, so the leaderboard button is renamed and
                // relabelled to offer the full version.
                if(lvlLimit <= 1)
                {
                    messageFinal.text = "Your game demo version...\nTo get all the game options\nPlease purchase the full version\nIn the full version has no ads";
                    fullVersBtnText.gameObject.SetActive(true);

                    lbButton.name = "FullVersion";
                    lbButton.GetComponent<TextMesh>().text = "Buy full";
                }
                else
                {
                    messageFinal.text = "The game is finished!\nYour total game score: " + savTotalScore.ToString() + "\nResults are sent to the leader board!\nGood luck and success!";

                    // The saved time is scaled by 60 and truncated, so 2.5 becomes "150", which is
                    // passed as AddScore's first argument.
                    savTotalTime *= 60;

                    lbScr.AddScore(((int)savTotalTime).ToString(), savTotalScore);
                }
                
                finalMenu.SetActive(true);
            }

            goodMenu.SetActive(false);
            headText.text = "Speed Art Puzzles";
        }
        
    }
	
	void Update () {
        // The floating score text rises to y 4 while fading to colors[msgColIndex]; GoodFinalGame
        // and GameSoundPlay move it back down to replay it.
        if (messageText.transform.position.y < 4f)
        {
            messageText.transform.Translate(Vector3.up * msgSpeed * Time.deltaTime);
            messageText.color = Color.Lerp(messageText.color, colors[msgColIndex], Time.deltaTime * msgSpeed * 1.5f);
        }

        if (timerScr.timerStart)
        {
            headText.text = "Timer " + timerScr.curRoundTimeText;
        }

        // Round won. Zeroing curPartSumm first stops this from firing again, and a null puzleScr
        // between rounds skips the check.
        if (puzleScr && curPartSumm >= puzleScr.partScr.Length)
        {
            curPartSumm = 0;
            timerScr.timerStart = false;
            StartCoroutine("GoodFinalGame", timerScr.curRoundTime);
        }

        if (fullVersBtnText.gameObject)
        {
            // Alpha cycles from 0 to 1 and back every 2 s.
            float lerp = Mathf.PingPong(Time.time, 1.0f);
            fullVersBtnText.color = new Color(fullVersBtnText.color.r, fullVersBtnText.color.g, fullVersBtnText.color.b, lerp);
        }

        // Other methods only set these targets; the per-frame lerps turn the changes into fades
        // and slides.
        headText.color = Color.Lerp(headText.color, colors[headColIndex], Time.deltaTime * 3);
        ramka.color = Color.Lerp(ramka.color, colors[ramColIndex], Time.deltaTime * 3);
        
        bonusBlock.position = Vector3.Lerp(bonusBlock.position, bonusPos, Time.deltaTime * 5);
    }

    /// <summary>
    /// Hint: picks a random piece still tagged "Part", finds the sector with the same name and
    /// marks both with helpers[1] and helpers[2] for helpViewTime. It then resets curTime and
    /// re-arms helpOrder. With no "Part" pieces left, helpOrder stays false and hints stop.
    /// </summary>
    IEnumerator HelpViewer()
    {
        GameObject[] curParts = GameObject.FindGameObjectsWithTag("Part");

        if (curParts.Length > 0)
        {
            GameObject[] curSectors = GameObject.FindGameObjectsWithTag("Sector");

            int tempPartInd = (int)Random.Range(0.0f, curParts.Length);

            foreach (GameObject tempSec in curSectors)
            {
                if (curParts[tempPartInd].name == tempSec.name)
                {
                    helpers[1].position = curParts[tempPartInd].transform.position;
                    helpers[2].position = tempSec.transform.position;
                    break;
                }
            }

            yield return new WaitForSeconds(helpViewTime);

            curTime = 0;
            helpOrder = true;
        }
    }

    /// <summary>
    /// Counts idle time while the clock runs: curTime grows by timerStep each fixed step and is
    /// zeroed by dragging in TouchCtrl and by each drop in GameSoundPlay. Below helpDelayTime the
    /// markers sit at helpers[0]; past it, one HelpViewer runs, guarded by helpOrder. Pause sets
    /// timerStep to 0, which freezes this count too.
    /// </summary>
    void FixedUpdate()
    {
        if (timerScr.timerStart)
        {
            if (curTime < helpDelayTime)
            {
                curTime += timerScr.timerStep;

                if (helpers[1].position != helpers[0].position)
                {
                    helpers[1].position = helpers[0].position;
                    helpers[2].position = helpers[0].position;
                }
            }
            else if (helpOrder)
            {
                helpOrder = false;
                StartCoroutine("HelpViewer");
            }
        }
    }

    /// <summary>
    /// Win path, started by Update with the final clock value.
    /// </summary>
    IEnumerator GoodFinalGame(float curRoundTime)
    {
        headColIndex = 9;

        timerScr.StartCoroutine("TimerReset");
        pauseButton.SetActive(false);
        yield return new WaitForSeconds(1);

        roundTimeText.text = "Round time: " + curRoundTime.ToString("f2");

        // Time bonus is (timeLimit - round time) * 60, truncated; timeLimit 1 and round time 0.5
        // add 30.
        curRoundScore += (int)((puzleScr.timeLimit - curRoundTime) * 60);

        messageText.color = colors[2];
        messageText.text = "+" + curRoundScore.ToString();
        // The "+" message shows the whole round score at the puzzle's position.
        messageText.transform.position = new Vector3(puzleScr.transform.position.x, puzleScr.transform.position.y, messageText.transform.position.z);
        msgColIndex = 3;

        roundScoreText.text = "Round score: " + curRoundScore.ToString("f0");
        curTotalScore += curRoundScore;
        totalScoreText.text = "Total score: " + curTotalScore.ToString("f0");

        // Round score and time are added to the saved totals read by the final screen and the
        // leaderboard.
        int savTotalScore = PlayerPrefs.GetInt("TotalScore");
        savTotalScore += curRoundScore;
        PlayerPrefs.SetInt("TotalScore", savTotalScore);

        float savTotalTime = PlayerPrefs.GetFloat("TotalTime");
        savTotalTime += curRoundTime;
        PlayerPrefs.SetFloat("TotalTime", savTotalTime);

        curRoundScore = 0;
        
        headText.text = "Good!";
        yield return new WaitForSeconds(1);

        ramColIndex = 0;
        bonusPos = new Vector3(0, -1, 1);

        sound.clip = clips[4];
        sound.Play();

        headText.text = "The task is completed!";
        yield return new WaitForSeconds(2);

        // Cleared before destroying, so Update and TimerCtrl stop reading the old puzzle.
        puzleScr = null;
        DestroyImmediate(curPuzleObj);
        goodMenu.SetActive(true);

        headText.text = "Speed Art Puzzles";
    }

    /// <summary>
    /// Timeout path, started by TimerCtrl. The round score is discarded without touching the saved
    /// totals, and pieces go back to their spawn spots tagged "Fixed", so they can't be picked up.
    /// </summary>
    IEnumerator BadFinalGame()
    {
        curRoundScore = 0;
        curPartSumm = 0;
        headColIndex = 9;

        timerScr.StartCoroutine("TimerReset");
        pauseButton.SetActive(false);

        puzleScr.StartCoroutine("MoveToBasePos");
        yield return new WaitForSeconds(0.5f);
        
        ramColIndex = 0;
        bonusPos = new Vector3(0, -1, 1);
        
        yield return new WaitForSeconds(1);

        sound.clip = clips[5];
        sound.Play();

        headText.text = "Your time is up...";
        yield return new WaitForSeconds(2);

        headText.text = "You have failed...";
        yield return new WaitForSeconds(2);

        puzleScr = null;
        DestroyImmediate(curPuzleObj);
        badMenu.SetActive(true);

        headText.text = "Speed Art Puzzles";
    }

    IEnumerator LiderBoard() {
        finalMenu.SetActive(false);
        lbMenu.SetActive(true);

        headText.text = "Speed Art Puzzles";

        List<LidBoardCtrl.Score> scoreList = lbScr.ToListHighToLow();

        messageLb.text = "Please wait!\nLoading liderboard info...";

        // Yielding an object that is not a yield instruction only waits one frame.
        yield return scoreList;

        lbTexts[0] = PlayerPrefs.GetInt("TotalScore").ToString();
        PlrTexts[0] = "Your score .......... ";
        
        int lineInd = 1;
        // Caps the list at ten entries after the player's line; slots never filled are null and
        // concatenate as empty text.
        int lineLimit = 11;
        foreach (var entry in scoreList)
        {
            lbTexts[lineInd] = entry.score.ToString();
            PlrTexts[lineInd] = "\nPlr " + lineInd.ToString() + " score .......... ";
            lineInd++;
            if (lineInd >= lineLimit)
            {
                break;
            }
        }

        messageLb.text = PlrTexts[0] + lbTexts[0] + PlrTexts[1] + lbTexts[1] + PlrTexts[2] + lbTexts[2] + PlrTexts[3] + lbTexts[3] + PlrTexts[4] + lbTexts[4] + PlrTexts[5] + lbTexts[5]
            + PlrTexts[6] + lbTexts[6] + PlrTexts[7] + lbTexts[7] + PlrTexts[8] + lbTexts[8] + PlrTexts[9] + lbTexts[9] + PlrTexts[10] + lbTexts[10];
    }

    /// <summary>
    /// Scores one drop reported by TouchCtrl. x and y place the floating text, and z is both the
    /// clip index and the outcome: 1 correct piece, 2 wrong sector, 3 no sector. Only outcome 1
    /// advances curPartSumm; with hitScore 5 and curMultiplierKoef 2 it adds 10.
    /// </summary>
    IEnumerator GameSoundPlay(Vector3 pos) {
        sound.clip = clips[(int)pos.z];
        sound.Play();

        if (pos.z == 1)
        {
            int tempScore = hitScore * curMultiplierKoef;
            curRoundScore += tempScore;

            messageText.color = colors[2];
            messageText.text = "+"+tempScore.ToString();
            messageText.transform.position = new Vector3(pos.x, pos.y, messageText.transform.position.z);
            msgColIndex = 3;

            curPartSumm++;
        }
        else if (pos.z == 2 && errorState)
        {
            curRoundScore -= erorScore;

            messageText.color = colors[4];
            messageText.text = "-" + erorScore.ToString();
            messageText.transform.position = new Vector3(pos.x, pos.y, messageText.transform.position.z);
            msgColIndex = 5;
        }
        else if (pos.z == 3 && errorState)
        {
            curRoundScore -= failScore;

            messageText.color = colors[6];
            messageText.text = "-" + failScore.ToString();
            messageText.transform.position = new Vector3(pos.x, pos.y, messageText.transform.position.z);
            msgColIndex = 7;
        }
        
        yield return null;

        // Any drop restarts the hint countdown.
        curTime = 0;
    }

    bool pause;

    /// <summary>
    /// Toggles pause after 0.1 s. A timerStep of 0 halts both the round clock and the hint
    /// countdown, and 0.02 resumes them.
    /// </summary>
    IEnumerator Pause() {
        yield return new WaitForSeconds(0.1f);

        pause = !pause;

        pauseMenu.SetActive(pause);
        pauseButton.SetActive(!pause);

        if (pause)
        {
            timerScr.timerStep = 0;
        }
        else
        {
            timerScr.timerStep = 0.02f;
        }
    }
}
