/*
 * Runs a two-player argument game as one frame-driven state machine: Update advances an integer
 * Phase using TimeSincePhaseChange as the clock for the current step. A splash click starts the
 * intro fade, dialogue and tutorial, which end in OnGameBegin and the turn phase 0. In phase 0 the
 * UI button handlers hand the chosen atom to AtomManager, then NextTurn moves play to the next
 * player. Once both players have passed, phases 1 to 7 play each player's built sentence, turn its
 * score into damage on the other player's HP bar and start a new round. Phases 666 to 673 play the
 * ending and return to the splash, and phases 300 to 302 apply a fixed penalty for a rejected
 * choice.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Holds all match state in fields shared by Update and the button callbacks. Update reads Phase
/// each frame, and the callbacks only act when Phase is 0 (OnContinue and the tea handlers do not
/// check it).
/// </summary>
public class Game : MonoBehaviour {
    public AtomManager Atoms;
    public GameObject[] LeftHandButtons;
    public GameObject[] RightHandButtons;
    public GameObject[] CloudButtons;
    public GameObject[] PassButtons;
    public Text[] UISentences;
    public GameObject PointsPrefab;
    /// <summary>
    /// Index (0 or 1) of the player whose turn it is now. NextTurn changes it during a round, and
    /// phase 7 resets it to the round's starter.
    /// </summary>
    int CurrentPlayerIndex;
    /// <summary>
    /// Index of the player who starts the current round. Phase 7 flips it, so the starting player
    /// alternates each round.
    /// </summary>
    int ThisRoundPlayerIndex;
    /// <summary>
    /// Maximum HP per player. It sets each round's starting HP and is the divisor that turns
    /// current HP into an HP bar width.
    /// </summary>
    public float[] PlayerHP;
    /// <summary>
    /// Damage being applied in the current resolution step. It holds a sentence score in phases 3
    /// and 6 and the fixed penalty of 3 in phase 302.
    /// </summary>
    float HPHelper;
    public GameObject[] HPBars;
    /// <summary>
    /// State machine step: 0 is a turn, 1 to 7 resolve a round, 123 to 133 are the intro, 300 to
    /// 302 the penalty and 666 to 673 the ending.
    /// </summary>
    int Phase;
    /// <summary>
    /// Seconds since the current phase (or turn) began. Most phases compare it against fixed
    /// durations and reset it to 0 when they advance.
    /// </summary>
    float TimeSincePhaseChange;
    /// <summary>
    /// Whether each player has passed this round. Both set sends play to resolution, and one set
    /// makes NextTurn skip that player.
    /// </summary>
    bool[] Passes = new bool[2];
    /// <summary>
    /// Floating score label created from PointsPrefab during a damage animation, and destroyed when
    /// that damage has been applied.
    /// </summary>
    GameObject PointsObject;
    public AudioSource Audio;
    /// <summary>
    /// Position within the current speaker's sentence list while its clips are played one after
    /// another in phases 2 and 5.
    /// </summary>
    int AudioClipIndex;
    public AudioClip[] TestClips;
    /// <summary>
    /// In the dialogue phases this is the current clip's length to wait for. In phases 2 and 5 it
    /// is a countdown decremented each frame until the next clip.
    /// </summary>
    float TimeToClipEnd;
    public GameObject Timer;
    /// <summary>
    /// Tea refill already used this round by the left player. Phase 7 clears it together with the
    /// right player's flag.
    /// </summary>
    bool UsedLeftTee;
    bool UsedRightTee;
    public Sprite FullCup;
    public Sprite EmptyCup;
    public SpriteRenderer LeftCupRenderer;
    public SpriteRenderer RightCupRenderer;
    public GameObject Parrot;
    public Sprite ParrotLeft;
    public Sprite ParrotRight;
    public Sprite ParrotDead;
    public GameObject HPDestMarker1;
    public GameObject HPDestMarker2;
    public Animator[] Animators;

    public Image SplashScreen;
    bool SplashClicked;

    public AudioClip[] IntroClips;
    public AudioClip[] OutroClips0;
    public AudioClip[] OutroClips1;

    /// <summary>
    /// HP left this match. It is copied from PlayerHP when a game begins and again when the ending
    /// resets.
    /// </summary>
    public float[] CurrentPlayerHP = new float[2];
    /// <summary>
    /// Index of the player who won, or -1 while the match is still running. It is checked in phases
    /// 4 and 7 to jump to the ending.
    /// </summary>
    int WinnerIndex = -1;

    /// <summary>
    /// Button whose choice was rejected. The penalty phases recolour it, fly the points label from
    /// it and finally hide it.
    /// </summary>
    GameObject WrongButton;
    public AudioClip WrongClip;
    public AudioClip PointsShowClip;
    public AudioClip TickClip;
    public AudioClip DamageClip;
    public AudioClip FinalDamageClip;

    public GameObject MainCamera;
    /// <summary>
    /// Fade value written to the camera controller's FadeInProgress in the intro and ending phases,
    /// with 1 at one end of a fade and 0 at the other.
    /// </summary>
    public float PostprocessProgress;

    /// <summary>
    /// Counts countdown tick sounds already played this turn, so each second of the last three
    /// plays only one tick.
    /// </summary>
    int TickSounds;

    /// <summary>
    /// Makes sure the damage sound plays only once per damage animation, even though its time
    /// window lasts many frames.
    /// </summary>
    bool WasHpSound;

    public GameObject Tutorial1;
    public GameObject Tutorial2;

    public GameObject[] Lights;

	/// <summary>
	/// Puts an AtomHolder on every hand and cloud button so a button can carry the atom it shows.
	/// Pass buttons start hidden and the splash screen starts visible.
	/// </summary>
	void Start () {
        foreach (GameObject b in LeftHandButtons)
            b.AddComponent<AtomHolder>();
        foreach (GameObject b in RightHandButtons)
            b.AddComponent<AtomHolder>();
        foreach (GameObject b in CloudButtons)
            b.AddComponent<AtomHolder>();
        foreach (GameObject b in PassButtons)
            b.SetActive(false);
        CurrentPlayerHP = new float[2];
        SplashScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts a match after the tutorial. Random.Range(0, 2) with ints returns 0 or 1, so either
    /// player may start, and that player gets the pass button and interactable hand buttons. The
    /// AtomManager calls run in order (game, round, then turn begin) before RefreshAtomButtons,
    /// because that method reads the hands and cloud the manager has just set up.
    /// </summary>
    void OnGameBegin() {
        ThisRoundPlayerIndex = CurrentPlayerIndex = UnityEngine.Random.Range(0, 2);
        PassButtons[ThisRoundPlayerIndex].SetActive(true);
        //Set players interactable hands
        foreach (GameObject b in RightHandButtons)
            b.GetComponent<Button>().interactable = ThisRoundPlayerIndex == 0 ? false : true;
        foreach (GameObject b in LeftHandButtons)
            b.GetComponent<Button>().interactable = ThisRoundPlayerIndex == 0 ? true : false;
        CurrentPlayerHP[0] = PlayerHP[0];
        CurrentPlayerHP[1] = PlayerHP[1];
        Passes[0] = Passes[1] = false;
        Atoms.OnGameBegin();
        Atoms.OnRoundBegin();
        Atoms.OnTurnBegin(CurrentPlayerIndex);
        Animators[CurrentPlayerIndex].SetBool("Talk", true);
        Animators[(CurrentPlayerIndex + 1) % 2].SetBool("Talk", false);
        Lights[CurrentPlayerIndex].SetActive(true);
        Lights[(CurrentPlayerIndex + 1) % 2].SetActive(false);
        ThisParrotIsNoMoreButRefreshItJustInCase();
        RefreshAtomButtons();
    }

    /// <summary>
    /// With idleParrot set, shows the dead-parrot sprite used during resolution. Otherwise the
    /// parrot sprite faces the current player, left for 0 and right for 1.
    /// </summary>
    void ThisParrotIsNoMoreButRefreshItJustInCase(bool idleParrot = false) {
        Parrot.GetComponent<SpriteRenderer>().sprite = idleParrot ? ParrotDead : (CurrentPlayerIndex == 0 ? ParrotLeft : ParrotRight);
    }

    /// <summary>
    /// Drives every phase once per frame. Until the splash is clicked it only keeps the camera
    /// faded and waits for a mouse press.
    /// </summary>
    void Update () {
        if (!SplashClicked) {
            // Written every frame while waiting, so the scene stays at full FadeInProgress behind
            // the splash, also after the ending phases hand control back here.
            MainCamera.GetComponent<CameraController>().FadeInProgress = 1.0f;
            if(Input.GetMouseButtonDown(0)) {
                SplashClicked = true;
                TimeSincePhaseChange = 0;
                // The click starts the intro at phase 123. The atom buttons are hidden until
                // OnGameBegin shows them again.
                Phase = 123;
                Timer.GetComponent<Text>().text = "10";
                RefreshAtomButtons(false);
            }
            return;
        }
        TimeSincePhaseChange += Time.deltaTime;
        // Both indices are taken before the switch runs. Phase 7 relies on this: it changes
        // CurrentPlayerIndex but still clears the animator flags on the players it had at the
        // start of the frame.
        int CPIndex = CurrentPlayerIndex;
        int OPIndex = (CurrentPlayerIndex + 1) % 2;
        switch (Phase) {
            //Game begins
            case 123:
                // Moves the fade value from 1 to 0 over one second, e.g. 0.25 s gives 0.75. After
                // that the splash is hidden and the next phase starts.
                if (TimeSincePhaseChange < 1) {
                    PostprocessProgress = (1.0f - TimeSincePhaseChange) / 1.0f;
                } else {
                    PostprocessProgress = 0;
                    Phase++;
                    TimeSincePhaseChange = 0;
                    MainCamera.GetComponent<CameraController>().FadeInProgress = PostprocessProgress;
                    SplashScreen.gameObject.SetActive(false);
                }
                MainCamera.GetComponent<CameraController>().FadeInProgress = PostprocessProgress;
                break;
            case 124:
                // A 0.6 second pause before the second fade.
                if(TimeSincePhaseChange > 0.6f) {
                    Phase++;
                    TimeSincePhaseChange = 0;
                }
                break;
            case 125:
                // Moves the fade value back from 0 to 1 over 2.5 seconds, e.g. 1.25 s gives 0.5.
                if (TimeSincePhaseChange < 2.5f) {
                    PostprocessProgress = TimeSincePhaseChange / 2.5f;
                } else {
                    PostprocessProgress = 1.0f;
                    Phase++;
                    TickSounds = 0;
                    TimeSincePhaseChange = 0;
                }
                MainCamera.GetComponent<CameraController>().FadeInProgress = PostprocessProgress;
                break;
            case 126:
                // Intro dialogue, one line per phase. The speaker's text turns red and its
                // animator talks, and the next phase waits for the clip length plus 0.5 s before
                // the next line.
                if (TimeSincePhaseChange > 0.2f) {
                    UISentences[1].text = "I wish to complain about this parrot I purchased.";
                    UISentences[0].color = Color.black;
                    UISentences[1].color = Color.red;
                    Audio.PlayOneShot(IntroClips[0]);
                    TimeToClipEnd = IntroClips[0].length;
                    TimeSincePhaseChange = 0;
                    Phase++;
                    Animators[0].SetBool("Talk", false);
                    Animators[1].SetBool("Talk", true);
                }
                break;
            case 127:
                if (TimeSincePhaseChange > TimeToClipEnd + 0.5f) {
                    UISentences[0].text = "The Norwegian Blue... What's wrong with it?";
                    UISentences[1].color = Color.black;
                    UISentences[0].color = Color.red;
                    Audio.PlayOneShot(IntroClips[1]);
                    TimeToClipEnd = IntroClips[1].length;
                    TimeSincePhaseChange = 0;
                    Phase++;
                    Animators[0].SetBool("Talk", true);
                    Animators[1].SetBool("Talk", false);
                }
                break;
            case 128:
                if (TimeSincePhaseChange > TimeToClipEnd + 0.5f) {
                    UISentences[1].text = "He's dead, that's what's wrong with it!";
                    UISentences[1].color = Color.red;
                    UISentences[0].color = Color.black;
                    Audio.PlayOneShot(IntroClips[2]);
                    TimeToClipEnd = IntroClips[2].length;
                    Phase++;
                    TimeSincePhaseChange = 0;
                    Animators[0].SetBool("Talk", false);
                    Animators[1].SetBool("Talk", true);
                }
                break;
            case 129:
                if (TimeSincePhaseChange > TimeToClipEnd + 0.5f) {
                    UISentences[0].text = "No, no... He's resting.";
                    UISentences[1].color = Color.black;
                    UISentences[0].color = Color.red;
                    Audio.PlayOneShot(IntroClips[3]);
                    TimeToClipEnd = IntroClips[3].length;
                    TimeSincePhaseChange = 0;
                    Phase++;
                    Animators[0].SetBool("Talk", true);
                    Animators[1].SetBool("Talk", false);
                }
                break;
            case 130:
                // Clears the dialogue text and shows the first tutorial panel. The next two phases
                // each wait for a mouse click to step through the panels.
                UISentences[0].color = Color.black;
                UISentences[1].color = Color.black;
                UISentences[0].text = string.Empty;
                UISentences[1].text = string.Empty;
                Tutorial1.SetActive(true);
                Phase++;
                break;
            case 131:
                if(Input.GetMouseButtonDown(0)) {
                    Tutorial1.SetActive(false);
                    Tutorial2.SetActive(true);
                    Phase++;
                }
                break;
            case 132:
                if (Input.GetMouseButtonDown(0)) {
                    Tutorial2.SetActive(false);
                    Phase++;
                    TimeSincePhaseChange = 0;
                }
                break;
            case 133:
                // Waits half a second after the last tutorial click, then enters turn phase 0 and
                // sets up the match.
                if (TimeSincePhaseChange > 0.5f) {
                    Phase = 0;
                    TimeSincePhaseChange = 0;
                    OnGameBegin();
                }
                break;

            case 0:
                // Seconds left on the turn, shown as a whole number. The +1 makes it count 10, 9 …
                // 1: at t=0.5 it is (int)9.5+1=10, at t=7.5 it is (int)2.5+1=3, at t=9.5 it is 1.
                // At t=0 the result is 11, so it is capped at 10.
                int TimerTot = (int)(10 - TimeSincePhaseChange) + 1;
                if (TimerTot > 10)
                    TimerTot = 10;
                if (TimerTot == 10)
                    Timer.GetComponent<Text>().text = "10";
                else
                    Timer.GetComponent<Text>().text = TimerTot.ToString();
                // In the last three seconds the timer turns red. Each step (3, 2, 1) plays one
                // tick, and TickSounds keeps a step from ticking again on later frames. For
                // example the first tick comes when t passes 7, the second past 8 and the third
                // past 9.
                if (TimerTot <= 3) {
                    Timer.GetComponent<Text>().color = Color.red;
                    if(TickSounds == 0) {
                        Audio.PlayOneShot(TickClip);
                        TickSounds++;
                    }
                    else if(TimerTot == 2 && TickSounds == 1) {
                        Audio.PlayOneShot(TickClip);
                        TickSounds++;
                    } else if (TimerTot == 1 && TickSounds == 2) {
                        Audio.PlayOneShot(TickClip);
                        TickSounds++;
                    }
                    else if (TimerTot == 0 && TickSounds == 3) {
                        Audio.PlayOneShot(TickClip);
                        TickSounds++;
                    }
                }
                else
                    Timer.GetComponent<Text>().color = Color.white;
                // When the ten seconds run out, the turn ends as if no atom was chosen: no pass is
                // recorded and the turn passes to the other player.
                if (TimeSincePhaseChange >= 10) {
                    TimeSincePhaseChange = 0;
                    Atoms.OnTurnEnd(false);
                    NextTurn(false);
                }
                break;
            case 1:
                // Resolution starts with the player who was current when the second pass came in.
                // That player talks and their sentence turns red while the parrot shows its dead
                // sprite.
                ThisParrotIsNoMoreButRefreshItJustInCase(true);
                Animators[CPIndex].SetBool("Talk", true);
                Animators[OPIndex].SetBool("Talk", false);
                UISentences[CPIndex].color = Color.red;
                TimeSincePhaseChange = 0;
                Phase++;
                // The first clip is started here. Each clip comes from the sentence entry, in its
                // plural or singular form per the matching flag, and is indexed by the listener
                // (OPIndex). A missing clip falls back to a random TestClips entry.
                if (Atoms.CurrentSentences[CPIndex].Count > 0) {
                    AudioClip newClip = Atoms.CurrentSentencePlurals[CPIndex][0] ? Atoms.CurrentSentences[CPIndex][0].ClipsPlurals[OPIndex] : Atoms.CurrentSentences[CPIndex][0].Clips[OPIndex];
                    if (newClip == null)
                        newClip = TestClips[UnityEngine.Random.Range(0, TestClips.Length)];
                    Audio.PlayOneShot(newClip);
                    TimeToClipEnd = newClip.length;
                    AudioClipIndex = 0;
                }
                break;
            case 2:
                // Counts down the playing clip. When it runs out, the next sentence entry plays,
                // and after the last one the phase computes the score.
                TimeToClipEnd -= Time.deltaTime;
                if (TimeToClipEnd <= 0) {
                    AudioClipIndex++;
                    // With an empty sentence, or once every entry has played, the score becomes
                    // the damage. A points label showing it is created under the sentence's parent
                    // at half scale.
                    if (Atoms.CurrentSentences[CPIndex].Count <= 0 || AudioClipIndex >= Atoms.CurrentSentences[CPIndex].Count) {
                        TimeSincePhaseChange = 0;
                        Phase++;
                        HPHelper = Atoms.ComputeCurrentRoundScoreForPlayer(CPIndex);
                        PointsObject = Instantiate(PointsPrefab);
                        PointsObject.GetComponent<Text>().text = HPHelper.ToString();
                        PointsObject.transform.parent = UISentences[CPIndex].transform.parent;
                        PointsObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        PointsObject.SetActive(true);
                        Audio.PlayOneShot(PointsShowClip);
                        WasHpSound = false;
                    }
                    else {
                        AudioClip newClip = Atoms.CurrentSentencePlurals[CPIndex][AudioClipIndex] ? Atoms.CurrentSentences[CPIndex][AudioClipIndex].ClipsPlurals[OPIndex] : Atoms.CurrentSentences[CPIndex][AudioClipIndex].Clips[OPIndex];
                        if (newClip == null)
                            newClip = TestClips[UnityEngine.Random.Range(0, TestClips.Length)];
                        Audio.PlayOneShot(newClip);
                        TimeToClipEnd = newClip.length;
                    }
                }
                break;
            case 3:
                // The first 2.5 s animate the points label (else branch). From 3.2 s to 3.7 s the
                // opponent's bar shrinks. After 3.7 s the damage is applied to the HP value and
                // the phase ends.
                if (TimeSincePhaseChange > 2.5f) {
                    Animators[CPIndex].SetBool("Talk", false);
                    Animators[OPIndex].SetBool("Talk", false);
                    Animators[CPIndex].SetBool("WinHit", true);
                    Animators[OPIndex].SetBool("LooseHit", true);
                    if (TimeSincePhaseChange > 3.2f) {
                        if (TimeSincePhaseChange < 3.7f) {
                            // The final damage sound plays instead of the normal one when this hit
                            // will take the opponent to zero or below.
                            if(!WasHpSound) {
                                if (CurrentPlayerHP[OPIndex] - HPHelper <= 0)
                                    Audio.PlayOneShot(FinalDamageClip);
                                else
                                    Audio.PlayOneShot(DamageClip);
                                WasHpSound = true;
                            }
                            // Animation progress x from 0 to 1 over 0.5 s. Two square roots make
                            // it x^0.25, so the bar drops fast first and slows at the end. For
                            // example x=0.0625 gives 0.5, and with HP 20 and damage 5 the bar
                            // shows (20-2.5)/20 = 0.875.
                            float HPBarPhase = (TimeSincePhaseChange - 3.2f) / 0.5f;
                            HPBarPhase = Mathf.Sqrt(HPBarPhase);
                            HPBarPhase = Mathf.Sqrt(HPBarPhase);
                            HPBars[OPIndex].transform.localScale = new Vector3(Mathf.Max(0, CurrentPlayerHP[OPIndex] - HPHelper * HPBarPhase) / PlayerHP[OPIndex], 1, 1);
                        }
                        else {
                            // HP below 1 counts as zero and makes the speaker the winner. For
                            // example 2.5 HP minus 2 damage leaves 0.5, which becomes 0. Phase 4
                            // then goes straight to the ending, so the other player never speaks.
                            CurrentPlayerHP[OPIndex] -= HPHelper;
                            if (CurrentPlayerHP[OPIndex] < 1) {
                                CurrentPlayerHP[OPIndex] = 0;
                                WinnerIndex = CPIndex;
                            }
                            TimeSincePhaseChange = 0;
                            Destroy(PointsObject);
                            HPBars[OPIndex].transform.localScale = new Vector3(CurrentPlayerHP[OPIndex] / PlayerHP[OPIndex], 1, 1);
                            Phase++;
                            UISentences[CPIndex].color = Color.black;
                            Animators[CPIndex].SetBool("WinHit", false);
                            Animators[OPIndex].SetBool("LooseHit", false);
                        }
                    }
                }
                else {
                    //HANDLE POINTS
                    // If < 0.2, then grow from 0.5 to 6.5 (+ 30)
                    // If < 0.4, then shrink from 6.5 to 4.5 (- 10)
                    // Else, move towards the next object based on lerp
                    float MovementLerp = 0;
                    // Points label timeline: from 0 to 0.2 s the scale grows 0.5→6.5, from 0.2 to
                    // 0.4 s it shrinks 6.5→4.5, and until 1 s it holds. From 1 to 2.5 s it moves
                    // from the sentence to the marker while shrinking 4.5→1.5. For example at 1.75
                    // s it is halfway and at scale 3.
                    if (TimeSincePhaseChange < 0.2f)
                        PointsObject.transform.localScale = new Vector3(0.5f + 30 * TimeSincePhaseChange, 0.5f + 30 * TimeSincePhaseChange, 0.5f + 30 * TimeSincePhaseChange);
                    else if (TimeSincePhaseChange < 0.4f) {
                        float ShrinkPhase = (TimeSincePhaseChange - 0.2f) * 10;
                        PointsObject.transform.localScale = new Vector3(6.5f - ShrinkPhase, 6.5f - ShrinkPhase, 6.5f - ShrinkPhase);
                    }
                    else if(TimeSincePhaseChange >= 1.0f) {
                        MovementLerp = (TimeSincePhaseChange - 1.0f) / 1.5f;
                        float ShrinkPhase = 4.5f - MovementLerp * 3.0f;
                        PointsObject.transform.localScale = new Vector3(ShrinkPhase, ShrinkPhase, ShrinkPhase);
                    }
                    // Blends by hand from the sentence position to the damaged player's marker:
                    // the opponent's marker, which is HPDestMarker2 when player 0 spoke.
                    // MovementLerp stays 0 until 1 s, so the label stays on the sentence until
                    // then.
                    Vector3 NewPos = MovementLerp * (CPIndex == 0 ? HPDestMarker2 : HPDestMarker1).transform.position + (1.0f - MovementLerp) * UISentences[CPIndex].transform.position;
                    //We are done with shorthands, newPos is the position of text/2D sprite
                    //Lerp to final
                    PointsObject.transform.position = NewPos;
                }
                break;
            //Parrot begins
            case 4:
                // Stops here if the first speaker's damage ended the match. Otherwise the second
                // player speaks, with clips indexed by the first player as listener.
                if (WinnerIndex >= 0) {
                    Phase = 666;
                    TimeSincePhaseChange = 0;
                    break;
                }
                Animators[OPIndex].SetBool("Talk", true);
                UISentences[OPIndex].color = Color.red;
                TimeSincePhaseChange = 0;
                Phase++;
                if (Atoms.CurrentSentences[OPIndex].Count > 0) {
                    AudioClip newClip = Atoms.CurrentSentencePlurals[OPIndex][0] ? Atoms.CurrentSentences[OPIndex][0].ClipsPlurals[CPIndex] : Atoms.CurrentSentences[OPIndex][0].Clips[CPIndex];
                    if (newClip == null)
                        newClip = TestClips[UnityEngine.Random.Range(0, TestClips.Length)];
                    Audio.PlayOneShot(newClip);
                    TimeToClipEnd = newClip.length;
                    AudioClipIndex = 0;
                }
                break;
            case 5:
                TimeToClipEnd -= Time.deltaTime;
                if (TimeToClipEnd <= 0) {
                    AudioClipIndex++;
                    // Here no separate empty check is needed: AudioClipIndex is at least 1, so an
                    // empty sentence already meets the end condition.
                    if (AudioClipIndex >= Atoms.CurrentSentences[OPIndex].Count) {
                        HPHelper = Atoms.ComputeCurrentRoundScoreForPlayer(OPIndex);
                        TimeSincePhaseChange = 0;
                        Phase++;
                        PointsObject = Instantiate(PointsPrefab);
                        PointsObject.GetComponent<Text>().text = HPHelper.ToString();
                        PointsObject.transform.parent = UISentences[OPIndex].transform.parent;
                        // The starting scale 2 lasts at most until the next frame, when the grow
                        // step of phase 6 sets the scale from the timer.
                        PointsObject.transform.localScale = new Vector3(2f, 2f, 2f);
                        PointsObject.SetActive(true);
                        Audio.PlayOneShot(PointsShowClip);
                        WasHpSound = false;
                    }
                    else {
                        AudioClip newClip = Atoms.CurrentSentencePlurals[OPIndex][AudioClipIndex] ? Atoms.CurrentSentences[OPIndex][AudioClipIndex].ClipsPlurals[CPIndex] : Atoms.CurrentSentences[OPIndex][AudioClipIndex].Clips[CPIndex];
                        if (newClip == null)
                            newClip = TestClips[UnityEngine.Random.Range(0, TestClips.Length)];
                        Audio.PlayOneShot(newClip);
                        TimeToClipEnd = newClip.length;
                    }
                }
                break;
            case 6:
                // Same damage sequence as phase 3, with roles swapped: the second speaker wins the
                // hit and the first speaker's HP bar shrinks.
                if (TimeSincePhaseChange > 2.5f) {
                    Animators[CPIndex].SetBool("Talk", false);
                    Animators[OPIndex].SetBool("Talk", false);
                    // Phase 7 clears these WinHit and LooseHit flags.
                    Animators[OPIndex].SetBool("WinHit", true);
                    Animators[CPIndex].SetBool("LooseHit", true);
                    if (TimeSincePhaseChange > 3.2f) {
                        if (!WasHpSound) {
                            if (CurrentPlayerHP[CPIndex] - HPHelper <= 0)
                                Audio.PlayOneShot(FinalDamageClip);
                            else
                                Audio.PlayOneShot(DamageClip);
                            WasHpSound = true;
                        }
                        if (TimeSincePhaseChange < 3.7f) {
                            float HPBarPhase = (TimeSincePhaseChange - 3.2f) / 0.5f;
                            HPBarPhase = Mathf.Sqrt(HPBarPhase);
                            HPBarPhase = Mathf.Sqrt(HPBarPhase);
                            HPBars[CPIndex].transform.localScale = new Vector3(Mathf.Max(0, CurrentPlayerHP[CPIndex] - HPHelper * HPBarPhase) / PlayerHP[CPIndex], 1, 1);
                        }
                        else {
                            CurrentPlayerHP[CPIndex] -= HPHelper;
                            if (CurrentPlayerHP[CPIndex] < 1) {
                                CurrentPlayerHP[CPIndex] = 0;
                                WinnerIndex = OPIndex;
                            }
                            TimeSincePhaseChange = 0;
                            Destroy(PointsObject);
                            HPBars[CPIndex].transform.localScale = new Vector3(CurrentPlayerHP[CPIndex] / PlayerHP[CPIndex], 1, 1);
                            Phase++;
                            UISentences[OPIndex].color = Color.black;
                        }
                    }
                }
                else {
                    //HANDLE POINTS
                    // If < 0.2, then grow from 0.5 to 6.5 (+ 30)
                    // If < 0.4, then shrink from 6.5 to 4.5 (- 10)
                    // Else, move towards the next object based on lerp
                    float MovementLerp = 0;
                    if (TimeSincePhaseChange < 0.2f)
                        PointsObject.transform.localScale = new Vector3(0.5f + 30 * TimeSincePhaseChange, 0.5f + 30 * TimeSincePhaseChange, 0.5f + 30 * TimeSincePhaseChange);
                    else if (TimeSincePhaseChange < 0.4f) {
                        float ShrinkPhase = (TimeSincePhaseChange - 0.2f) * 10;
                        PointsObject.transform.localScale = new Vector3(6.5f - ShrinkPhase, 6.5f - ShrinkPhase, 6.5f - ShrinkPhase);
                    }
                    else if (TimeSincePhaseChange >= 1.0f) {
                        MovementLerp = (TimeSincePhaseChange - 1.0f) / 1.5f;
                        float ShrinkPhase = 4.5f - MovementLerp * 3.0f;
                        PointsObject.transform.localScale = new Vector3(ShrinkPhase, ShrinkPhase, ShrinkPhase);
                    }
                    // Here the damaged player is CPIndex, so player 0 being hit means
                    // HPDestMarker1. That is the same marker the opponent's hit chooses in phase
                    // 3, when the opponent is player 1.
                    Vector3 NewPos = MovementLerp * (CPIndex == 0 ? HPDestMarker1 : HPDestMarker2).transform.position + (1.0f - MovementLerp) * UISentences[OPIndex].transform.position;
                    //We are done with shorthands, newPos is the position of text/2D sprite
                    //Lerp to final
                    PointsObject.transform.position = NewPos;
                }
                break;   

            //Next turn and rebegin
            case 7:
                // Ends the match if the second speaker's damage reached zero. Otherwise a new
                // round starts with the other player opening.
                if (WinnerIndex >= 0) {
                    Phase = 666;
                    TimeSincePhaseChange = 0;
                    break;
                }
                ThisRoundPlayerIndex = (ThisRoundPlayerIndex + 1) % 2;
                CurrentPlayerIndex = ThisRoundPlayerIndex;
                if (CurrentPlayerIndex == 0) {
                    foreach (GameObject b in LeftHandButtons)
                        b.GetComponent<Button>().interactable = true;
                } else {
                    foreach (GameObject b in RightHandButtons)
                        b.GetComponent<Button>().interactable = true;
                }
                // OPIndex and CPIndex still hold the frame's original players, so this clears the
                // hit flags set in phase 6 even though CurrentPlayerIndex has just changed.
                Animators[OPIndex].SetBool("WinHit", false);
                Animators[CPIndex].SetBool("LooseHit", false);
                Animators[CurrentPlayerIndex].SetBool("Talk", true);
                // The old round is closed before the new one begins, and the buttons are rebuilt
                // before OnTurnBegin. Then the turn timer, tick count, tea flags and cup sprites
                // are reset for the new round.
                Atoms.OnRoundEnd();
                Atoms.OnRoundBegin();
                RefreshAtomButtons();
                Atoms.OnTurnBegin(CurrentPlayerIndex);
                Lights[CurrentPlayerIndex].SetActive(true);
                Lights[(CurrentPlayerIndex + 1) % 2].SetActive(false);
                PassButtons[CurrentPlayerIndex].SetActive(true);
                Phase = 0;
                TickSounds = 0;
                TimeSincePhaseChange = 0;
                UsedLeftTee = UsedRightTee = false;
                LeftCupRenderer.sprite = FullCup;
                RightCupRenderer.sprite = FullCup;
                ThisParrotIsNoMoreButRefreshItJustInCase();
                break;

            //Some player won!
            case 666:
                // The winner and loser animations start, the round is closed and the buttons are
                // refreshed once before the outro begins.
                Lights[0].SetActive(false);
                Lights[1].SetActive(false);
                Animators[WinnerIndex].SetBool("Win", true);
                Animators[(WinnerIndex + 1) % 2].SetBool("Loose", true);
                Atoms.OnRoundEnd();
                RefreshAtomButtons();
                Phase++;
                TimeSincePhaseChange = 0;
                break;
            case 667:
                //Beginning
                if(TimeSincePhaseChange > 0.8f) {
                    if (WinnerIndex == 0) {
                        UISentences[0].text = "That’s it, go to my brother's shop, he'll replace the parrot.";
                        UISentences[1].text = "Very well, I give up. I’ll go to your brother’s shop...";
                        UISentences[0].color = Color.red;
                        UISentences[1].color = Color.black;
                        Audio.PlayOneShot(OutroClips0[0]);
                        TimeToClipEnd = OutroClips0[0].length;
                    } else {
                        UISentences[1].text = "Will you replace the bloody parrot now?!";
                        UISentences[0].text = "All right then, I will. I have plenty of them in the box.";
                        UISentences[1].color = Color.red;
                        UISentences[0].color = Color.black;
                        Audio.PlayOneShot(OutroClips1[0]);
                        TimeToClipEnd = OutroClips1[0].length;
                    }
                    TimeSincePhaseChange = 0;
                    Phase++;
                }
                break;
            case 668:
                //Half
                if(TimeSincePhaseChange > TimeToClipEnd + 0.5f) {
                    // The second outro line goes to the loser, so the winner's text goes black and
                    // the loser's turns red.
                    UISentences[WinnerIndex].color = Color.black;
                    UISentences[(WinnerIndex + 1) % 2].color = Color.red;
                    if (WinnerIndex == 0) {
                        Audio.PlayOneShot(OutroClips0[1]);
                        TimeToClipEnd = OutroClips0[1].length;
                    } else {
                        Audio.PlayOneShot(OutroClips1[1]);
                        TimeToClipEnd = OutroClips1[1].length;
                    }
                    TimeSincePhaseChange = 0;
                    Phase++;
                }
                break;
            case 669:
                //Another half
                if (TimeSincePhaseChange > TimeToClipEnd + 0.5f) {
                    UISentences[0].color = Color.black;
                    UISentences[1].color = Color.black;
                    // Only winner 1 has a third line. For winner 0, TimeToClipEnd is set to 0, so
                    // the next phase waits only 0.5 s.
                    if (WinnerIndex == 1) {
                        UISentences[1].text = "It better be alive, or I’ll be back with complaint!";
                        UISentences[1].color = Color.red;
                        UISentences[0].color = Color.black;
                        Audio.PlayOneShot(OutroClips1[2]);
                        TimeToClipEnd = OutroClips1[2].length;
                    } else {
                        TimeToClipEnd = 0;
                    }
                    Phase++;
                    TimeSincePhaseChange = 0;
                }
                break;
            case 670:
                //2/4ths of the way through...
                if (TimeSincePhaseChange > TimeToClipEnd + 0.5f) {
                    UISentences[0].color = Color.black;
                    UISentences[1].color = Color.black;
                    Phase++;
                    TimeSincePhaseChange = 0;
                }
                break;
            case 671:
                //3/4ths of the way through
                if (TimeSincePhaseChange < 4) {
                    PostprocessProgress = (4.0f - TimeSincePhaseChange) / 4.0f;
                }
                else {
                    PostprocessProgress = 0;
                    Phase++;
                    TickSounds = 0;
                    TimeSincePhaseChange = 0;
                }
                MainCamera.GetComponent<CameraController>().FadeInProgress = PostprocessProgress;
                break;
            case 672:
                //Restore screen for playing again
                SplashScreen.gameObject.SetActive(true);
                Phase++;
                TimeSincePhaseChange = 0;
                break;
            case 673:
                //Fading out
                if (TimeSincePhaseChange < 2.0f) {
                    PostprocessProgress = TimeSincePhaseChange / 2.0f;
                }
                else {
                    PostprocessProgress = 1;
                    TickSounds = 0;
                    TimeSincePhaseChange = 0;
                    SplashClicked = false;
                    Animators[0].SetBool("Win", false);
                    Animators[0].SetBool("Loose", false);
                    Animators[0].SetBool("Talk", false);
                    Animators[1].SetBool("Win", false);
                    Animators[1].SetBool("Loose", false);
                    Animators[1].SetBool("Talk", false);
                    UISentences[0].text = UISentences[1].text = string.Empty;
                    UISentences[1].color = UISentences[0].color = Color.black;
                    CurrentPlayerHP[0] = PlayerHP[0];
                    CurrentPlayerHP[1] = PlayerHP[1];
                    WinnerIndex = -1;
                    HPBars[0].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    HPBars[1].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    Lights[0].SetActive(false);
                    Lights[1].SetActive(false);
                }
                MainCamera.GetComponent<CameraController>().FadeInProgress = PostprocessProgress;
                break;

            //WRONG BUTTON
            case 300:
                // Penalty for a rejected choice. The chosen button's text turns red and the wrong
                // sound plays, then after one second a points label of 3 appears.
                WrongButton.GetComponentInChildren<Text>().color = Color.red;
                TimeSincePhaseChange = 0;
                Phase++;
                Audio.PlayOneShot(WrongClip);
                break;
            case 301:
                if(TimeSincePhaseChange > 1.0f) {
                    PointsObject = Instantiate(PointsPrefab);
                    PointsObject.GetComponent<Text>().text = "3";
                    PointsObject.transform.parent = UISentences[CPIndex].transform.parent;
                    PointsObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    PointsObject.SetActive(true);
                    Audio.PlayOneShot(PointsShowClip);
                    Phase++;
                    TimeSincePhaseChange = 0;
                    HPHelper = 3;
                    WasHpSound = false;
                }
                break;
            case 302:
                // Same timing as the sentence damage (label until 2.5 s, bar from 3.2 to 3.7 s),
                // but the player who made the choice loses the HP.
                if(TimeSincePhaseChange > 2.5f) {
                    if (TimeSincePhaseChange > 3.2f) {
                        if (!WasHpSound) {
                            if (CurrentPlayerHP[CurrentPlayerIndex] - HPHelper <= 0)
                                Audio.PlayOneShot(FinalDamageClip);
                            else
                                Audio.PlayOneShot(DamageClip);
                            WasHpSound = true;
                        }
                        if (TimeSincePhaseChange < 3.7f) {
                            float HPBarPhase = (TimeSincePhaseChange - 3.2f) / 0.5f;
                            HPBarPhase = Mathf.Sqrt(HPBarPhase);
                            HPBarPhase = Mathf.Sqrt(HPBarPhase);
                            HPBars[CurrentPlayerIndex].transform.localScale = new Vector3(Mathf.Max(0, CurrentPlayerHP[CurrentPlayerIndex] - HPHelper * HPBarPhase) / PlayerHP[CurrentPlayerIndex], 1, 1);
                        }
                        else {
                            CurrentPlayerHP[CurrentPlayerIndex] -= HPHelper;
                            if (CurrentPlayerHP[CurrentPlayerIndex] < 1) {
                                CurrentPlayerHP[CurrentPlayerIndex] = 0;
                                // The choosing player dropping below 1 HP makes the other player
                                // the winner.
                                WinnerIndex = OPIndex;
                            }
                            TimeSincePhaseChange = 0;
                            Destroy(PointsObject);
                            HPBars[CurrentPlayerIndex].transform.localScale = new Vector3(CurrentPlayerHP[CurrentPlayerIndex] / PlayerHP[CurrentPlayerIndex], 1, 1);
                            // The turn ends right after the penalty. The button is reset to white
                            // and hidden, and NextTurn passes play on as after a timeout.
                            Phase = 0;
                            WrongButton.GetComponentInChildren<Text>().color = Color.white;
                            WrongButton.SetActive(false);
                            Atoms.OnTurnEnd(false);
                            NextTurn(false);
                        }
                    }
                }
                else {
                    //HANDLE POINTS
                    // If < 0.2, then grow from 0.5 to 6.5 (+ 30)
                    // If < 0.4, then shrink from 6.5 to 4.5 (- 10)
                    // Else, move towards the next object based on lerp
                    float MovementLerp = 0;
                    if (TimeSincePhaseChange < 0.2f)
                        PointsObject.transform.localScale = new Vector3(0.5f + 30 * TimeSincePhaseChange, 0.5f + 30 * TimeSincePhaseChange, 0.5f + 30 * TimeSincePhaseChange);
                    else if (TimeSincePhaseChange < 0.4f) {
                        float ShrinkPhase = (TimeSincePhaseChange - 0.2f) * 10;
                        PointsObject.transform.localScale = new Vector3(6.5f - ShrinkPhase, 6.5f - ShrinkPhase, 6.5f - ShrinkPhase);
                    }
                    else if(TimeSincePhaseChange >= 1.0f) {
                        MovementLerp = (TimeSincePhaseChange - 1.0f) / 1.5f;
                        float ShrinkPhase = 4.5f - MovementLerp * 3.0f;
                        PointsObject.transform.localScale = new Vector3(ShrinkPhase, ShrinkPhase, ShrinkPhase);
                    }
                    // The label flies from the rejected button to the marker of the player being
                    // penalised, HPDestMarker1 for player 0.
                    Vector3 NewPos = MovementLerp * (CurrentPlayerIndex == 0 ? HPDestMarker1 : HPDestMarker2).transform.position + (1.0f - MovementLerp) * WrongButton.transform.position;
                    //We are done with shorthands, newPos is the position of text/2D sprite
                    //Lerp to final
                    PointsObject.transform.position = NewPos;
                }
                break;
        }
    }

    /// <summary>
    /// Click handler for a left-hand atom. It only acts on player 0's turn during phase 0, and the
    /// index is the button's position in LeftHandButtons.
    /// </summary>
    public void OnLeftHandButton(int index) {
        //Onlyplayer can use this
        if (CurrentPlayerIndex != 0)
            return;
        if (Phase != 0)
            return;
        //Similar code in the other methods...
        Atom chosenAtom = LeftHandButtons[index].GetComponent<AtomHolder>().Atom;
        // AtomManager judges the choice. FORCED_PASS marks the player as passed but still uses the
        // atom and ends the turn. FAIL starts the penalty phases without using the button. Any
        // other result hides the button and ends the turn.
        AtomManager.AtomChoiceResult result = Atoms.OnAtomChoosing(chosenAtom);
        //He only passes here
        if (result == AtomManager.AtomChoiceResult.FORCED_PASS)
            Passes[CurrentPlayerIndex] = true;
        if(result == AtomManager.AtomChoiceResult.FAIL) {
            //Label button red, subtract 3 HP
            TimeSincePhaseChange = 0;
            Phase = 300;
            WrongButton = LeftHandButtons[index];
            return;
        }
        LeftHandButtons[index].SetActive(false);
        Atoms.OnTurnEnd(false);
        // A connector atom gives the same player another turn, because NextTurn keeps
        // CurrentPlayerIndex when its bonus flag is set.
        NextTurn(chosenAtom.GetAtomType() == Atom.AtomType.CONNECTOR);
    }

    /// <summary>
    /// Mirror of OnLeftHandButton for player 1's hand.
    /// </summary>
    public void OnRightHandButton(int index) {
        //Onlyplayer can use this
        if (CurrentPlayerIndex != 1)
            return;
        if (Phase != 0)
            return;
        //Similar code in the other methods...
        Atom chosenAtom = RightHandButtons[index].GetComponent<AtomHolder>().Atom;
        AtomManager.AtomChoiceResult result = Atoms.OnAtomChoosing(chosenAtom);
        //He only passes here
        if (result == AtomManager.AtomChoiceResult.FORCED_PASS)
            Passes[CurrentPlayerIndex] = true;
        if (result == AtomManager.AtomChoiceResult.FAIL) {
            //Label button red, subtract 3 HP
            TimeSincePhaseChange = 0;
            Phase = 300;
            WrongButton = RightHandButtons[index];
            return;
        }
        RightHandButtons[index].SetActive(false);
        Atoms.OnTurnEnd(false);
        NextTurn(chosenAtom.GetAtomType() == Atom.AtomType.CONNECTOR);
    }


    /// <summary>
    /// Cloud atoms have no player check, so in phase 0 a click counts for whoever is
    /// CurrentPlayerIndex.
    /// </summary>
    public void OnCloudButton(int index) {
        if (Phase != 0)
            return;
        //Similar code in the other methods...
        Atom chosenAtom = CloudButtons[index].GetComponent<AtomHolder>().Atom;
        AtomManager.AtomChoiceResult result = Atoms.OnAtomChoosing(chosenAtom);
        //He only passes here
        if (result == AtomManager.AtomChoiceResult.FORCED_PASS)
            Passes[CurrentPlayerIndex] = true;
        if (result == AtomManager.AtomChoiceResult.FAIL) {
            //Label button red, subtract 3 HP
            TimeSincePhaseChange = 0;
            Phase = 300;
            WrongButton = CloudButtons[index];
            return;
        }
        CloudButtons[index].SetActive(false);
        Atoms.OnTurnEnd(false);
        NextTurn(chosenAtom.GetAtomType() == Atom.AtomType.CONNECTOR);
    }

    //For in-battle refreshes, also, show false hides the buttons
    public void RefreshAtomButtons(bool show = true) {
        // Button i shows and holds atom i of the hand or cloud, so each list must have at least as
        // many entries as its button array. GetComponentInChildren also searches the button
        // itself, which is where Start added the AtomHolder.
        for (int i = 0; i < LeftHandButtons.Length; i++) {
            LeftHandButtons[i].SetActive(show);
            if (show) {
                LeftHandButtons[i].GetComponentInChildren<Text>().text = Atoms.CurrentPlayerHands[0][i].Text;
                LeftHandButtons[i].GetComponentInChildren<AtomHolder>().Atom = Atoms.CurrentPlayerHands[0][i];
            }
        }
        for (int i = 0; i < RightHandButtons.Length; i++) {
            RightHandButtons[i].SetActive(show);
            if (show) {
                RightHandButtons[i].GetComponentInChildren<Text>().text = Atoms.CurrentPlayerHands[1][i].Text;
                RightHandButtons[i].GetComponentInChildren<AtomHolder>().Atom = Atoms.CurrentPlayerHands[1][i];
            }
        }
        for (int i = 0; i < CloudButtons.Length; i++) {
            CloudButtons[i].SetActive(show);
            if (show) {
                CloudButtons[i].GetComponentInChildren<Text>().text = Atoms.CurrentCloud[i].Text;
                CloudButtons[i].GetComponentInChildren<AtomHolder>().Atom = Atoms.CurrentCloud[i];
            }
        }
    }

    /// <summary>
    /// A voluntary pass: the turn ends with the pass flag for AtomManager, and the player is marked
    /// so NextTurn skips them.
    /// </summary>
    public void OnPass() {
        if (Phase != 0)
            return;
        Atoms.OnTurnEnd(true);
        Passes[CurrentPlayerIndex] = true;
        NextTurn(false);
    }

    /// <summary>
    /// Ends the turn with no pass and no bonus turn, without checking Phase.
    /// </summary>
    public void OnContinue() { //Called when 2nd phase (connector only) is done
        Atoms.OnTurnEnd(false);
        NextTurn(false);
    }

    /// <summary>
    /// Locks the current player's hand first. If both have passed, it starts resolution (phase 1)
    /// and clears the passes. Otherwise it moves the turn to the next player and restarts the
    /// ten-second timer by resetting TimeSincePhaseChange.
    /// </summary>
    public void NextTurn(bool currentPlayerBonusTurn = false) {
        if (CurrentPlayerIndex == 0) {
            foreach (GameObject b in LeftHandButtons)
                b.GetComponent<Button>().interactable = false;
        }
        else {
            foreach (GameObject b in RightHandButtons)
                b.GetComponent<Button>().interactable = false;

        }
        if (Passes[0] && Passes[1]) {
            PassButtons[CurrentPlayerIndex].SetActive(false);
            Passes[0] = Passes[1] = false;
            Phase = 1;
            Lights[0].SetActive(false);
            Lights[1].SetActive(false);
        }
        else {
            PassButtons[CurrentPlayerIndex].SetActive(false);
            Animators[CurrentPlayerIndex].SetBool("Talk", false);
            if(!currentPlayerBonusTurn) {
                // A player who has passed is skipped. For example, if player 0 passed and player 1
                // plays a normal atom, the index moves to 0, finds it passed and returns to 1. So
                // the remaining player keeps going until they pass too.
                CurrentPlayerIndex = (CurrentPlayerIndex + 1) % 2;
                if (Passes[CurrentPlayerIndex])
                    CurrentPlayerIndex = (CurrentPlayerIndex + 1) % 2;
            }
            Lights[CurrentPlayerIndex].SetActive(true);
            Lights[(CurrentPlayerIndex + 1) % 2].SetActive(false);
            Animators[CurrentPlayerIndex].SetBool("Talk", true);
            Atoms.OnTurnBegin(CurrentPlayerIndex);
            PassButtons[CurrentPlayerIndex].SetActive(true);
            TimeSincePhaseChange = 0;
            ThisParrotIsNoMoreButRefreshItJustInCase();
            if (CurrentPlayerIndex == 0) {
                foreach (GameObject b in LeftHandButtons)
                    b.GetComponent<Button>().interactable = true;
            }
            else {
                foreach (GameObject b in RightHandButtons)
                    b.GetComponent<Button>().interactable = true;
            }
            TickSounds = 0;
        }
    }

    /// <summary>
    /// Sets each bar's x scale to current over maximum HP, e.g. 15 of 20 gives 0.75.
    /// </summary>
    void UpdateHPBars() {
        HPBars[0].transform.localScale = new Vector3(CurrentPlayerHP[0] / PlayerHP[0], 1, 1);
        HPBars[1].transform.localScale = new Vector3(CurrentPlayerHP[1] / PlayerHP[1], 1, 1);
    }


    /// <summary>
    /// One tea per round for the left player, and only on their own turn. AtomManager deals a new
    /// hand and all left buttons are shown again and rebound, including ones already used this
    /// round.
    /// </summary>
    public void OnLeftTee() { //New atoms to hand :)
        if (CurrentPlayerIndex != 0)
            return;
        if (UsedLeftTee)
            return;
        Atoms.GenerateRandomHand(0, 2);
        for (int i = 0; i < LeftHandButtons.Length; i++) {
            LeftHandButtons[i].SetActive(true);
            LeftHandButtons[i].GetComponentInChildren<Text>().text = Atoms.CurrentPlayerHands[0][i].Text;
            LeftHandButtons[i].GetComponentInChildren<AtomHolder>().Atom = Atoms.CurrentPlayerHands[0][i];
        }
        UsedLeftTee = true;
        LeftCupRenderer.sprite = EmptyCup;
        Animators[0].SetTrigger("Tea");
        // SendMessage calls a HideCup method on any component of the player's animator object.
        Animators[0].gameObject.SendMessage("HideCup");
    }

    /// <summary>
    /// Mirror of OnLeftTee for player 1, using the right hand, cup and animator.
    /// </summary>
    public void OnRightTee() { //New atoms to hand :)
        if (CurrentPlayerIndex != 1)
            return;
        if (UsedRightTee)
            return;
        Atoms.GenerateRandomHand(1, 2);
        for (int i = 0; i < RightHandButtons.Length; i++) {
            RightHandButtons[i].SetActive(true);
            RightHandButtons[i].GetComponentInChildren<Text>().text = Atoms.CurrentPlayerHands[1][i].Text;
            RightHandButtons[i].GetComponentInChildren<AtomHolder>().Atom = Atoms.CurrentPlayerHands[1][i];
        }
        UsedRightTee = true;
        RightCupRenderer.sprite = EmptyCup;
        Animators[1].SetTrigger("Tea");
        Animators[1].gameObject.SendMessage("HideCup");
    }
}
