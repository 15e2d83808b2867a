// Does the engine's part for Speed Art Puzzles on the stand-in engine: builds the scene, runs the frames,
// feeds the mouse from typed commands and prints what a player would see and hear.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the game from the console: Open makes the engine load through Build, which creates the
/// scene's objects and components in code, and Main then turns each typed command into mouse input.
/// Mouse maps a world position to screen coordinates, sets the Input fields and steps one frame,
/// while Wait steps frames for a span of game time. After each engine frame, Frame prints watched
/// texts that changed and a hint when the helper transforms mark a sector. Shown and Names keep
/// only tagged objects that project onto the screen, and all of it needs kamera, texts and printed
/// from Build.
/// </summary>
public static class Play
{
    /// <summary>
    /// Set by Build; Frame reads its helper transforms on every frame.
    /// </summary>
    public static GameCtrl gameScr;
    /// <summary>
    /// The camera made by Build; every world-to-screen conversion here goes through it, so no
    /// command works before Open.
    /// </summary>
    static Camera kamera;
    /// <summary>
    /// Every TextMesh created through Text; Frame watches only these, so text on any other mesh is
    /// never printed.
    /// </summary>
    static List<TextMesh> texts;
    /// <summary>
    /// The last text printed for each watched mesh; the entry is dropped while its mesh is
    /// inactive, so a menu shown again prints its lines again even when they are unchanged.
    /// </summary>
    static Dictionary<TextMesh, string> printed;
    /// <summary>
    /// Sector name of the hint seen on the previous frame, or null, so a hint prints once when it
    /// appears rather than on every frame.
    /// </summary>
    static string hint;

    public static void Main()
    {
        Open();
        // Steps frames for 0.1 seconds of game time so the opening screen's texts print before the
        // first command is read.
        Wait(0.1f);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // RemoveEmptyEntries lets extra spaces between words pass; a line of only spaces gives
            // zero words and falls through to the usage message.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && words[0] == "click")
            {
                Click(words[1]);
            }
            else if (words.Length == 3 && words[0] == "drag")
            {
                Drag(words[1], words[2]);
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
            {
                Wait(seconds);
            }
            else
            {
                Console.WriteLine("commands: click NAME, drag PART TARGET|off, wait SECONDS");
                // Skips the lists below, so a wrong command steps no frames and prints only the
                // usage.
                continue;
            }
            Console.WriteLine("buttons: " + Names("Button") + Names("Bonus"));
            Console.WriteLine("parts: " + Names("Part"));
        }
    }

    public static void Open()
    {
        // The loader must be set before Load, since loading is what runs Build.
        Engine.loader = Build;
        Engine.Load();
    }

    public static void Click(string name)
    {
        // Bonus buttons carry the Bonus tag instead of Button, so both tags are tried; the Button
        // one wins when both have the name.
        GameObject button = Shown(name, "Button") ?? Shown(name, "Bonus");
        if (button == null)
        {
            Console.WriteLine(name + " is not shown");
            return;
        }
        // One frame with the button held, then one released at the same point, so a press and its
        // release both land on the button.
        Mouse(button.transform.position, true);
        Mouse(button.transform.position, false);
        Wait(0.2f);
    }

    public static void Drag(string partName, string target)
    {
        GameObject part = Shown(partName, "Part");
        GameObject sector = Shown(target, "Sector");
        // The word off needs no sector; any other target must be a shown sector of that name.
        if (part == null || (sector == null && target != "off"))
        {
            Console.WriteLine(part == null ? partName + " is not a free part" : target + " is not shown");
            return;
        }
        Vector3 from = part.transform.position;
        Vector3 to = sector == null ? new Vector3(0, 3, 0) : sector.transform.position;
        // t = i / 10 reaches 1 at i = 10 and Lerp clamps above that, so of the 26 held frames ten
        // move the mouse and 15 more hold it on the target; from x 0 to x 1 the path is 0, 0.1, up
        // to 1, then 1 repeated.
        for (int i = 0; i <= 25; i++)
        {
            Mouse(Vector3.Lerp(from, to, i / 10f), true);
        }
        Mouse(to, false);
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds / deltaTime rounded; with a deltaTime of 0.02, Wait(0.1) runs
        // 5 frames, and a span under half a frame, zero or negative runs none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
        {
            Frame();
        }
    }

    static void Mouse(Vector3 position, bool held)
    {
        // Each call sets the pointer and button state and then steps one frame, so a press and its
        // release take two calls.
        Vector3 point = kamera.WorldToScreenPoint(position);
        Input.mousePosition = new Vector3(point.x, point.y, 0);
        Input.mouseHeld = held;
        Frame();
    }

    static void Frame()
    {
        Engine.Frame();
        foreach (TextMesh text in texts)
        {
            if (!text.gameObject.activeInHierarchy)
            {
                printed.Remove(text);
            }
            else if (text.text != "" && (!printed.ContainsKey(text) || printed[text] != text.text))
            {
                printed[text] = text.text;
                Console.WriteLine(text.name + ": " + text.text);
            }
        }
        string shownHint = null;
        foreach (GameObject sector in GameObject.FindGameObjectsWithTag("Sector"))
        {
            // A hint exists only while helpPart has moved off the rest transform's position, and
            // it names the sector lying exactly on helpSector; Build puts all three at (0, -20),
            // so no hint shows at start, and when several sectors match, the last one found wins.
            if (gameScr.helpers[1].position != gameScr.helpers[0].position && sector.transform.position == gameScr.helpers[2].position)
            {
                shownHint = sector.name;
            }
        }
        if (shownHint != null && shownHint != hint)
        {
            // Parts and sectors share the names 1 to 4 in Build, so the hint gives one name as
            // both the part and the target.
            Console.WriteLine("hint: drag " + shownHint + " " + shownHint);
        }
        // Cleared to null when no hint shows, so the same sector hinted again later prints again.
        hint = shownHint;
    }

    static GameObject Shown(string name, string tag)
    {
        // Returns the first object with the tag and name whose position maps inside the screen,
        // edges included; at the default 640 by 480 and the camera's half-height of 5, world x 6
        // maps to screen x 608, inside.
        foreach (GameObject found in GameObject.FindGameObjectsWithTag(tag))
        {
            Vector3 point = kamera.WorldToScreenPoint(found.transform.position);
            if (found.name == name && point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height)
            {
                return found;
            }
        }
        return null;
    }

    static string Names(string tag)
    {
        string names = "";
        foreach (GameObject found in GameObject.FindGameObjectsWithTag(tag))
        {
            // Shown returns the first visible object of that name, so a name shared by several
            // visible objects is listed once and an off-screen object is skipped.
            names += Shown(found.name, tag) == found ? found.name + " " : "";
        }
        return names;
    }

    static void Build()
    {
        // Reset on every load, so a rebuilt scene starts with no watched texts and nothing marked
        // as printed.
        texts = new List<TextMesh>();
        printed = new Dictionary<TextMesh, string>();
        gameScr = Make("game", null, 0, 0).AddComponent<GameCtrl>();
        gameScr.timerScr = gameScr.gameObject.AddComponent<TimerCtrl>();
        gameScr.timerScr.gameScr = gameScr;
        gameScr.lbScr = gameScr.gameObject.AddComponent<LidBoardCtrl>();
        gameScr.sound = gameScr.gameObject.AddComponent<AudioSource>();
        gameScr.music = gameScr.gameObject.AddComponent<AudioSource>();
        gameScr.music.clip = new AudioClip { name = "music" };
        string[] clipNames = { "bang", "hit", "wrong sector", "miss", "solved", "failed" };
        gameScr.clips = Array.ConvertAll(clipNames, clipName => new AudioClip { name = clipName });
        gameScr.colors = new Color[10];
        // A ramp from (0, 1, 0.5) at i = 0 to (1, 0, 0.5) at i = 9; the level entries below take
        // items 4, 1 and 2.
        for (int i = 0; i < 10; i++)
        {
            gameScr.colors[i] = new Color(i / 9f, 1 - i / 9f, 0.5f, 1);
        }
        gameScr.helpers = new[] { Make("rest", null, 0, -20).transform, Make("helpPart", null, 0, -20).transform, Make("helpSector", null, 0, -20).transform };
        gameScr.fullVersUrl = "https://example.com/speed-art-puzzles-full";
        gameScr.lvlStatus = new[] { "Novice", "Amateur", "Artist", "Master", "Genius" };

        kamera = Make("camera", null, 0, 0, -1).AddComponent<Camera>();
        kamera.gameObject.AddComponent<TouchCtrl>().gameScr = gameScr;

        gameScr.headText = Text(Make("head", null, 0, 4.5f), "Speed Art Puzzles");
        gameScr.messageText = Text(Make("message", null, 0, 4.5f), "");
        gameScr.ramka = Make("ramka", null, 0, 0).AddComponent<SpriteRenderer>();
        gameScr.hammer = Make("hammer", null, 0, 0).AddComponent<SpriteRenderer>();
        gameScr.hammer.enabled = false;
        gameScr.imgPos = Make("imgPos", null, 0, 0).transform;
        GameObject bonusBlock = Make("bonusBlock", null, 0, -1, 1);
        gameScr.bonusBlock = bonusBlock.transform;
        // Button tags each of these Button, then the loop retags them Bonus, so Click and Names
        // find them under that tag.
        gameScr.bonuses = new[] { Button("Freeze", bonusBlock, -2, -4.6f), Button("Multiplier", bonusBlock, 0, -4.6f), Button("Protect", bonusBlock, 2, -4.6f) };
        foreach (ButtonCtrl bonus in gameScr.bonuses)
        {
            bonus.tag = "Bonus";
        }

        gameScr.mainMenu = Make("mainMenu", null, 0, 0);
        gameScr.startButton = Text(Button("Start", gameScr.mainMenu, 0, 2).gameObject, "");
        gameScr.fullVersion = Button("FullVersion", gameScr.mainMenu, 0, 0.5f).gameObject;
        Button("Music", gameScr.mainMenu, -4, -1);
        Button("Sound", gameScr.mainMenu, 4, -1);
        Sprite blank = new Sprite();
        gameScr.levelScr = new LevelCtrl[5];
        for (int i = 0; i < 5; i++)
        {
            LevelCtrl level = Make("level" + i, gameScr.mainMenu, -6 + 3 * i, -3).AddComponent<LevelCtrl>();
            level.needLevel = i;
            // The status text object is named after the status word, so its printed line starts
            // with that word, such as "Novice: ".
            level.statusText = Text(Make(gameScr.lvlStatus[i], level.gameObject, 0, 0), "");
            level.fader = level.gameObject.AddComponent<SpriteRenderer>();
            level.textures = new[] { blank, blank, blank };
            level.colors = new[] { gameScr.colors[4], gameScr.colors[1], gameScr.colors[2] };
            gameScr.levelScr[i] = level;
        }

        // Menus start inactive, and with them every child text and button, so none prints or shows
        // in the lists until the menu is activated.
        gameScr.goodMenu = Menu("goodMenu");
        gameScr.roundTimeText = Text(Make("roundTime", gameScr.goodMenu, 0, 2), "");
        gameScr.roundScoreText = Text(Make("roundScore", gameScr.goodMenu, 0, 1), "");
        gameScr.totalScoreText = Text(Make("totalScore", gameScr.goodMenu, 0, 0), "");
        Button("Continue", gameScr.goodMenu, 0, -2);
        gameScr.badMenu = Menu("badMenu");
        Button("Restart", gameScr.badMenu, 0, -2);
        gameScr.pauseMenu = Menu("pauseMenu");
        // Two objects are named Pause, this one inside pauseMenu and the hidden one at (8, 4);
        // Click takes the first that is on screen.
        Button("Pause", gameScr.pauseMenu, 0, -2);
        gameScr.pauseButton = Button("Pause", null, 8, 4).gameObject;
        gameScr.pauseButton.SetActive(false);
        gameScr.buttonPause = Make("buttonPause", null, 8, 4);
        gameScr.levelMenu = Menu("levelMenu");
        gameScr.messageLevel = Text(Make("messageLevel", gameScr.levelMenu, 0, 1), "");
        Button("Menu", gameScr.levelMenu, 0, -2);
        gameScr.finalMenu = Menu("finalMenu");
        gameScr.messageFinal = Text(Make("messageFinal", gameScr.finalMenu, 0, 1), "");
        gameScr.fullVersBtnText = Text(Make("offer", gameScr.finalMenu, 0, -3), "Buy full");
        gameScr.fullVersBtnText.gameObject.SetActive(false);
        gameScr.lbButton = Button("LiderBoard", gameScr.finalMenu, 0, -2).gameObject;
        Text(gameScr.lbButton, "Leader board");
        gameScr.lbMenu = Menu("lbMenu");
        gameScr.messageLb = Text(Make("messageLb", gameScr.lbMenu, 0, 1), "");
        Button("Menu", gameScr.lbMenu, 0, -2);

        // An inactive root keeps the puzzle templates and their colliders out of raycasts, which
        // skip inactive objects.
        GameObject prefabs = Make("prefabs", null, 0, 0);
        prefabs.SetActive(false);
        gameScr.puzles = new GameObject[gameScr.lvlStages * 5];
        for (int i = 0; i < gameScr.puzles.Length; i++)
        {
            gameScr.puzles[i] = Make("puzle" + i, prefabs, 0, 0);
            PuzleCtrl puzle = gameScr.puzles[i].AddComponent<PuzleCtrl>();
            puzle.bonusSum = new[] { 2, 2, 2 };
            puzle.partScr = new PartCtrl[4];
            puzle.points = new Transform[4];
            for (int p = 0; p < 4; p++)
            {
                // p % 2 and integer p / 2 lay the four parts on a 2 by 2 grid: p 0 to 3 give
                // (-0.5, -0.5), (0.5, -0.5), (-0.5, 0.5) and (0.5, 0.5); each sector copies its
                // part's name and x, y but sits at z 1.
                float x = p % 2 - 0.5f;
                float y = p / 2 - 0.5f;
                GameObject part = Make((p + 1).ToString(), gameScr.puzles[i], x, y);
                part.AddComponent<BoxCollider>();
                puzle.partScr[p] = part.AddComponent<PartCtrl>();
                GameObject sector = Make((p + 1).ToString(), gameScr.puzles[i], x, y, 1);
                sector.tag = "Sector";
                sector.AddComponent<BoxCollider>();
                puzle.points[p] = Make("point" + p, gameScr.puzles[i], x * 10, y * 3).transform;
            }
        }
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z = 0)
    {
        GameObject made = new GameObject(name);
        // The position is set after parenting, so x, y and z are relative to the parent.
        made.transform.parent = parent == null ? null : parent.transform;
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static GameObject Menu(string name)
    {
        GameObject menu = Make(name, null, 0, 0);
        menu.SetActive(false);
        return menu;
    }

    static TextMesh Text(GameObject holder, string text)
    {
        TextMesh textMesh = holder.AddComponent<TextMesh>();
        textMesh.text = text;
        // Registering here is what makes Frame print the text, so Build must reset texts before
        // any call.
        texts.Add(textMesh);
        return textMesh;
    }

    static ButtonCtrl Button(string name, GameObject parent, float x, float y)
    {
        GameObject button = Make(name, parent, x, y);
        button.tag = "Button";
        button.AddComponent<BoxCollider>();
        ButtonCtrl buttonScr = button.AddComponent<ButtonCtrl>();
        // gameScr must already be set, which is why Build creates GameCtrl before any button.
        buttonScr.gameScr = gameScr;
        return buttonScr;
    }
}
