/*
 * Drives the score editor with typed commands and checks three results: its score table, the
 * scores.cfg it writes into the test's data folder, and the score a fresh match reads back from
 * that file. A second test checks that text which is not a number changes neither the table nor
 * the file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Atom.AtomType;

/// <summary>
/// The score editor, played with the example's typed commands, and the match that scores from
/// what it saved.
/// </summary>
public class EditorTests : Play
{
    readonly AtomEditor editor = Program.Editor();

    /// <summary>
    /// Read anew on each use, so it shows the file as last written.
    /// </summary>
    string Saved => File.ReadAllText(Path.Combine(Folder, "scores.cfg"));

    static T[] InRows<T>(GameObject panel)
    {
        return Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).GetComponentInChildren<T>()).ToArray();
    }

    static string[] Names(GameObject[] cards) => cards.Select(c => c.name).ToArray();

    [Fact]
    public void ASavedScoreIsWhatTheNextMatchScoresFrom()
    {
        Run("wait 0");
        Assert.Equal(Names(editor.Atoms.StartObjects), InRows<Text>(editor.LeftPanel).Select(t => t.text));
        // Four start rows, and only the first is selected when the editor opens.
        Assert.Equal(new[] { FontStyle.Bold, FontStyle.Normal, FontStyle.Normal, FontStyle.Normal }, InRows<Text>(editor.LeftPanel).Select(t => t.fontStyle));
        Assert.Equal(Names(editor.Atoms.EndObjects), InRows<Text>(editor.RightPanel).Select(t => t.text));
        Assert.All(InRows<InputField>(editor.RightPanel), f => Assert.Equal("5", f.text));

        foreach (string start in Names(editor.Atoms.StartObjects))
        {
            Run("press " + start);
            Assert.Equal(FontStyle.Bold, InRows<Text>(editor.LeftPanel).Single(t => t.text == start).fontStyle);
            foreach (string end in Names(editor.Atoms.EndObjects))
            {
                // Each typed score goes to the pair made by the pressed start and this end.
                Run("type " + end + " = 7");
            }
        }
        Assert.Equal(7, editor.Atoms.ScoreLookupTable["You"]["is dead"]);
        // With four starts, 16 lines of 7 show that each start-end pair typed above was saved.
        Assert.Equal(16, Saved.Split('\n').Count(line => line == "7"));

        game = Program.Match();
        Begin();
        int a = Turn;
        Round(a, START, END);
        // The new match loads the saved file, so one START-END sentence worth 7 takes the other
        // player from 20 to 13.
        Assert.Equal(13, game.CurrentPlayerHP[1 - a]);
    }

    [Fact]
    public void TextThatIsNoNumberLeavesTheTableAsItWas()
    {
        Run("wait 0", "type sleeps = 6");
        string saved = Saved;
        // Run prints the error rather than throwing it, so the test can go on to check the table
        // and the file.
        string error = Run("type sleeps = six");
        Assert.Contains("error: FormatException", error);
        Assert.Equal(6, editor.Atoms.ScoreLookupTable["The parrot"]["sleeps"]);
        Assert.Equal(saved, Saved);
    }
}
