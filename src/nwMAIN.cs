/*
 * Runs one level in which the player either steps the character across a grid or turns the whole
 * level in 90-degree steps. A press records pressPos and pressedRotation. While dragging,
 * horizontalDrag and verticalDrag preview a turn on the hidden _rotateDummy. On release, OLD_ROT
 * or NEW_ROT (chosen by OLD_ROTATION_SYSTEM) either commits a snapped quarter turn or calls
 * moveCharByPress, which picks a neighbouring cell with PATH_FIND or a screen-quadrant fallback.
 * Stars, the last-star checkpoint and switch snapshots feed respawnRoutine, which chooses between
 * a checkpoint respawn and a complete restart; FixedUpdate fades occluding blocks found by
 * checkOverlapping and scrolls theme textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class nwMAIN : MonoBehaviour
{
    public nwGUI USER_INTERFACE;
    /// <summary>
    /// Created in Awake as "_GAME" with a GAMEMANAGER component attached.
    /// </summary>
    private GameObject GAME;
    /// <summary>
    /// Set in Awake to PHONE or TABLET from the screen size in inches.
    /// </summary>
    public DEVICE device;

    /// <summary>
    /// When true, drags and releases go through old_horizontalDrag, old_verticalDrag and OLD_ROT;
    /// when false, they go through the lock-based horizontalDrag, verticalDrag and NEW_ROT.
    /// </summary>
    [NonSerialized]
    public bool OLD_ROTATION_SYSTEM = true;

    /// <summary>
    /// Awake passes this to the galaxy theme manager as an int and derives helloTheme, coreTheme
    /// and canHaveDisco from it.
    /// </summary>
    public galaxyThemeManager.galaxyTheme currentTheme;

    public Animation cameraAnimations;
    /// <summary>
    /// Start pushes the main camera back by this amount, adjusted by the screen height in inches.
    /// </summary>
    public float CAMERA_ZOOM;
    public float CAMERA_Y;

    /// <summary>
    /// FixedUpdate scrolls this material's _AnimTex offset for the HELLOWORLD and CORE themes, so
    /// it must be assigned before those themes run.
    /// </summary>
    [NonSerialized]
    public Material LEVEL_MATERIAL;

    /// <summary>
    /// In a tutorial level, horizontal quarter turns are refused on release, and the level end
    /// activates only once starsCollectedMax reaches 3.
    /// </summary>
    public bool tutorialLevel;
    /// <summary>
    /// Copied into respawnAtCenter at the start of each respawn; respawnRoutine also sets it when
    /// two respawns come within 2 seconds.
    /// </summary>
    public bool respawnAtStart;

    /// <summary>
    /// Cleared in Awake for the CORE and TRON themes, which turns off the idle disco check in
    /// Update.
    /// </summary>
    private bool canHaveDisco = true;

    [NonSerialized]
    public GAMEMODE gameMode;

    [NonSerialized]
    public bool respawnAtLastStar = false;

    /// <summary>
    /// cantRotateX blocks horizontal turns about world up, cantRotateY blocks vertical turns, and
    /// cantRotateZ blocks turns about world left; Update's drag dispatch falls back to the other
    /// kind when one is blocked.
    /// </summary>
    [NonSerialized]
    public bool cantRotateY = false;

    [NonSerialized]
    public bool cantRotateZ = false;

    [NonSerialized]
    public bool cantRotateX = false;

    [NonSerialized]
    public bool restartTutorial;

    /// <summary>
    /// LayerMask value 1 selects only layer 0, so the checkpoint ground test ignores every other
    /// layer.
    /// </summary>
    private LayerMask defaultMask = 1;

    /// <summary>
    /// Parent of the level geometry and, after Start, of the character too; its rotation follows
    /// _rotateDummy every frame.
    /// </summary>
    public GameObject levelContainer;
    /// <summary>
    /// Target rotation: drags and committed turns write here, and Update eases levelContainer
    /// toward it.
    /// </summary>
    public GameObject _rotateDummy;
    /// <summary>
    /// When false, Update skips all rotation input and lets only a release move the character.
    /// </summary>
    [NonSerialized]
    public bool canRotate = true;

    /// <summary>
    /// Local rotation of _rotateDummy captured when lastStar is accepted, and restored on a
    /// checkpoint respawn.
    /// </summary>
    [NonSerialized]
    public Vector3 lastStarLevelRotation = Vector3.zero;

    [NonSerialized]
    public Material[] charMaterials;

    [NonSerialized]
    public int startScore = 0;

    #region OLD
    [NonSerialized]
    public bool LEVEL_FINISHED = false;

    [NonSerialized]
    public int falls = 0;
    #endregion

    [NonSerialized]
    public int extraScore = 0;

    [NonSerialized]
    public nwCharacter charScript;

    /// <summary>
    /// Always this component, assigned in Awake.
    /// </summary>
    [NonSerialized]
    public nwMAIN mainScript;

    [NonSerialized]
    public nwLevelEnd levelEndObject;

    /// <summary>
    /// respawnRoutine counts entries with a false value as stars still left, and resets every entry
    /// to false on a complete restart.
    /// </summary>
    [NonSerialized]
    public Dictionary<nwCollectable, bool> starList = new Dictionary<nwCollectable, bool>();

    /// <summary>
    /// Switch states are snapshotted here when lastStar is accepted and replayed on a checkpoint
    /// respawn.
    /// </summary>
    [NonSerialized]
    public Dictionary<nwSwitch, bool> switches = new Dictionary<nwSwitch, bool>();

    public GameObject mainCharacter;

    private nwCharacterFaceAnimator faceAnimator;

    #region setLastStar
    private nwCollectable _lastStar;
    public nwCollectable lastStar
    {
        get { return _lastStar; }
        // A new checkpoint is accepted only when a ray from the character hits layer 0 within 2
        // units below, so an assignment made mid-air is silently dropped. On acceptance, the level
        // rotation and every switch's current state are saved together, so a later respawn can
        // restore them as one consistent set.
        set
        {
            if (Physics.Raycast(charScript.transform.position, Vector3.down, 2f, defaultMask))
            {
                lastStarLevelRotation = _rotateDummy.transform.localEulerAngles;
                
                _lastStar = value;
                // The keys are copied first so the dictionary is not written to while its own key
                // collection is being enumerated, which would throw.
                List<nwSwitch> list = new List<nwSwitch>(switches.Keys);
                foreach (nwSwitch key in list)
                {
                    switches[key] = key.switchState;
                }
            }
        }
    }
    #endregion

    #region setStarsCollected
    private int _starsCollected;

    [NonSerialized]
    public int starsCollectedMax = 0;

    [NonSerialized]
    public int rotationCount = 0;

    [NonSerialized]
    public float rotateTime;

    [NonSerialized]
    public float restartTime;
    #region OLD
    [NonSerialized]
    public float levelFinishTime;
    #endregion

    [NonSerialized]
    public int stepsTaken = 0;

    public int starsCollected
    {
        get { return _starsCollected; }
        // Clamps to 0..3, so assigning 5 stores 3 and a decrement below zero stores 0. Nothing is
        // stored at all when levelEndObject is null. Outside tutorials, one or more stars opens
        // the level end after 0.3 s and zero stars idles it; in tutorials it opens only once
        // starsCollectedMax has reached 3. starsCollectedMax only ever grows here.
        set
        {
            if (levelEndObject == null)
                return;

            USER_INTERFACE.highlightStars = true;

            if (value >= 3)
            value = 3;

            if (value <= 0)
            value = 0;

            if (starsCollectedMax < value)
                starsCollectedMax = value;

            if (!tutorialLevel)
            {
                if (value >= 1)
                    StartCoroutine(activatePortal());

                if (value < 1)
                    levelEndObject.idleLE();
            }
            else
                if (starsCollectedMax >= 3)
                levelEndObject.activateLE();
            _starsCollected = value;
        }
    }

    /// <summary>
    /// Delays opening the level end by 0.3 s of scaled time.
    /// </summary>
    IEnumerator activatePortal()
    {
        yield return new WaitForSeconds(0.3f);
        levelEndObject.activateLE();
    }
    #endregion
    #region delaying stuff
    private bool pause = false;
    private float pausedTime;

    /// <summary>
    /// Unpauses; it is reachable by name through Invoke.
    /// </summary>
    void unSetPause()
    {
        PAUSE = false;
    }
    #endregion
    public bool PAUSE
    {
        get
        {
            return pause;
        }
        // Setting true records the real time and slows time only after 0.1 s through setPause,
        // which reads the flag again, so a pause undone within that window never slows anything.
        // Setting false restores normal speed at once. Time runs at 0.01 rather than 0, so scaled
        // timers still advance slowly.
        set
        {
            pause = value;
            if (value)
            {
                pausedTime = Time.realtimeSinceStartup;
                Invoke("setPause", 0.1f);
            }
            else
            {
                setPause();
            }
        }
    }

    /// <summary>
    /// Applies the current pause flag to Time.timeScale: 0.01 while paused, 1 otherwise.
    /// </summary>
    void setPause()
    {
        if (pause)
        {
            Time.timeScale = 0.01f;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    #region isDragging
    private bool _isDragging = false;
    [NonSerialized]
    public bool isRotating = false;
    public bool isDragging
    {
        get { return _isDragging; }
        // Assigning the current value does nothing. A drag cannot start while the character is in
        // the air, and ending a drag also clears vertDrag.
        set
        {
            if (_isDragging == value)
                return;

            if (value && charScript.isInAir())
            return;

            if (!value)
            {
                vertDrag = false;
            }

            _isDragging = value;
        }
    }
    #endregion

    #region beingRotated
    [NonSerialized]
    public bool _beingRotated = false;

    [NonSerialized]
    public float beingRotatedTime;

    private int discoCount;

    public bool beingRotated
    {
        get { return _beingRotated; }
        // Each real change increments rotateID and resets closeSave, the miss counter used by
        // moveCharByPress. Entering the rotated state stamps beingRotatedTime, which Update's
        // unjam check and moveCharByPress read.
        set
        {
            if (_beingRotated == value)
                return;

            if (value)
            beingRotatedTime = Time.time;

            rotateID++;
            closeSave = 0;
            _beingRotated = value;
        }
    }
    #endregion
    private int rotateID;

    #region pressPos
    private Vector3 _pressPos = new Vector3();
    private Vector3 swipePos = new Vector3();

    Vector3 pressPos
    {
        get { return _pressPos; }
        // Setting the press position also resets swipePos, the origin from which the new drag code
        // measures direction and locks.
        set
        {
            swipePos = value;
            _pressPos = value;
        }
    }
    #endregion
    /// <summary>
    /// Rotation of _rotateDummy at the moment of the press; drag previews are built relative to it,
    /// and cancelled presses restore it.
    /// </summary>
    private Quaternion pressedRotation = new Quaternion();

    #region charOccluded
    private bool _charOccluded;

    public bool characterOccluded
    {
        get { return _charOccluded; }
        // Every assignment restarts occTime, which opens FixedUpdate's 2-second alpha fade, so
        // callers assign only when the value changes.
        set
        {
            occTime = Time.time;
            _charOccluded = value;
        }
    }
    #endregion

    /// <summary>
    /// Runs before Start: it builds the GAMEMANAGER holder, measures the screen, links the face
    /// animator to the character and applies the theme flags.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;

        // Start later replaces this with NeverSleep, and Update hands control back to the system
        // setting after 60 s without input.
        Screen.sleepTimeout = 60;

        GAME = new GameObject("_GAME");
        GAME.AddComponent(typeof(GAMEMANAGER));

        // Screen.dpi is used only when it is between 100 and 500; otherwise DPI keeps its default
        // of 200. screenHeight is then in inches, e.g. 1080 px at 200 dpi gives 5.4.
        if (Screen.dpi > 100 && Screen.dpi < 500)
            DPI = Screen.dpi;

        screenHeight = Screen.height / DPI;

        levelCenter = GameObject.Find("_LEVELCENTER");
        pressedRotation = levelContainer.transform.rotation;

        mainScript = this;
        charScript = mainCharacter.GetComponent(typeof(nwCharacter)) as nwCharacter;
        charScript.faceAnimator = GetComponent(typeof(nwCharacterFaceAnimator)) as nwCharacterFaceAnimator;

        // A device is a TABLET when the longer side, or failing that the shorter side, exceeds 5
        // inches. For example, 2048 px at 264 dpi is about 7.8 inches and gives TABLET, while 1920
        // by 1080 at 441 dpi gives about 4.4 and 2.4 inches and stays PHONE.
        if (Screen.width > Screen.height)
        {
            device = Screen.width / Screen.dpi > 5 ? DEVICE.TABLET : DEVICE.PHONE;
            if (device == DEVICE.PHONE)
                device = (Screen.height) / Screen.dpi > 5 ? DEVICE.TABLET : DEVICE.PHONE;
        }
        else
        {
            device = Screen.height / Screen.dpi > 5 ? DEVICE.TABLET : DEVICE.PHONE;
            if (device == DEVICE.PHONE)
                device = (Screen.width) / Screen.dpi > 5 ? DEVICE.TABLET : DEVICE.PHONE;
        }

        // The CAMERA object is scaled to 1.1 when the shorter screen side exceeds 3 inches.
        if (GameObject.Find("CAMERA") != null)
        {
            if (Screen.width > Screen.height)
            {
                if (Screen.height / Screen.dpi > 3)
                    GameObject.Find("CAMERA").transform.localScale = Vector3.one * 1.1f;
            }
            else
            {
                if ((Screen.width) / Screen.dpi > 3)
                    GameObject.Find("CAMERA").transform.localScale = Vector3.one * 1.1f;
            }
        }

        galaxyThemeManager GTM = GameObject.Find("GALAXY_THEME_MANAGER").GetComponent(typeof(galaxyThemeManager)) as galaxyThemeManager;
        GTM.GTI = (int)currentTheme;

        // HELLOWORLD turns on the free texture scroll in FixedUpdate; CORE turns on the stepped
        // scroll and disables disco; TRON only disables disco.
        if (currentTheme == galaxyThemeManager.galaxyTheme.HELLOWORLD)
        {
            helloTheme = true;
        }
        if (currentTheme == galaxyThemeManager.galaxyTheme.CORE)
        {
            coreTheme = true;
            canHaveDisco = false;
        }
        if (currentTheme == galaxyThemeManager.galaxyTheme.TRON)
        {
            canHaveDisco = false;
        }
    }

    #region delayStart
    private bool _delayedStart;
    private bool delayedStart
    {
        get
        {
            return _delayedStart;
        }
        // Also drives Time.timeScale (0.01 while set, 1 when cleared) and mirrors the flag to the
        // UI; while it is set, Update does nothing except poll the cbShowing preference.
        set
        {
            if (value)
            {
                Time.timeScale = 0.01f;
            }
            else
            {
                Time.timeScale = 1f;
            }

            USER_INTERFACE.delayedStart = value;

            _delayedStart = value;
        }
    }
    /// <summary>
    /// Both cbEnd overloads show the reason on the debug label, release the delayed start and, 5 s
    /// later, replace the label text through cbUnSub.
    /// </summary>
    private void cbEnd(string A, string B)
    {
        USER_INTERFACE.debugLabel.text = "CB end, reason:" + A + " : " + B;
        delayedStart = false;
        Invoke("cbUnSub", 5f);
    }
    private void cbEnd(string A)
    {
        USER_INTERFACE.debugLabel.text = "CB end, reason:" + A;
        delayedStart = false;
        Invoke("cbUnSub", 5f);
    }
    private void cbUnSub()
    {
        USER_INTERFACE.debugLabel.text = "CB unsuscribing";
    }

    /// <summary>
    /// Polls the cbShowing preference every 0.05 s, up to 100 times, and then releases the delayed
    /// start whether or not it saw 0. WaitForSeconds uses scaled time, so while timeScale is 0.01
    /// each wait lasts longer in real time.
    /// </summary>
    IEnumerator checkForCbEnd()
    {
        var i = 0;
        while (i < 100)
        {
            yield return new WaitForSeconds(0.05f);
            if (PlayerPrefs.GetInt("cbShowing", -1) == 0)
            {
                break;
            }
            i++;
        }
        delayedStart = false;
    }
    #endregion

    /// <summary>
    /// Invoked 20 s after Start when testDROID.testingEnabled is set; it finishes the level with
    /// one star.
    /// </summary>
    void skipLevel()
    {
        starsCollected = 1;
        charScript.FINISH();
    }

    void Start()
    {
        if (testDROID.testingEnabled)
        {
            Invoke("skipLevel", 20);
        }

        // Queued analytics data is flushed only when more than 10 characters are waiting.
        if (nwAnalytics.Instance != null && nwAnalytics.Instance.dataString.Length > 10)
            nwAnalytics.Instance.dispatchData();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        USER_INTERFACE.debugLabel.gameObject.SetActive(false);

        screenWidth = Screen.width;
        occTime = Time.time;
        // SWH weights the vertical part of swipe vectors. The height-to-width ratio is clamped to
        // 0.5..1, then 2 is added and the sum divided by 3. Landscape 1080/1920 = 0.5625 gives
        // (0.5625 + 2) / 3 ≈ 0.854, and any portrait screen clamps to 1 and gives exactly 1.
        SWH = Mathf.Clamp((float)Screen.height / (float)Screen.width, 0.5f, 1f);
        SWH = SWH + 2;
        SWH = SWH / 3f;

        discoCount = 0;

        lastActivityTime = Time.time;

        string gh = PlayerPrefs.GetString("galaxy_history", string.Empty);
        // tt becomes the index of this level in the '&'-separated history, or the number of
        // entries when the level is absent; e.g. "A&B&C" gives 1 for B and 3 for D. An empty
        // history still splits into one empty entry.
        int tt = 0;
        string[] GH = gh.Split('&');
        foreach (string s in GH)
        {
            if (s == GAMEMANAGER.levelName)
                break;
            tt++;
        }

        string a = GAMEMANAGER.levelName;

        if (nwAnalytics.Instance != null)
            nwAnalytics.Instance.sendEventWith("LOAD_LEVEL", tt + "_" + a, a, 1L);

        // =========================== SOCIAL TROPHY HANDLING
        try
        {
            // Each trophy is reported only when the stored win history equals the given string
            // exactly; any exception from the social calls is swallowed, so level start continues.
            if (PlayerPrefs.GetString("win_history", string.Empty) == "3333")
                USER_INTERFACE.nwSocial.ReportProgress("traveller", 100, result => { });

            if (PlayerPrefs.GetString("win_history", string.Empty) == "3333333")
                USER_INTERFACE.nwSocial.ReportProgress("walker", 100, result => { });

            if (PlayerPrefs.GetString("win_history", string.Empty) == "333333333333")
                USER_INTERFACE.nwSocial.ReportProgress("nucleo", 100, result => { });
        }
        catch
        {
        }

        // The camera moves back by CAMERA_ZOOM plus half of (screen inches − 7), clamped to −3..2.
        // At 4.35 inches that half is −1.325, so the camera sits 1.325 closer; at 7.76 inches it
        // sits 0.38 farther.
        Camera.main.transform.localPosition += new Vector3(0, CAMERA_Y, -CAMERA_ZOOM - Mathf.Clamp(-7 + screenHeight, -3, 2) / 2f);

        startScore = PlayerPrefs.GetInt("playerScore");
        extraScore = 0;

        restartTime = Time.time;

        // Parenting the character to levelContainer makes it turn with the level.
        mainCharacter.transform.parent = levelContainer.transform;

        // Sets the shared _Alpha of the level's renderers to 0, the same value currentOccAlpha
        // starts from.
        resetMaterials(levelContainer);

        characterOccluded = false;

        gameMode = GAMEMODE.STARLIFE;
        #region OLD
        LEVEL_FINISHED = false;
        #endregion
        respawnAtLastStar = true;
        // This equals Screen.height / 5 / (Screen.height / DPI), which is DPI / 5 pixels: 40 px at
        // the default 200 dpi. It is the drag dead zone, and multiples of it set the commit
        // thresholds.
        preDragSubtract = Screen.height / 5f / screenHeight;

        // The loaded prefab asset itself is activated before cloning, so the instance starts
        // active.
        GameObject pr = (GameObject)Resources.Load("blobShadow");
        pr.SetActive(true);
        Instantiate(pr);
    }

    /// <summary>
    /// Inactive children are skipped together with their subtrees, and recursion happens only into
    /// children that have more than one child of their own. Writing to sharedMaterial changes every
    /// object that shares that material.
    /// </summary>
    void resetMaterials(GameObject GT)
    {
        for (int i = 0; i < GT.transform.childCount; i++)
        {
            Transform t = GT.transform.GetChild(i);
            if (!t.gameObject.activeSelf)
                continue;

            if (t.GetComponent(typeof(Renderer)) != null)
                t.renderer.sharedMaterial.SetFloat("_Alpha", 0f);

            if (t.transform.childCount > 1)
                resetMaterials(t.gameObject);
        }
    }

    #region vertRotate
    private bool _vertRotate;
    public bool vertRotate
    {
        get
        {
            return _vertRotate;
        }
        set
        {
            // Setting true stamps vertRotTime; Update clears the flag when a vertical turn
            // finalizes.
            if (value)
                vertRotTime = Time.time;

            _vertRotate = value;
        }
    }
    #endregion
    [NonSerialized]
    public float vertRotTime;
    [NonSerialized]
    public bool preDrag = false;
    /// <summary>
    /// Counts Update frames that pass the stuck-rotation check; the count is cumulative and resets
    /// only when it fires.
    /// </summary>
    private int rotateUnjam;
    [NonSerialized]
    public bool disco = false;

    private float angle;
    private Vector3 angleAxis;
    private Vector3 touchDelta;

    /// <summary>
    /// Runs 10 s after a disco spawn unless CancelInvoke stops it first; after reporting, it
    /// subtracts 10 from discoCount.
    /// </summary>
    void discoAward()
    {
        USER_INTERFACE.nwSocial.ReportProgress("animal", 100, result => { });
        discoCount = discoCount - 10;
    }

    /// <summary>
    /// Captures three gameplay frames 0.05 s apart at double resolution with the UI hidden. It then
    /// captures one UI-only frame, with the level and the main camera's parent hidden and the
    /// second camera clearing to magenta, and afterwards restores all of it. It needs at least two
    /// entries in Camera.allCameras.
    /// </summary>
    IEnumerator takeSS()
    {
        yield return new WaitForSeconds(0.1f);
        Time.timeScale = 0.25f;
        string ss_name = Application.loadedLevelName + "_" + UnityEngine.Random.Range(0, 100000);
        USER_INTERFACE.gameObject.SetActive(false);
        Application.CaptureScreenshot(ss_name + "_0.png", 2);
        yield return new WaitForSeconds(0.05f);
        Application.CaptureScreenshot(ss_name + "_1.png", 2);
        yield return new WaitForSeconds(0.05f);
        Application.CaptureScreenshot(ss_name + "_2.png", 2);
        yield return new WaitForSeconds(0.1f);
        USER_INTERFACE.gameObject.SetActive(true);
        levelContainer.gameObject.SetActive(false);
        Camera.allCameras[1].clearFlags = CameraClearFlags.Color;
        Camera.allCameras[1].backgroundColor = Color.magenta;
        Camera C2 = Camera.allCameras[1];
        GameObject CC = Camera.main.transform.parent.gameObject;
        CC.SetActive(false);
        Time.timeScale = 0.5f;
        Application.CaptureScreenshot(ss_name + "_UI.png", 2);
        yield return new WaitForSeconds(0.15f);
        levelContainer.gameObject.SetActive(true);
        C2.clearFlags = CameraClearFlags.Depth;
        C2.enabled = false;
        CC.SetActive(true);
        C2.gameObject.SetActive(false);
        USER_INTERFACE.gameObject.SetActive(false);
        USER_INTERFACE.gameObject.SetActive(true);
        C2.gameObject.SetActive(true);
        C2.enabled = true;
        GameObject.Find("rays").SetActive(true);
        levelContainer.gameObject.SetActive(true);
    }

    /// <summary>
    /// The order of steps matters: idle sleep handling, the delayed-start and finished-level exits,
    /// pause, occlusion offsets, debug keys, the fall check, stuck-rotation recovery, the press,
    /// the release through OLD_ROT or NEW_ROT, finalizing a turn, the live drag preview, and last,
    /// easing levelContainer.
    /// </summary>
    void Update()
    {
        // After 60 s without input the device may sleep again; the next input restores NeverSleep.
        if (!sysTimeout)
            if (Time.time - lastActivityTime > 60)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                sysTimeout = true;
            }

        if (delayedStart)
        {
            if (PlayerPrefs.GetInt("cbShowing", -1) == 0)
            {
                delayedStart = false;
            }

            return;
        }
        
        if (Input.anyKeyDown || PAUSE)
        {
            disco = false;
            lastActivityTime = Time.time;

            if (sysTimeout)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                sysTimeout = false;
            }
        }

        // Once the level is finished, only the level centre keeps gliding toward the character.
        if (LEVEL_FINISHED)
        {
            disco = false;
            lastActivityTime = Time.time;

            levelCenter.transform.position = Vector3.Lerp(levelCenter.transform.position, charScript.transform.position, Time.deltaTime);

            return;
        }

        if (PAUSE)
            return;

        // levelTime starts accumulating 3 s after the level loads.
        if (Time.timeSinceLevelLoad > 3 && !LEVEL_FINISHED && !PAUSE)
            levelTime += Time.deltaTime;

        screenPosOfCharacter = Camera.main.WorldToScreenPoint(charScript.character_orient.transform.position);

        if (!respawning && characterOccluded)
        {
            // Offsets the occluding blocks' _Detail texture by the character's screen position
            // relative to the centre, scaled by its squared depth; only the vertical term is
            // clamped. A character at the screen centre gives 0 on both axes.
            float UVX = -(screenPosOfCharacter.x / Camera.main.pixelWidth) + 0.5f;
            float UVY = 0.5f - (screenPosOfCharacter.y / Camera.main.pixelHeight);

            float dist = screenPosOfCharacter.z;
            dist *= dist;

            // multiply UVY,UVX by dist (after that do clamp [-50,50])
            if (screenPosOfCharacter != screenPosOfCharacter_old)
            {
                // The material write happens only when the character's screen position has changed
                // since the last write.
                foreach (GameObject G in transparentObjects)
                    if (G != null)
                        G.renderer.sharedMaterial.SetTextureOffset("_Detail", new Vector2(UVX * dist, Mathf.Clamp(UVY * dist, -50, 50)));
                screenPosOfCharacter_old = screenPosOfCharacter;
            }
        }

        // Keyboard shortcuts: W, S, A and D step the character, N finishes with one star, and B
        // loads the previousLevel preference or MAIN.
        if (Input.GetKeyDown(KeyCode.W))
            charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.FORWARD);
        if (Input.GetKeyDown(KeyCode.S))
            charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.BACK);
        if (Input.GetKeyDown(KeyCode.A))
            charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.LEFT);
        if (Input.GetKeyDown(KeyCode.D))
            charScript.MoveCharacter(nwCharacter.MOVE_DIRECTION.RIGHT);
        if (Input.GetKeyDown(KeyCode.N))
        {
            starsCollected = 1;
            charScript.FINISH();
        }
        if (Input.GetKeyDown(KeyCode.B))
            Application.LoadLevel(PlayerPrefs.GetString("previousLevel", "MAIN"));

        // Falling below y = −35 triggers one respawn at a time.
        if (mainCharacter.transform.position.y < -35 && !respawning)
            respawn();

        // A turn counts as stuck when beingRotated is over 1 s old or the last commit is over 2 s
        // old while either flag is still set. On the eleventh counted frame, all rotation and drag
        // flags are cleared and the UI arrow is released.
        if ((Time.time - beingRotatedTime > 1 || Time.time - rotateTime > 2) && (beingRotated || isRotating))
        {
            rotateUnjam++;
            lastRotPos = levelContainer.transform.localEulerAngles;

            if (rotateUnjam > 10)
            {
                rotateUnjam = 0;
                isRotating = false;
                beingRotated = false;
                preDrag = false;
                USER_INTERFACE.arrowDown = false;
            }
        }
        

        // With rotation disabled, only a release can move the character.
        if (!canRotate)
        {
            if (charCanMoveByPress && Input.GetMouseButtonUp(0))
            {
                moveCharByPress();
            }
            return;
        }

        bool skipInput = false;

        // An airborne, just-respawned or teleporting character loses any press in progress, unless
        // it is on a springboard.
        if (!charScript.springboard)
            if (charScript.inAir || charScript.justRespawned || charScript.teleportInProgress)
            {
                isDragging = false;
                preDrag_cantMove = false;
                preDrag = false;
                inputDown = false;

                skipInput = true;
            }

        // Input is also skipped when the UI's arrowDownLock is set and either a springboard is
        // active or a drag is running.
        if (!(!charScript.springboard && !isDragging || !USER_INTERFACE.arrowDownLock))
            skipInput = true;

        //cancel Drag and restore rotation

        if (!skipInput && preDrag)
        {
            // The drag vector's y and z are scaled by SWH before being compared with the dead
            // zone.
            Vector3 dragDir = pressPos - Input.mousePosition;
            dragDir.y = dragDir.y * SWH;
            dragDir.z = dragDir.z * SWH;

            // A second finger while the UI arrow is held aborts the press and restores
            // _rotateDummy to pressedRotation.
            if (USER_INTERFACE.arrowDown && Input.touchCount > 1)
            {
                USER_INTERFACE.arrowDown = false;
                isDragging = false;
                preDrag = false;
                inputDown = false;
                lockedRotation = 0;
                if (pressedRotation.IsValid())
                    _rotateDummy.transform.rotation = pressedRotation;
                skipInput = true;
            }
            else if (dragDir.magnitude > preDragSubtract)
            {
                // Past the DPI / 5 dead zone the press becomes a drag: the release can no longer
                // step the character, and beingRotated starts.
                preDrag_cantMove = true;
                isDragging = true;
                beingRotated = true;
                USER_INTERFACE.arrowDown = false;
            }
        }

        // Disco needs more than 40 s idle, a loaded level index above 4 and a theme that allows
        // it. Random.Range(0, 3) returns 0, 1 or 2, so the prefab and the delayed award come one
        // time in three.
        if (!skipInput && canHaveDisco)
            if ((Time.time - lastActivityTime) > 40 && !disco && Application.loadedLevel > 4)
            {
                disco = true;
                discoCount++;
                lastActivityTime = Time.time;

                int i = UnityEngine.Random.Range(0, 3);
                if (i == 2)
                {
                    Invoke("discoAward", 10);
                    GameObject pr = (GameObject)Resources.Load("DISCO");
                    pr.SetActive(true);
                    Instantiate(pr);
                }
            }

        if (!skipInput && Input.GetMouseButtonDown(0))
        {
            // Character screen x, used by OLD_ROT and old_verticalDrag to choose the rotation axis
            // from which side of the character the press landed.
            charScreenPosX = Camera.main.WorldToScreenPoint(charScript.transform.position).x;

            lastActivityTime = Time.time;

            if (charScript.isInAir() && !charScript.springboard)
            {
                cancelPressDown = true;
                skipInput = true;
            }
            else if (inputDown) //double press!
            {
                // A second press before release cancels the first and restores the pressed
                // rotation.
                isDragging = false;
                preDrag = false;
                inputDown = false;
                if (pressedRotation.IsValid())
                    _rotateDummy.transform.rotation = pressedRotation;
                cancelPressDown = true;

                skipInput = true;
            }
            else
            {
                // Without ground within 2 units below, the press is refused, and coolOffTime
                // starts a 0.2 s block on releases and taps.
                if (!Physics.Raycast(charScript.transform.position, Vector3.down, 2f) && !charScript.springboard)
                {
                    coolOffTime = Time.time;
                    cancelPressDown = true;
                }
                else
                {
                    // While a committed turn is still settling, pressedRotation is not resampled,
                    // so the new press measures from the rotation stored at commit.
                    if (!isRotating)
                        pressedRotation = _rotateDummy.transform.rotation;
                    
                    cancelPressDown = false;
                    pressPos = Input.mousePosition;
                    inputDown = true;
                    preDrag = true;
                }
            }
        }

        if (!skipInput)
        {
            // A false return ends this frame early, skipping the turn finalize and the container
            // easing below.
            if(OLD_ROTATION_SYSTEM){
                if(!OLD_ROT())
                    return;
            }else{
                if(!NEW_ROT())
                    return;
            }
        }

        // 0.33 s after a commit the turn is finalized: occlusion is rechecked, the turn is
        // counted, and after a vertical turn the character's floor, attachment and crumbling state
        // are re-evaluated.
        if (isRotating && Time.time - rotateTime > 0.33f)
        {
            beingRotated = false;
            checkOverlapping();

            if (vertRotate || charScript.isAttached)
                charScript.justRotated = true;

            if (isRotating)
            {
                rotationCount++;
                isRotating = false;
                lockedRotation = 0;
                preDrag_cantMove = false;
                // Horizontal turns re-orient the character using the sign stored in rotationSide.
                if (!vertRotate)
                    charScript.resetH_Orient(rotationSide);
            }

            if (vertRotate && !charScript.springboard)
            {
                vertRotate = false;
                charScript.antennaCollider.checkIfUnder();

                if (charScript.isMoving)
                    charScript.isMoving = false;

                if (charScript.isAttached)
                {
                    // An attached character with no floor within 3 units after a vertical turn is
                    // detached and gets physics back.
                    if (!charScript.checkCharacterFloor(3f))
                    {
                        charScript.isAttached = false;
                        charScript.enablePhysics();
                    }
                }
                else
                {
                    charScript.checkCharacterFloor(3f);
                    charScript.checkOnCrumbling();
                }
            }
        }

        // The dominant drag axis picks a horizontal or vertical preview; a blocked axis falls
        // through to the other one, and when both are blocked nothing is previewed.
        if (isDragging)
        {
            Vector3 dragDir = pressPos - Input.mousePosition;
            if (Mathf.Abs(dragDir.x) > Mathf.Abs(dragDir.y) || cantRotateY)
            {
                if (!cantRotateX)
                    horizontalDrag();
                else
                    if (!cantRotateY)
                        verticalDrag();
            }
            else
                if (!cantRotateY)
                    verticalDrag();
                else
                    if (!cantRotateX)
                        horizontalDrag();
        }

        // Eases the visible level toward the target rotation; at 60 fps with camRotationSpeed 1,
        // each frame covers about one sixth of the remaining angle.
        LCR = Quaternion.Lerp(levelContainer.transform.rotation, _rotateDummy.transform.rotation, Time.deltaTime * 10f * camRotationSpeed);
        if (LCR.IsValid())
            levelContainer.transform.rotation = LCR;
    }

    [NonSerialized]
    public float camRotationSpeed = 1f;

    private Quaternion LCR;

    /// <summary>
    /// Opens the pause menu and finishes the level with one star.
    /// </summary>
    public void debugFinish()
    {
        USER_INTERFACE.pauseMenu();
        starsCollected = 1;
        charScript.FINISH();
    }

    /// <summary>
    /// Handles a release for the old system. It returns false to end Update's frame early and true
    /// to carry on. A release within 0.1 s of a character step, or 0.2 s of a refused press, is
    /// dropped and only moves pressPos.
    /// </summary>
    bool OLD_ROT()
    {
        #region rotate level:
        if (Input.GetMouseButtonUp(0) && !cancelPressDown)
        {
            if (inputDown && !USER_INTERFACE.arrowDown)
            {
                isDragging = false;
                preDrag = false;
                inputDown = false;

                if (Time.time - charScript.charMoveTime < 0.1f || Time.time - coolOffTime < 0.2f)
                {

                    pressPos = Input.mousePosition;
                    return false;
                }

                Vector3 swipeDir = pressPos - Input.mousePosition;
                swipeDir.y = swipeDir.y * SWH;
                swipeDir.z = swipeDir.z * SWH;

                // The commit threshold is three dead zones, 120 px at 200 dpi, measured after SWH
                // scaling.
                if (swipeDir.magnitude > preDragSubtract * 3f)
                {
                    rotateTime = Time.time;
                    isRotating = true;
                    _rotateDummy.transform.rotation = pressedRotation;
                    if (Mathf.Abs(swipeDir.x) > Mathf.Abs(swipeDir.y))
                    {
                        if (cantRotateX)
                            return false;
                        
                        if (tutorialLevel)
                            return false;

                        // Mathf.Sign gives 1 for zero or positive values, so a leftward swipe of
                        // more than preDragSubtract turns +90 about world up with rotateInt 2, and
                        // a rightward swipe turns −90 with rotateInt 1.
                        float rot = Mathf.Sign(pressPos.x - Input.mousePosition.x - preDragSubtract);
                        rotationSide = rot;
                        _rotateDummy.transform.Rotate(Vector3.up, rot * 90, Space.World);

                        if (rot < 1)
                            rotateInt = 1;
                        else
                            rotateInt = 2;
                    }
                    else
                    {
                        if (cantRotateY)
                            return false;

                        // Vertical swipes turn about world forward when the press was right of the
                        // character and about world left otherwise, using the same sign rule on y.
                        float rot = Mathf.Sign(pressPos.y - Input.mousePosition.y - preDragSubtract);

                        if (pressPos.x > charScreenPosX)
                        {
                            _rotateDummy.transform.Rotate(Vector3.forward, rot * 90, Space.World);
                            vertRotate = true;

                            if (rot < 1)
                                rotateInt = 3;
                            else
                                rotateInt = 4;
                        }
                        else
                        {
                            // rotateInt 0 marks a left-axis turn in this path; NEW_ROT reads 0 as
                            // no direction.
                            rotateInt = 0;

                            if (cantRotateZ)
                                return false;

                            _rotateDummy.transform.Rotate(Vector3.left, -rot * 90, Space.World);
                            vertRotate = true;
                        }
                    }
                }
                else
                {
                    // Too short for a turn: the preview is undone and, unless the press had
                    // already become a drag, the release is treated as a tap.
                    _rotateDummy.transform.rotation = pressedRotation;
                    beingRotated = false;
                    if (!preDrag_cantMove)
                    {
                        moveCharByPress();
                    }
                    else
                    {
                        preDrag_cantMove = false;
                        vertDragCancelTime = Time.time;
                    }
                }

                // Each Euler angle is snapped to the nearest multiple of 90, e.g. 87.3 to 90 and
                // 2.1 to 0, so small errors from easing and dragging do not carry into the next
                // turn.
                Vector3 corrected = _rotateDummy.transform.localEulerAngles;
                corrected.x = Mathf.Round(corrected.x / 90) * 90;
                corrected.y = Mathf.Round(corrected.y / 90) * 90;
                corrected.z = Mathf.Round(corrected.z / 90) * 90;
                _rotateDummy.transform.localEulerAngles = corrected;

                // The snapped rotation becomes the base for the next press.
                pressedRotation = _rotateDummy.transform.rotation;
                pressPos = Input.mousePosition;
            }
            else
            {
                // A release with no live press, or while the UI arrow is down, cancels everything
                // and restores the pressed rotation.
                USER_INTERFACE.arrowDown = false;
                isDragging = false;
                preDrag = false;
                inputDown = false;
                if (pressedRotation.IsValid())
                    _rotateDummy.transform.rotation = pressedRotation;
                return true;
            }
        }
        #endregion

        return true;
    }

    int lockedRotation = 0;

    /// <summary>
    /// Release handling for the new system. It turns only in the direction chosen during the drag
    /// (rotateInt), and returns false after a cancelled release.
    /// </summary>
    bool NEW_ROT()
    {
        #region rotate level:
        if (Input.GetMouseButtonUp(0) && !cancelPressDown)
        {
            if (inputDown && !USER_INTERFACE.arrowDown)
            {
                isDragging = false;
                preDrag = false;
                inputDown = false;

                if (Time.time - charScript.charMoveTime < 0.1f || Time.time - coolOffTime < 0.2f)
                {
                    pressPos = Input.mousePosition;
                    return false;
                }

                Vector3 swipeDir = pressPos - Input.mousePosition;
                swipeDir.y = swipeDir.y * SWH;
                swipeDir.z = swipeDir.z * SWH;

                // On a springboard the release applies one more drag step and cancels the press;
                // the commit block below still runs afterwards.
                if (charScript.springboard)
                {
                    if (Mathf.Abs(swipeDir.x) > Mathf.Abs(swipeDir.y) || cantRotateY)
                    {
                        if (!cantRotateX)
                            horizontalDrag();
                        else
                            if (!cantRotateY)
                            verticalDrag();
                    }
                    else
                        if (!cantRotateY)
                        verticalDrag();
                    else
                        if (!cantRotateX)
                        horizontalDrag();

                    isDragging = false;
                    preDrag = false;
                    cancelPressDown = true;
                }
                {
                    // The direction locks are cleared for the next drag.
                    vertLock = false;
                    horLock = false;
                    // A turn is committed past two dead zones (80 px at 200 dpi) and only if the
                    // last drag picked a direction.
                    if (swipeDir.magnitude > preDragSubtract * 2f && rotateInt != 0)
                    {
                        rotateTime = Time.time;
                        isRotating = true;
                        _rotateDummy.transform.rotation = pressedRotation;
                        if (rotateInt == 1 || rotateInt == 2)
                        {
                            if (cantRotateX)
                                return false;

                            if (tutorialLevel)
                                return false;

                            float rot = Mathf.Sign(swipePos.x - Input.mousePosition.x - preDragSubtract);
                            rotationSide = rot;
                            _rotateDummy.transform.Rotate(Vector3.up, rot * 90, Space.World);
                        }
                        else
                        {
                            if (cantRotateY)
                                return false;

                            // rotateInt 4 and 5 turn about world forward by −90 and +90; 3 and 6
                            // turn about world left by +90 and −90.
                            int rot = 1;
                            if (rotateInt == 4)
                                rot = -1;

                            if (rotateInt == 5 || rotateInt == 4)
                            {
                                _rotateDummy.transform.Rotate(Vector3.forward, rot * 90, Space.World);
                                vertRotate = true;
                            }
                            else
                            {
                                if (rotateInt == 3)
                                    rot = -1;
                                if (cantRotateZ)
                                    return false;

                                _rotateDummy.transform.Rotate(Vector3.left, -rot * 90, Space.World);
                                vertRotate = true;
                            }
                        }
                    }
                    else
                    {
                        // Same tap fallback as the old system.
                        _rotateDummy.transform.rotation = pressedRotation;
                        beingRotated = false;
                        if (!preDrag_cantMove)
                        {
                            moveCharByPress();
                        }
                        else
                        {
                            preDrag_cantMove = false;
                            vertDragCancelTime = Time.time;
                        }
                    }

                    Vector3 corrected = _rotateDummy.transform.localEulerAngles;
                    corrected.x = Mathf.Round(corrected.x / 90) * 90;
                    corrected.y = Mathf.Round(corrected.y / 90) * 90;
                    corrected.z = Mathf.Round(corrected.z / 90) * 90;
                    _rotateDummy.transform.localEulerAngles = corrected;

                    pressedRotation = _rotateDummy.transform.rotation;
                    pressPos = Input.mousePosition;
                }
            }
            else
            {
                USER_INTERFACE.arrowDown = false;
                isDragging = false;
                preDrag = false;
                inputDown = false;
                if (pressedRotation.IsValid())
                    _rotateDummy.transform.rotation = pressedRotation;
                return false;
            }
        }
        #endregion

        return true;
    }

    #region rotateInt
    private int _rotateInt;
    [NonSerialized]
    public float rotationChangeTime;
    public int rotateInt
    {
        get
        {
            return _rotateInt;
        }
        // rotationChangeTime is stamped only on a real change. Values: 0 means none, 1 and 2 are
        // horizontal, 3 to 6 are vertical.
        set
        {
            if (_rotateInt == value)
                return;

            rotationChangeTime = Time.time;

            _rotateInt = value;
        }
    }
    #endregion

    /// <summary>
    /// Once a drag travels more than screenHeight / 10 from swipePos, it stays vertical (vertLock)
    /// or horizontal (horLock) until the next release.
    /// </summary>
    bool vertLock;

    bool horLock;

    private float xBias;
    private float charposX;
    private Quaternion tmpQuat;

    /// <summary>
    /// xBias shifts the left/right split by the pointer's offset from the character, times 300 /
    /// screenWidth; 200 px on a 1920 px screen gives about 31. Upward drags right of the split pick
    /// 3 (left axis), otherwise 4 (forward axis); downward drags pick 5 (forward) or 6 (left). The
    /// angle is the vertical drag beyond the dead zone divided by 7.
    /// </summary>
    void verticalDrag()
    {
        if (OLD_ROTATION_SYSTEM)
        {
            old_verticalDrag();
            return;
        }

        if (horLock)
        {
            horizontalDrag();
            return;
        }

        Vector3 dragDir = pressPos - Input.mousePosition;

        charposX = Camera.main.WorldToScreenPoint(charScript.transform.position).x;
        xBias = Input.mousePosition.x - charposX;
        xBias = Mathf.Sign(xBias) * Mathf.Abs(xBias) / (screenWidth / 100) * 3;

        if (Vector3.Distance(Input.mousePosition, swipePos) > screenHeight / 10f)
            vertLock = true;

        vertDrag = true;

        if (swipePos.y < Input.mousePosition.y)
        {
            if (swipePos.x + xBias < Input.mousePosition.x)
            {
                rotateInt = 3;
                tmpQuat = Quaternion.AngleAxis((Input.mousePosition.y - pressPos.y - preDragSubtract) / 7f, Vector3.left) * pressedRotation;
            }
            else
            {
                rotateInt = 4;
                tmpQuat = Quaternion.AngleAxis(-(Input.mousePosition.y - pressPos.y - preDragSubtract) / 7f, Vector3.forward) * pressedRotation;
            }
        }
        else
        {
            if (swipePos.x - xBias < Input.mousePosition.x)
            {
                tmpQuat = Quaternion.AngleAxis(-(Input.mousePosition.y - pressPos.y - preDragSubtract) / 7f, Vector3.forward) * pressedRotation;
                rotateInt = 5;
            }
            else
            {
                tmpQuat = Quaternion.AngleAxis((Input.mousePosition.y - pressPos.y - preDragSubtract) / 7f, Vector3.left) * pressedRotation;
                rotateInt = 6;
            }
        }

        // Below three dead zones no direction is kept, so NEW_ROT will not commit.
        if (dragDir.magnitude < preDragSubtract * 3f)
            rotateInt = 0;

        if (!tmpQuat.IsValid())
            return;

        // A factor of deltaTime × 50 is about 0.83 at 60 fps, so the preview nearly snaps to the
        // finger.
        vRot = Quaternion.Lerp(_rotateDummy.transform.rotation, tmpQuat, Time.deltaTime * 50f);
        if (vRot.IsValid())
            _rotateDummy.transform.rotation = vRot;
    }

    #region oldMETHODS
    void old_horizontalDrag()
    {
        // The angle is the horizontal drag beyond the dead zone divided by 10: dragging 240 px
        // right with a 40 px dead zone gives −20 degrees about world up.
        tmpQuat = Quaternion.AngleAxis(-(Input.mousePosition.x - pressPos.x - preDragSubtract) / 10f, Vector3.up) * pressedRotation;

        if (Input.mousePosition.x > pressPos.x)
            rotateInt = 1;
        else
            rotateInt = 2;

        if (tmpQuat.IsValid())
        {
            hRot = Quaternion.Lerp(_rotateDummy.transform.rotation, tmpQuat, Time.deltaTime * 50f);
            if (hRot.IsValid())
                _rotateDummy.transform.rotation = hRot;
        }
        vertDrag = false;
    }

    /// <summary>
    /// Presses right of the character, or any press when cantRotateZ is set, preview about world
    /// forward (rotateInt 5 when dragging down, 4 up); others preview about world left (6 down, 3
    /// up).
    /// </summary>
    void old_verticalDrag()
    {
        vertDrag = true;
        if ((pressPos.x > charScreenPosX || cantRotateZ))
        {
            if (Input.mousePosition.y < pressPos.y)
                rotateInt = 5;
            else
                rotateInt = 4;
            tmpQuat = Quaternion.AngleAxis(-(Input.mousePosition.y - pressPos.y - preDragSubtract) / 7f, Vector3.forward) * pressedRotation;
        }
        else
        {
            if (Input.mousePosition.y < pressPos.y)
                rotateInt = 6;
            else
                rotateInt = 3;
            tmpQuat = Quaternion.AngleAxis((Input.mousePosition.y - pressPos.y - preDragSubtract) / 7f, Vector3.left) * pressedRotation;
        }
        if (!tmpQuat.IsValid())
            return;
        vRot = Quaternion.Lerp(_rotateDummy.transform.rotation, tmpQuat, Time.deltaTime * 50f);
        if (vRot.IsValid())
            _rotateDummy.transform.rotation = vRot;
    }
    #endregion

    void horizontalDrag()
    {
        if (OLD_ROTATION_SYSTEM)
        {
            old_horizontalDrag();
            return;
        }

        if (vertLock)
        {
            verticalDrag();
            return;
        }
        
        if (Vector3.Distance(Input.mousePosition, swipePos) > screenHeight / 10f)
            horLock = true;

        // Direction is taken relative to swipePos, while the angle is taken relative to pressPos.
        if (Input.mousePosition.x > swipePos.x)
            rotateInt = 1;
        else
            rotateInt = 2;

        tmpQuat = Quaternion.AngleAxis(-(Input.mousePosition.x - pressPos.x - preDragSubtract) / 10f, Vector3.up) * pressedRotation;

        if (tmpQuat.IsValid())
        {
            hRot = Quaternion.Lerp(_rotateDummy.transform.rotation, tmpQuat, Time.deltaTime * 50f);
            if (hRot.IsValid())
                _rotateDummy.transform.rotation = hRot;
        }
        vertDrag = false;
    }

    #region delays
    /// <summary>
    /// When false, moveCharByPress returns before stepping.
    /// </summary>
    [NonSerialized]
    public bool charCanMoveByPress = true;
    /// <summary>
    /// Set when a press is refused or cancelled, so OLD_ROT and NEW_ROT ignore the following
    /// release.
    /// </summary>
    [NonSerialized]
    public bool cancelPressDown = false;
    /// <summary>
    /// True between an accepted press and its release; a second press while it is true counts as a
    /// double press.
    /// </summary>
    [NonSerialized]
    public bool inputDown = false;

    private float rotationSide;

    /// <summary>
    /// Time of the last press refused for lack of ground; releases and taps within 0.2 s of it are
    /// ignored.
    /// </summary>
    private float coolOffTime;
    private float lastActivityTime;
    #endregion

    [NonSerialized]
    public bool vertDrag = false;

    private float preDragSubtract;

    #region MoveCharByPress
    private RaycastHit clickHit;
    [NonSerialized]
    public bool preDrag_cantMove = false;

    bool skipRotate = false;

    bool sysTimeout = false;

    bool respawning = false;

    private float charScreenPosX;

    float releaseTime;

    [NonSerialized]
    public float vertDragCancelTime;

    /// <summary>
    /// Turns a tap into one step. It bails out during a recent turn, during any drag, within 0.25 s
    /// of a cancelled drag, when _rotateDummy is more than 3 degrees off the pressed rotation,
    /// within 0.25 s of beingRotated starting, when the last press is over 0.5 s old, and right
    /// after a step or a refused press.
    /// </summary>
    void moveCharByPress()
    {
        if (isRotating && Time.time - rotateTime < 2)
            return;

        if (isDragging || preDrag)
            return;

        if (Time.time - vertDragCancelTime < 0.25f)
            return;

        if (Quaternion.Angle(_rotateDummy.transform.rotation, pressedRotation) > 3f)
            return;

        if (beingRotated && Time.time - beingRotatedTime < 0.25f)
            return;

        if (Time.time - lastActivityTime > 0.5f)
            return;

        if (Time.time - charScript.charMoveTime < 0.1f || Time.time - coolOffTime < 0.2f)
            return;

        if (!charCanMoveByPress)
        {
            mainScript.charCanMoveByPress = false;
            return;
        }

        string pos = "000";

        Vector3 clickwPos = Vector3.one * 100f;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // The mask excludes layer 8; a thin 0.1 cast is tried before a wider 0.3 one, both up to
        // 20 units.
        int layerMask = ~(1 << 8);

        if (Physics.SphereCast(ray, 0.1f, out clickHit, 20f, layerMask) || Physics.SphereCast(ray, 0.3f, out clickHit, 20f, layerMask))
        {
            clickwPos = clickHit.point;

            // A tap landing within 0.5 of a point half a unit below the character's origin is
            // ignored.
            if (Vector3.Distance(charScript.transform.position - Vector3.up / 2f, clickwPos) < 0.5f)
                return;

            // Tagged objects other than moving and crumbling platforms are targeted by their
            // centre rather than by the hit point.
            if (clickHit.collider.tag != "Untagged" && clickHit.collider.tag != "MovingPlatform" && clickHit.collider.tag != "Crumbling")
                clickwPos = clickHit.transform.position;

            clickwPos.y = clickwPos.y + 0.1f;

            Vector3 pos2 = charScript.transform.position - clickwPos;
            pos2.y = 0f;

            if (Vector3.Distance(charScript.transform.position, clickwPos) > 0f)
            {
                // Path finding is tried only when the target is less than 2 units above the
                // character.
                if (charScript.transform.position.y + 2f > clickwPos.y)
                {
                    Vector3 res = PATH_FIND(clickwPos);
                    if (res != Vector3.zero)
                    {
                        errTreshold = 0;
                        // The move key joins x, "0" and z, so offset (1,0,0) looks up "100" and
                        // (0,0,−1) looks up "00-1".
                        charScript.MoveCharacter(charScript.moveDirByPos[(res.x).ToString() + "0" + (res.z).ToString()]);
                        return;
                    }

                    errTreshold++;
                }
            }
        }

        // Fallback: step toward the tap's screen quadrant. If no ground lies within 15 units below
        // that cell, the first such tap is swallowed, and only a repeated one (closeSave 2 or
        // more) moves.
        clickwPos = PATH_FIND_SCREENSPACE();
        pos = (clickwPos.x).ToString() + "0" + (clickwPos.z).ToString();

        if (Physics.Raycast(charScript.transform.position + clickwPos + Vector3.up, Vector3.down, out clickHit, 15f) || Physics.Raycast(charScript.transform.position + clickwPos, Vector3.down, out clickHit, 15f))
        {
            closeSave = 0;
        }
        else
        {
            closeSave++;

            if (closeSave < 2)
            {
                return;
            }
        }

        // A move is made only when the key exists in the character's move table.
        if (pos != "000" && charScript.moveDirByPos.ContainsKey(pos))
        {
            charScript.MoveCharacter(charScript.moveDirByPos[pos]);
            closeSave = 0;
        }
        else
        {
            Debug.Log("comp string either 000 (" + pos + ") or noKey found");
        }
    }
    #endregion

    void findAlternativePath(Vector3 pos1)
    {
    }

    #region OLD 2
    bool helloTheme;
    bool coreTheme;
    Vector2 offset;

    float mouseAccel = 0;
    [NonSerialized]
    public float rotDirIntensity = 0;

    /// <summary>
    /// In test mode, a pause lasting over 5 real seconds reopens the pause menu. rotDirIntensity
    /// tracks the pointer's distance from swipePos, and mouseAccel is a halving running sum of
    /// per-step pointer movement.
    /// </summary>
    void FixedUpdate()
    {
        if (testDROID.testingEnabled && PAUSE && Time.realtimeSinceStartup - pausedTime > 5)
            USER_INTERFACE.pauseMenu();

        rotDirIntensity = Vector3.Distance(swipePos, Input.mousePosition);
        mouseAccel = mouseAccel / 2f + Vector3.Distance(prevMousePos, Input.mousePosition);

        prevMousePos = Input.mousePosition;

        if (LEVEL_FINISHED)
            return;

        // For 2 s after occlusion changes, the alpha moves toward 1 or 0 by half the elapsed time
        // on each step, so it speeds up: 0.5 s in, it moves 0.25 per step. It is clamped to 0..1.
        if (Time.time - occTime < 2f)
        {
            if (characterOccluded)
                currentOccAlpha = currentOccAlpha + (Time.time - occTime) / 2;
            else
                currentOccAlpha = currentOccAlpha - (Time.time - occTime) / 2;

            currentOccAlpha = Mathf.Clamp01(currentOccAlpha);

            foreach (GameObject G in transparentObjects)
                if (G != null)
                {
                    Material M = G.renderer.sharedMaterial;
                    M.SetFloat("_Alpha", currentOccAlpha);
                }
        }

        if (helloTheme)
        {
            offset.x += Time.deltaTime * 0.2f;
            offset.y += Time.deltaTime * 0.16f;
            LEVEL_MATERIAL.SetTextureOffset("_AnimTex", offset);
        }
        else
            if (coreTheme)
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed step; at 0.02 s the CORE offset
                // moves by 0.002 and 0.001 per step, rounded to three decimals.
                offset.x = Mathf.Round((offset.x + Time.deltaTime * 0.1f) * 1000f) / 1000f;
                offset.y = Mathf.Round((offset.y + Time.deltaTime * 0.05f) * 1000f) / 1000f;
                LEVEL_MATERIAL.SetTextureOffset("_AnimTex", offset);
            }
    }
    #endregion

    int closeSave = 0;
    int errTreshold = 0;
    [NonSerialized]
    public float levelTime = 0f;
    [NonSerialized]
    public GameObject levelCenter;

    /// <summary>
    /// Casts one ray from the camera to the character, using yOffsetArray[0], a zero offset. The
    /// first hit not tagged Player, Crumbling, Finish, itemStar or MovingPlatform marks the
    /// character occluded. If that object renders with a shader whose name contains CubeShader, it
    /// joins transparentObjects. characterOccluded is assigned only on change, so the fade timer is
    /// not restarted.
    /// </summary>
    public void checkOverlapping()
    {
        Vector3[] yOffsetArray = new Vector3[8];
        yOffsetArray[0] = new Vector3(0f, 0f, 0f);
        yOffsetArray[1] = new Vector3(-0.2f, 0f, 0f);
        yOffsetArray[2] = new Vector3(0f, -0.2f, 0f);
        yOffsetArray[3] = new Vector3(0f, 0.2f, 0f);
        yOffsetArray[4] = new Vector3(0f, 0f, -0.2f);
        yOffsetArray[5] = new Vector3(0f, 0f, 0.2f);

        Vector3 rayDir;

        Vector3 camPos = Camera.main.transform.position;

        int i = 0;
        {
            rayDir = mainCharacter.transform.position + yOffsetArray[i];
            rayDir = (rayDir - Camera.main.transform.position).normalized;

            RaycastHit[] RCH = Physics.RaycastAll(camPos, rayDir, Vector3.Distance(Camera.main.transform.position, mainCharacter.transform.position));
            int i2 = 0;
            bool occluded = false;
            for (; i2 < RCH.Length; i2++)
            {
                RaycastHit hit = RCH[i2];

                if (hit.collider != null && hit.collider.tag != "Player" && hit.collider.tag != "Crumbling" && hit.collider.tag != "Finish" && hit.collider.tag != "itemStar" && hit.collider.tag != "MovingPlatform")
                {
                    if (!transparentObjects.Contains(hit.collider.gameObject) && hit.collider.gameObject.renderer != null && hit.collider.gameObject.renderer.sharedMaterial.shader.name.Contains("CubeShader"))
                        transparentObjects.Add(hit.collider.gameObject);
                    occluded = true;
                    break;
                }
            }
            if (occluded != characterOccluded)
                characterOccluded = occluded;
        }
    }

    List<GameObject> transparentObjects = new List<GameObject>();

    #region OLD2
    /// <summary>
    /// Invoked 0.5 s after a respawn to hand control back.
    /// </summary>
    void enableControlls()
    {
        charScript.justRespawned = false;
        charScript.inAir = false;
    }

    /// <summary>
    /// Starts respawnRoutine only if none is running; respawning stays true until the routine ends.
    /// </summary>
    public void respawn()
    {
        if (!respawning)
            StartCoroutine(respawnRoutine());

        respawning = true;
    }

    [NonSerialized]
    public bool respawnAtCenter = false;
    float respawnTime;

    [NonSerialized]
    public float darwinCheckTime = -100f;

    /// <summary>
    /// Decides between a checkpoint respawn and a complete restart. In STARLIFE mode one star is
    /// spent, and the restart is complete only when no stars remain collected and none are left
    /// uncollected. DEFAULT always restarts completely and zeroes the stars; LIVES keeps
    /// completeRestart true without touching stars.
    /// </summary>
    public System.Collections.IEnumerator respawnRoutine()
    {
        characterOccluded = false;
        preDrag = false;
        beingRotated = false;
        isRotating = false;
        isDragging = false;
        rotateTime = Time.time;
        cancelPressDown = true;
        inputDown = false;

        // The current respawnAtStart is copied before it is forced on for a respawn within 2 s of
        // the previous one, so the forced start takes effect from the next respawn.
        respawnAtCenter = respawnAtStart;

        int starsLeft = 0;
        List<nwCollectable> starL = new List<nwCollectable>();

        if (Time.time - respawnTime < 2)
            respawnAtStart = true;

        respawnTime = Time.time;

        foreach (KeyValuePair<nwCollectable, bool> xStar in starList)
        {
            starL.Add(xStar.Key);
            if (!xStar.Value)
                starsLeft++;
        }

        charCanMoveByPress = true;

        bool completeRestart = true;

        if (gameMode == GAMEMODE.STARLIFE)
        {
            // The setter clamps at 0; if levelEndObject is null, the count is unchanged.
            starsCollected--;
            if (starsCollected > 0 || starsLeft > 0)
                completeRestart = false;
        }
        else
            if (gameMode == GAMEMODE.DEFAULT)
        {
            completeRestart = true;
            starsCollected = 0;
        }

        // A complete restart re-enables every star, closes the level end, shows the black fade and
        // zeroes time, steps, turns and the star maximum.
        if (completeRestart)
        {
            // Goes through the setter, so the checkpoint is cleared only if the character
            // currently stands over layer-0 ground.
            lastStar = null;

            cameraAnimations.Play("cameraRES");

            int i = 0;
            while (i < starL.Count)
            {
                nwCollectable xStar = starL[i];
                xStar.enableStar();
                starList[xStar] = false;
                i++;
            }

            levelEndObject.deActivateLE();

            restartTutorial = true;
            USER_INTERFACE.blackFade.alpha = 1f;
            USER_INTERFACE.blackVisible = true;
            restartTime = Time.time;
            levelTime = 0f;
            stepsTaken = 0;

            rotationCount = 0;
            starsCollectedMax = 0;
        }

        falls++;

        mainScript.rotateTime = Time.time;

        // Checkpoint respawns replay the saved switch states 0.1 s apart and restore the level
        // rotation saved with the last star; every other case resets both rotations to zero.
        if (!respawnAtLastStar || completeRestart || respawnAtCenter)
        {
            _rotateDummy.transform.eulerAngles = Vector3.zero;
            levelContainer.transform.eulerAngles = Vector3.zero;
        }
        else
        {
            foreach (KeyValuePair<nwSwitch, bool> S in switches)
            {
                S.Key.setSwitchState(S.Value);
                yield return new WaitForSeconds(0.1f);
            }

            levelContainer.transform.localEulerAngles = lastStarLevelRotation;
            _rotateDummy.transform.localEulerAngles = lastStarLevelRotation;
        }

        yield return new WaitForSeconds(0.1f);

        charScript.respawn(completeRestart, respawnAtCenter);

        Invoke("enableControlls", 0.5f);
        Invoke("checkOverlapping", 1.5f);

        // A respawn within 2 s of darwinCheckTime reports the darwin trophy.
        if (Time.time - darwinCheckTime < 2f)
        {
            USER_INTERFACE.nwSocial.ReportProgress("darwin", 100, result => { });
        }

        respawning = false;
    }
    #endregion

    #region restart
    /// <summary>
    /// Resets the timers, respawns and unpauses; whether the restart is complete follows
    /// respawnRoutine's rules.
    /// </summary>
    public void restart()
    {
        
        restartTime = Time.time;
        levelTime = 0f;
        respawn();
        PAUSE = false;
    }

    /// <summary>
    /// Screen height in inches, set in Awake.
    /// </summary>
    [NonSerialized]
    public float screenHeight = 1f;
    [NonSerialized]
    public float DPI = 200f;
    #endregion

    [NonSerialized]
    public Vector3 screenPosOfCharacter = Vector3.zero;
    Vector3 screenPosOfCharacter_old = Vector3.zero;

    Vector3 lastRotPos = Vector3.zero;

    Quaternion hRot = Quaternion.identity;
    Quaternion vRot = Quaternion.identity;

    float screenWidth;

    float occTime = 10;

    #region free movement
    Vector3 prevMousePos = Vector3.zero;
    #endregion

    float SWH = 0.9f;
    private float currentOccAlpha;

    #region OLD

    /// <summary>
    /// Stops all coroutines and pending Invokes of this component, including any respawn in
    /// progress. It then plays the exit camera and fades to white; after 2 s it hides the level and
    /// shows the victory screen, with the end face 0.15 s later.
    /// </summary>
    public void END_LEVEL()
    {
        LEVEL_FINISHED = true;
        levelFinishTime = levelTime;

        StopAllCoroutines();
        CancelInvoke();

        Invoke("showVictoryScreen", 2f);

        cameraAnimations.Stop();
        cameraAnimations.Play("cameraOUT");
        USER_INTERFACE.fadeToWhite(1f);
        Invoke("hideLevel", 2f);
    }

    void hideLevel()
    {
        levelContainer.SetActive(false);
    }

    void showVictoryScreen()
    {
        USER_INTERFACE.Victory();
        Invoke("endFace", 0.15f);
    }

    void endFace()
    {
        charScript.end_faceAnim();
    }

    #endregion

    #region free movement
    /// <summary>
    /// Maps the tap's quadrant around the character's screen position (half a unit below its
    /// origin) to a grid step: left-below gives (0,0,1), left-above (1,0,0), right-below (−1,0,0)
    /// and right-above (0,0,−1).
    /// </summary>
    Vector3 PATH_FIND_SCREENSPACE()
    {
        Vector3 RETURN2;
        Vector3 RETURN = Vector3.zero;

        Vector3 CSPOS = Camera.main.WorldToScreenPoint(charScript.transform.position - Vector3.up / 2f);

        if (Input.mousePosition.x < CSPOS.x)
        {
            if (Input.mousePosition.y < CSPOS.y)
            {
                RETURN = new Vector3(0, 0, 1);
                RETURN2 = new Vector3(1, 0, 0);
            }
            else
            {
                RETURN = new Vector3(1, 0, 0);
                RETURN2 = new Vector3(0, 0, 1);
            }
        }
        else
            if (Input.mousePosition.y < CSPOS.y)
        {
            RETURN = new Vector3(-1, 0, 0);
            RETURN2 = new Vector3(0, 0, -1);
        }
        else
        {
            RETURN = new Vector3(0, 0, -1);
            RETURN2 = new Vector3(-1, 0, 0);
        }

        return RETURN;
    }
    #endregion

    #region pathFind
    /// <summary>
    /// Probes the eight cells around the character's rounded x and z with downward rays starting
    /// 1.1 units up, or 0.6 when something lies toward the tap or a ceiling is within 0.5. Rays are
    /// 3 units long, or 9 when recursive. Only the four axis neighbours can win, and the one whose
    /// hit lies closest to the tap is chosen. Switch, Finish, Portal and CollectableItem hits use
    /// the object's centre, or its parent's for an object named darwin.
    /// </summary>
    Vector3 PATH_FIND(Vector3 clickpos, bool recursive = false)
    {
        USER_INTERFACE.debugLabel.text = "using NEW pathFind";

        Vector3 RETURN = Vector3.zero;

        float closestDist = 1111f;

        RaycastHit rch;
        float yOff = 1f;

        Vector3 checkOff = clickpos - charScript.transform.position;
        checkOff.y = 0;

        if (Physics.Raycast(charScript.transform.position + Vector3.up, checkOff, 1f) || Physics.Raycast(charScript.transform.position, Vector3.up, 0.5f))
        {
            yOff = 0.5f;
        }

        float len = 3f;
        if (recursive)
            len = 9f;

        for (int i = 0; i < 3; i++)
            for (int i2 = 0; i2 < 3; i2++)
            {
                if (i == 1 && i2 == 1)
                    continue;

                Vector3 offset = new Vector3(-1f + i, 0f, -1f + i2);

                Vector3 testpos = new Vector3(Mathf.Round(charScript.transform.position.x), charScript.transform.position.y, Mathf.Round(charScript.transform.position.z));

                Ray ray = new Ray(testpos + offset + Vector3.up * yOff + Vector3.up / 10f, Vector3.down);
                if (Physics.Raycast(ray, out rch, len))
                {
                    if (rch.collider.tag == "Switch" || rch.collider.tag == "Finish" || rch.collider.tag == "Portal" || rch.collider.tag == "CollectableItem")
                    {
                        rch.point = rch.collider.transform.position;
                        if (rch.collider.name == "darwin")
                        {
                            rch.point = rch.collider.transform.parent.transform.position;
                        }
                    }

                    Vector3 cpos = rch.point;

                    float dist = Vector3.Distance(cpos, clickpos);

                    if (Mathf.Approximately(offset.magnitude, 1f) && dist < closestDist) //choose shortest path instead of random
                    {
                        closestDist = dist;
                        RETURN = offset;
                    }
                }
            }

        // If the chosen step leads away from the tap, one retry with longer rays runs. If the step
        // still leads away, or none was found, zero is returned and the caller falls back.
        // Example: a character at (2,1,3) with a tap at (4,1,3) gets (1,0,0), since (3,1,3) is 1
        // away instead of 2.
        if (!recursive)
            if (Vector3.Distance(charScript.transform.position, clickpos) < Vector3.Distance(charScript.transform.position + RETURN, clickpos)) //new path was offroad retest with greater len
            {
                Debug.LogWarning("Failed to get path at " + len + " trying rec with 6 units");
                RETURN = PATH_FIND(clickpos, true);
            }

        if (Vector3.Distance(charScript.transform.position, clickpos) < Vector3.Distance(charScript.transform.position + RETURN, clickpos))
        {
            return Vector3.zero;
        }

        return RETURN;
    }
    #endregion

    #region spawn Stars
    /// <summary>
    /// Destroys the object after 1.5 s of scaled time.
    /// </summary>
    IEnumerator destroyObj(GameObject obj)
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(obj);
    }
    #endregion

    /// <summary>
    /// Start sets STARLIFE; respawnRoutine has branches for STARLIFE and DEFAULT only.
    /// </summary>
    public enum GAMEMODE
    {
        DEFAULT,
        LIVES,
        STARLIFE
    }

    /// <summary>
    /// Awake assigns only PHONE or TABLET.
    /// </summary>
    public enum DEVICE
    {
        PHONE,
        TABLET,
        DPAD
    }
}
