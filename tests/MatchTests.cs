/*
 * Plays the match scene through typed commands and checks what each step shows. The steps run from
 * the splash, intro and tutorials to turns, sentences, penalties, the timer, tea, scored rounds,
 * the outro and the restart. Turn is read from which pass button shows, and tiles are found by the
 * card type they hold, because the deal is random.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Atom.AtomType;

/// <summary>
/// The jobs of the match scene, played with the example's typed commands.
/// </summary>
public class MatchTests : Play
{
    public MatchTests()
    {
        game = Program.Match();
    }

    /// <summary>
    /// Every playable tile: both hands and the shared cloud.
    /// </summary>
    GameObject[] Tiles => game.LeftHandButtons.Concat(game.RightHandButtons).Concat(game.CloudButtons).ToArray();

    static string Label(GameObject button) => button.GetComponentInChildren<Text>().text;

    [Fact]
    public void SplashIntroAndTutorialLeadIntoTheMatch()
    {
        // Tile, tea and continue presses made on the splash must neither fail nor print any Pass.
        string covered = Run("press cloud0", "press left0", "press lefttea", "press continue");
        Assert.DoesNotContain("error", covered);
        Assert.DoesNotContain("Pass", covered);
        // Two hundred waits of 0.05 s sample ten seconds of intro, so each subtitle and sound is
        // caught.
        string intro = Run("click") + string.Join("\n", Enumerable.Range(0, 200).Select(_ => Run("wait 0.05")));

        Assert.False(game.SplashScreen.gameObject.activeSelf);
        Assert.Matches("(?m)progress 0$", intro);
        int[] lines = new[] { "I wish to complain", "The Norwegian Blue", "He's dead", "He's resting" }.Select(l => intro.IndexOf(l)).ToArray();
        Assert.DoesNotContain(-1, lines);
        Assert.Equal(lines.Order(), lines);
        Assert.Equal(4, Enumerable.Range(0, 4).Count(i => intro.Contains("♪ intro" + i)));
        Assert.True(game.Tutorial1.activeSelf);
        Run("click");
        Assert.False(game.Tutorial1.activeSelf);
        Assert.True(game.Tutorial2.activeSelf);
        // The second page's click plus 0.6 s brings up the deal, the same steps Begin takes.
        Run("click", "wait 0.6");
        Assert.All(Tiles, b => Assert.True(b.activeSelf && Label(b) != ""));
        int opener = Turn;
        Assert.NotEqual(game.PassButtons[0].activeSelf, game.PassButtons[1].activeSelf);
        Assert.True(game.Lights[opener].activeSelf);
        Assert.False(game.Lights[1 - opener].activeSelf);
        Assert.Equal("10", game.Timer.GetComponent<Text>().text);
    }

    [Fact]
    public void ATileJoinsTheSentenceAndAConnectorKeepsTheTurn()
    {
        Begin();
        int a = Turn, b = 1 - a;
        // A press on the waiting player's hand does nothing: b's sentence stays empty and the turn
        // stays with a.
        Run("press " + Side[b] + "0");
        Assert.Equal("", game.UISentences[b].text);
        Assert.Equal(a, Turn);
        GameObject start = Cloud(START);
        Press(start);
        // Each word is appended after a space, which gives the leading one.
        Assert.Equal(" " + Label(start), game.UISentences[a].text);
        Assert.False(start.activeSelf);
        Assert.Equal(b, Turn);
        // Continue hands b's turn back without a pass, so the connector is a's.
        Run("press continue");
        Press(Cloud(CONNECTOR));
        Assert.Equal(a, Turn);
        Press(Cloud(START));
        Run("press " + Side[b] + "pass");
        // With b passed, a keeps choosing, and after two starts the end card takes its plural
        // text.
        GameObject end = Cloud(END);
        Press(end);
        Assert.EndsWith(" " + end.GetComponent<AtomHolder>().Atom.TextPlural, game.UISentences[a].text);
    }

    [Fact]
    public void AWrongTileCostsTheChooserThreeHp()
    {
        Begin();
        int a = Turn;
        GameObject end = Cloud(END);
        // An end card cannot open a sentence, so its word turns red and the wrong sound plays.
        string wrong = Press(end);
        Assert.Equal(Color.red, end.GetComponentInChildren<Text>().color);
        Assert.Contains("♪ wrong", wrong);
        Run("wait 1.1");
        // About a second later the penalty 3 shows in the Text beside the sentence.
        Assert.Equal("3", game.UISentences[a].transform.parent.GetChild(1).GetComponent<Text>().text);
        Run("wait 4");
        Assert.Equal(17, game.CurrentPlayerHP[a]);
        // 17 of 20 HP scales the bar to 0.85.
        Assert.Equal(0.85f, game.HPBars[a].transform.localScale.x, 3);
        Assert.False(end.activeSelf);
        Assert.Equal(1 - a, Turn);
    }

    [Fact]
    public void PassingEndsTheSentenceAndTheOtherPlaysOnAlone()
    {
        Begin();
        int a = Turn, b = 1 - a;
        Press(Cloud(START));
        Run("press " + Side[b] + "pass");
        // A pass with nothing said gives this fixed line.
        Assert.Equal("Erm... Ekhm?", game.UISentences[b].text);
        Press(Cloud(END));
        Assert.Equal(a, Turn);
        Press(Cloud(CONNECTOR));
        string playback = Run("press " + Side[a] + "pass");
        // Passing on a trailing connector closes the sentence with the fail line in red, and it is
        // still spoken word by word.
        Assert.EndsWith("... Eeee... Ouch.", game.UISentences[a].text);
        Assert.Equal(Color.red, game.UISentences[a].color);
        Assert.Contains("♪ word", playback);
    }

    [Fact]
    public void TheTimerCountsDownTicksFromThreeAndPassesTheTurn()
    {
        Begin();
        int a = Turn;
        Text timer = game.Timer.GetComponent<Text>();
        // The shown number is the remaining time rounded up: 10 − 6.8 = 3.2 shows 4, and at 7 s it
        // reads 3, turns red and starts ticking.
        string quiet = Run("wait 6.8");
        Assert.Equal("4", timer.text);
        Assert.Equal(Color.white, timer.color);
        string ticking = Run("wait 0.2");
        Assert.Equal("3", timer.text);
        Assert.Equal(Color.red, timer.color);
        // At 9.7 s, 0.3 s remain and show 1, with one tick for each of 3, 2 and 1.
        ticking += Run("wait 2.7");
        Assert.Equal("1", timer.text);
        Assert.Equal(0, Count(quiet, "♪ tick"));
        Assert.Equal(3, Count(ticking, "♪ tick"));
        Assert.Equal(a, Turn);
        // At 10.1 s the time is up, so the turn passes and the timer resets to 10.
        Run("wait 0.4");
        Assert.Equal(1 - a, Turn);
        Assert.Equal("10", timer.text);
    }

    [Fact]
    public void TeaDealsANewHandOnceARound()
    {
        Begin();
        int a = Turn, b = 1 - a;
        GameObject[] hand = a == 0 ? game.LeftHandButtons : game.RightHandButtons;
        SpriteRenderer cup = a == 0 ? game.LeftCupRenderer : game.RightCupRenderer;
        Press(hand[0]);
        // A hand tile ends a's turn, and once b passes it is a's turn again with hand[0] spent.
        Run("wait 5", "press " + Side[b] + "pass");
        Assert.False(hand[0].activeSelf);

        // Tea refills every hand slot with the cards now in the player's hand and empties the cup.
        Run("press " + Side[a] + "tea");
        Assert.All(hand, h => Assert.True(h.activeSelf));
        Assert.Equal(game.Atoms.CurrentPlayerHands[a].Select(t => t.Text), hand.Select(Label));
        Assert.Equal(game.EmptyCup, cup.sprite);
        Assert.False(game.Animators[a].GetComponent<PersonController>().Cup.activeSelf);
        Atom[] dealt = game.Atoms.CurrentPlayerHands[a].ToArray();
        // A second tea in the same round deals nothing new.
        Run("press " + Side[a] + "tea");
        Assert.Equal(dealt, game.Atoms.CurrentPlayerHands[a]);

        // Once the round is played back and the next one dealt, the cup is full again.
        Run("press " + Side[a] + "pass", "wait 12");
        Assert.Equal(game.FullCup, cup.sprite);
    }

    [Fact]
    public void ARoundIsSpokenAndScoredAgainstTheOtherPlayer()
    {
        Begin();
        int a = Turn, b = 1 - a;
        string playback = Round(a, START, END, CONNECTOR, START, END);
        Assert.Equal(5, Count(playback, "♪ word"));
        // Five cards give five spoken words, and the 10 shown beside a's sentence comes off b's
        // HP.
        Assert.Contains(game.UISentences[a].transform.parent.name + "/PointsPrefab(Clone): \"10\"", playback);
        Assert.Equal(10, game.CurrentPlayerHP[b]);
        // 10 of 20 HP halves b's bar, while the scorer loses nothing.
        Assert.Equal(0.5f, game.HPBars[b].transform.localScale.x);
        Assert.Equal(20, game.CurrentPlayerHP[a]);
        Assert.Equal(b, Turn);
        Assert.All(Tiles, t => Assert.True(t.activeSelf));
    }

    [Fact]
    public void WinningPlaysTheOutroAndAClickStartsANewMatch()
    {
        Begin();
        int a = Turn;
        // Each START-END round takes 5 of the other player's 20 HP, so four rounds end the match,
        // and twelve more seconds sample the outro.
        string outro = string.Join("\n", Enumerable.Range(0, 4).Select(_ => Round(a, START, END))) + Run(Enumerable.Repeat("wait 1", 12).ToArray());
        Assert.Contains(a == 0 ? "go to my brother's shop" : "replace the bloody parrot now", outro);
        Assert.Contains("♪ outro" + a + "-1", outro);
        Assert.Matches("progress 0\\.", outro);
        Assert.True(game.SplashScreen.gameObject.activeSelf);

        Begin();
        Assert.Equal(new float[] { 20, 20 }, game.CurrentPlayerHP);
        Assert.All(game.HPBars, bar => Assert.Equal(1, bar.transform.localScale.x));
        Assert.All(Tiles, t => Assert.True(t.activeSelf));
    }

    [Fact]
    public void ContinueEndsTheTurnWithoutPassing()
    {
        Begin();
        int a = Turn, b = 1 - a;
        // Continue with nothing played ends a's turn without a pass, so after b passes a plays
        // again with an empty sentence.
        Run("press continue");
        Assert.Equal(b, Turn);
        Run("press " + Side[b] + "pass");
        Assert.True(game.PassButtons[a].activeSelf);
        Assert.Equal("", game.UISentences[a].text);
    }

    [Fact]
    public void CameraAndCanvasFollowTheWindow()
    {
        Run("wait 0");
        Camera camera = game.MainCamera.GetComponent<Camera>();
        Canvas canvas = game.SplashScreen.transform.parent.GetComponent<Canvas>();
        // At 1280x720 both values read 2.4, and at 1920x1080 both read 2.7, updated by the next
        // frame.
        Assert.Equal(2.4f, camera.orthographicSize, 3);
        Assert.Equal(2.4f, canvas.scaleFactor, 3);
        UnityEngine.Screen.width = 1920;
        UnityEngine.Screen.height = 1080;
        Run("wait 0");
        Assert.Equal(2.7f, camera.orthographicSize, 3);
        Assert.Equal(2.7f, canvas.scaleFactor, 3);
    }

    [Fact]
    public void EachFrameBlitsTheFadeThroughThePostProcess()
    {
        // Each frame prints the camera's size and the fade progress: full before the click, half
        // 0.5 s after it.
        Assert.Contains("MainCamera: size 2.4, progress 1", Run("wait 0"));
        Run("click");
        Assert.Contains("MainCamera: size 2.4, progress 0.5", Run("wait 0.5"));
    }

    [Fact]
    public void AnimationEventsPlayThePersonsNamedSounds()
    {
        Run("wait 0");
        GameObject person = game.Animators[1].gameObject;
        person.SendMessage("PlaySoundWithName", "sigh");
        // This person has a sound named sigh but none named cough, which plays nothing.
        Assert.Contains("♪ sigh", Run("wait 0"));
        person.SendMessage("PlaySoundWithName", "cough");
        Assert.DoesNotContain("♪", Run("wait 0"));
    }
}
