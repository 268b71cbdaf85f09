using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own empty data folder and a 1280x720 window, builds its scene through the
/// example and plays it with the example's typed commands. The deal is random, so tiles are
/// picked by the card type their button holds.
/// </summary>
public abstract class Play : IDisposable
{
    protected static readonly string[] Side = { "left", "right" };
    protected readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    protected Game game;

    protected Play()
    {
        UnityEngine.Screen.width = 1280;
        UnityEngine.Screen.height = 720;
        Application.dataPath = Folder;
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }

    protected static string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(Program.Run));
    }

    protected static int Count(string printed, string line)
    {
        return Regex.Matches(printed, Regex.Escape(line)).Count;
    }

    /// <summary>
    /// From the splash through the intro and both tutorial pages to the first turn.
    /// </summary>
    protected string Begin()
    {
        return Run("click", "wait 10", "click", "click", "wait 0.6");
    }

    /// <summary>
    /// The player whose pass button shows.
    /// </summary>
    protected int Turn => game.PassButtons[0].activeSelf ? 0 : 1;

    protected GameObject Cloud(Atom.AtomType type)
    {
        return game.CloudButtons.First(b => b.activeSelf && b.GetComponent<AtomHolder>().Atom.GetAtomType() == type);
    }

    protected string Press(GameObject button)
    {
        return Run("press " + button.name);
    }

    /// <summary>
    /// The other player passes and the scorer plays the cards from the cloud and passes; then the
    /// round is played back and the next one dealt. What was shown is sampled each second.
    /// </summary>
    protected string Round(int scorer, params Atom.AtomType[] cards)
    {
        foreach (Atom.AtomType card in cards)
        {
            if (Turn != scorer)
            {
                Run("press " + Side[1 - scorer] + "pass");
            }
            Press(Cloud(card));
        }
        return Run(Enumerable.Repeat("wait 1", 12).Prepend("press " + Side[scorer] + "pass").ToArray());
    }
}
