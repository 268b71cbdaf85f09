/*
 * Checks the sentence rules directly on the match scene's AtomManager: which card type may follow
 * which, when end cards turn plural, how a pass closes a sentence, and how a sentence is scored
 * from the lookup table. Each check replays a fresh round in which player 0 picks named cards.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static AtomManager.AtomChoiceResult;

/// <summary>
/// The rules the match rests on, through the match scene's AtomManager as Game calls it.
/// </summary>
public class RuleTests : Play
{
    readonly AtomManager atoms;

    public RuleTests()
    {
        game = Program.Match();
        // One frame runs before the manager is taken from the scene.
        Run("wait 0");
        atoms = game.Atoms;
    }

    Atom Card(string name)
    {
        // Looks a card up by name across all four kinds.
        return new[] { atoms.StartObjects, atoms.EndObjects, atoms.ConnectorObjects, atoms.FinisherObjects }.SelectMany(o => o).First(o => o.name == name).GetComponent<Atom>();
    }

    /// <summary>
    /// A new round in which player 0 chooses the cards in turn; the last choice's result.
    /// </summary>
    AtomManager.AtomChoiceResult Say(params string[] cards)
    {
        // Ending the round first drops whatever an earlier call in the same test chose.
        atoms.OnRoundEnd();
        atoms.OnRoundBegin();
        atoms.OnTurnBegin(0);
        AtomManager.AtomChoiceResult last = SUCCESS;
        foreach (string card in cards)
        {
            last = atoms.OnAtomChoosing(Card(card));
        }
        return last;
    }

    /// <summary>
    /// A start opens a sentence, two starts need an and between them, and after an end only a
    /// connector such as but may follow. A finisher forces a pass, after which nothing more is
    /// allowed.
    /// </summary>
    [Theory]
    [InlineData(FAIL, "is dead")]
    [InlineData(SUCCESS, "You")]
    [InlineData(FAIL, "You", "My brother")]
    [InlineData(SUCCESS, "You", "and")]
    [InlineData(FAIL, "You", "and", "is dead")]
    [InlineData(SUCCESS, "You", "and", "My brother")]
    [InlineData(FAIL, "You", "is dead", "My brother")]
    [InlineData(SUCCESS, "You", "is dead", "but", "sleeps")]
    [InlineData(FORCED_PASS, "You", "is dead", "no doubt")]
    [InlineData(FAIL, "You", "is dead", "no doubt", "and")]
    public void OnlyTheRightCardTypeMayComeNext(AtomManager.AtomChoiceResult last, params string[] cards)
    {
        Assert.Equal(last, Say(cards));
    }

    /// <summary>
    /// Two starts joined by and, or You alone, turn the end card plural, and a later group after
    /// but is judged by its own subject.
    /// </summary>
    [Theory]
    [InlineData(" The parrot is dead", "The parrot", "is dead")]
    [InlineData(" You are dead", "You", "is dead")]
    [InlineData(" The parrot and My brother are dead", "The parrot", "and", "My brother", "is dead")]
    [InlineData(" The parrot and My brother sleep but The shopkeeper complains", "The parrot", "and", "My brother", "sleeps", "but", "The shopkeeper", "complains")]
    public void AnEndCardIsPluralAfterTwoStartsOrYou(string sentence, params string[] cards)
    {
        Say(cards);
        Assert.Equal(sentence, atoms.GetCurrentStringForPlayer(0));
    }

    /// <summary>
    /// With no card the pass gives a fixed line, after a bare start it fails, after an end it adds
    /// an exclamation, and after a finisher the sentence stays as it is.
    /// </summary>
    [Theory]
    [InlineData("Erm... Ekhm?")]
    [InlineData(" You... Eeee... Ouch.", "You")]
    [InlineData(" You are dead!", "You", "is dead")]
    [InlineData(" You are dead, no doubt", "You", "is dead", "no doubt")]
    public void APassEndsTheSentenceByItsLastCard(string sentence, params string[] cards)
    {
        Say(cards);
        atoms.OnTurnEnd(true);
        Assert.Equal(sentence, atoms.GetCurrentStringForPlayer(0));
    }

    float Score(params string[] cards)
    {
        Say(cards);
        return atoms.ComputeCurrentRoundScoreForPlayer(0);
    }

    [Fact]
    public void ASentenceScoresEachGroupFromTheTable()
    {
        atoms.ScoreLookupTable["You"]["sleeps"] = 7;
        Assert.Equal(7, Score("You", "sleeps"));
        // Several pairs in a group: the highest in full, the others half.
        atoms.ScoreLookupTable["The parrot"]["sleeps"] = 6;
        atoms.ScoreLookupTable["My brother"]["sleeps"] = 4;
        // 6 in full plus half of 4 gives 8.
        Assert.Equal(8, Score("The parrot", "and", "My brother", "sleeps"));
        // Groups score apart, and a finisher adds its score to the last one.
        Assert.Equal(10, Score("The shopkeeper", "is dead", "but", "My brother", "complains"));
        Assert.Equal(13, Score("The shopkeeper", "is dead", "but", "My brother", "complains", "no doubt"));
        // A half rounds up: 5 + 2.5.
        Assert.Equal(8, Score("The shopkeeper", "and", "My brother", "is dead"));
        // A sentence ending on a connector scores nothing, and so does an empty one.
        Assert.Equal(0, Score("You", "sleeps", "and"));
        Assert.Equal(0, Score());
    }
}
