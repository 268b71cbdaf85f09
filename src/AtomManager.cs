/*
 * Runs a two-player sentence game over the Atom cards. Awake tags each card with the type of the
 * array it sits in, builds a pool holding each card Count times, sets up the per-player lists and
 * loads the score table. Each round, OnRoundBegin deals hands and a cloud from a copy of the pool.
 * OnTurnBegin must set the current player before OnAtomChoosing or OnTurnEnd, which index the
 * per-player arrays by it. OnRoundEnd archives the sentences and resets. Scores come from
 * ScoreLookupTable, keyed by start and end object names and kept in scores.cfg.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;

public class AtomManager : MonoBehaviour {

    public enum AtomChoiceResult
    {
        SUCCESS,
        FAIL,
        FORCED_PASS
    }


	public GameObject[] StartObjects;
    public GameObject[] EndObjects;
    public GameObject[] ConnectorObjects;
    public GameObject[] FinisherObjects;
    /// <summary>
    /// Each atom appears here Count times. Cards are never drawn from this list directly; it is
    /// copied into ThisRoundUnusedAtoms each round.
    /// </summary>
    private List<Atom> AllAtomsMultiplied;

    public List<Atom>[] CurrentSentences;
    /// <summary>
    /// Holds one flag per atom in CurrentSentences. A flag is true only for an end atom shown in
    /// its plural form.
    /// </summary>
    public List<bool>[] CurrentSentencePlurals;
    private string[] CurrentSentenceStrings;
    /// <summary>
    /// Holds the types the current player may append next. It starts at START each round and is
    /// rebuilt after each choice.
    /// </summary>
    private List<Atom.AtomType>[] ValidNextAtomTypes;
    /// <summary>
    /// This is -1 between turns. OnTurnBegin sets it and OnTurnEnd resets it.
    /// </summary>
    private int CurrentPlayerIndex;

    /// <summary>
    /// Holds the cards not yet dealt this round. Repeated references to one Atom stand for its
    /// extra copies.
    /// </summary>
    private List<Atom> ThisRoundUnusedAtoms;
    public List<Atom>[] CurrentPlayerHands;
    public List<Atom> CurrentCloud;

    private List<List<Atom>>[] FinishedSentences;

    /// <summary>
    /// Maps each start name to its end names and their scores. InitScoreLookupTable makes sure
    /// every start and end object pair has an entry.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> ScoreLookupTable;


    public Text[] UISentences;
    private void Awake () {
        ThisRoundUnusedAtoms = new List<Atom>();
        AllAtomsMultiplied = new List<Atom>();
        foreach (GameObject obj in StartObjects)
        {
            Atom newAtom = obj.GetComponent<Atom>();
            newAtom.SetAtomTypeOnInit(Atom.AtomType.START);
            // An atom with Count 3 is added three times, which makes it three times as likely to
            // be drawn. Count 0 leaves it out of the pool.
            for (int i=0;i<newAtom.Count;i++)
            {
                AllAtomsMultiplied.Add(newAtom);
            }
        }
        foreach (GameObject obj in EndObjects)
        {
            Atom newAtom = obj.GetComponent<Atom>();
            newAtom.SetAtomTypeOnInit(Atom.AtomType.END);
            for (int i = 0; i < newAtom.Count; i++)
            {
                AllAtomsMultiplied.Add(newAtom);
            }
        }
        foreach (GameObject obj in ConnectorObjects)
        {
            Atom newAtom = obj.GetComponent<Atom>();
            newAtom.SetAtomTypeOnInit(Atom.AtomType.CONNECTOR);
            for (int i = 0; i < newAtom.Count; i++)
            {
                AllAtomsMultiplied.Add(newAtom);
            }
        }
        foreach (GameObject obj in FinisherObjects)
        {
            Atom newAtom = obj.GetComponent<Atom>();
            newAtom.SetAtomTypeOnInit(Atom.AtomType.FINISHER);
            for (int i = 0; i < newAtom.Count; i++)
            {
                AllAtomsMultiplied.Add(newAtom);
            }
        }

        CurrentSentences = new List<Atom>[2];
        CurrentSentences[0] = new List<Atom>();
        CurrentSentences[1] = new List<Atom>();
        CurrentSentencePlurals = new List<bool>[2];
        CurrentSentencePlurals[0] = new List<bool>();
        CurrentSentencePlurals[1] = new List<bool>();
        ValidNextAtomTypes = new List<Atom.AtomType>[2];
        ValidNextAtomTypes[0] = new List<Atom.AtomType>();
        ValidNextAtomTypes[1] = new List<Atom.AtomType>();

        FinishedSentences = new List<List<Atom>>[2];
        FinishedSentences[0] = new List<List<Atom>>();
        FinishedSentences[1] = new List<List<Atom>>();
        CurrentPlayerIndex = -1;

        CurrentSentenceStrings = new string[2];
        CurrentSentenceStrings[0] = string.Empty;
        CurrentSentenceStrings[1] = string.Empty;
        // The UI texts are only touched here when exactly two are assigned.
        if (UISentences != null && UISentences.Length == 2)
        {
            UISentences[0].text = CurrentSentenceStrings[0];
            UISentences[1].text = CurrentSentenceStrings[1];
        }

        CurrentPlayerHands = new List<Atom>[2];
        CurrentPlayerHands[0] = new List<Atom>();
        CurrentPlayerHands[1] = new List<Atom>();
        CurrentCloud = new List<Atom>();
        InitScoreLookupTable();
    }

	public void OnGameBegin()
    {
    }

    public void OnRoundBegin()
    {
        foreach (List<Atom.AtomType> list in ValidNextAtomTypes)
        {
            list.Add(Atom.AtomType.START);
        }
        // Hands and cloud both draw from this copy without replacement, so together they hold no
        // more copies of a card than its Count.
        ThisRoundUnusedAtoms.AddRange(AllAtomsMultiplied);
        // Deals two cards per hand, then a seven-card cloud that holds at least two starts, two
        // ends and one connector when the pool has them.
        GenerateRandomHand(0,2);
        GenerateRandomHand(1,2);
        GenerateRandomCloud(2,2,1,7);
    }

    public void GenerateRandomHand(int playerIndex, int count)
    {
        // Draws count cards without replacement. If the pool runs out, the hand ends up shorter.
        CurrentPlayerHands[playerIndex].Clear();

        for (int i = 0; i < count; i++)
        {
            if (ThisRoundUnusedAtoms.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, ThisRoundUnusedAtoms.Count);
            CurrentPlayerHands[playerIndex].Add(ThisRoundUnusedAtoms[index]);
            ThisRoundUnusedAtoms.RemoveAt(index);
        }

    }

    /// <summary>
    /// Fills the cloud first with the minimum of each type, then with random cards up to count, and
    /// then shuffles it. Each minimum is capped by what the pool holds. The shuffle indexes the
    /// cloud up to the original count, so the pool needs at least count cards left.
    /// </summary>
    void GenerateRandomCloud(int minStarts, int minEnds, int minConnectors, int count)
    {
        // count goes down as the minimums are met, so the original value is kept here for the
        // shuffle.
        int countCopy = count;
        CurrentCloud.Clear();

        List<Atom> starts = new List<Atom>();
        List<Atom> ends = new List<Atom>();
        List<Atom> connectors = new List<Atom>();

        foreach (Atom atom in ThisRoundUnusedAtoms)
        {
            switch(atom.GetAtomType())
            {
                case Atom.AtomType.START:
                    starts.Add(atom);
                    break;
                case Atom.AtomType.END:
                    ends.Add(atom);
                    break;
                case Atom.AtomType.CONNECTOR:
                    connectors.Add(atom);
                    break;
            }
        }

        for (int i = 0; i < minStarts; i++)
        {
            if (starts.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, starts.Count);
            CurrentCloud.Add(starts[index]);
            // Remove drops one occurrence of that atom from the pool, so its other copies stay
            // available.
            ThisRoundUnusedAtoms.Remove(starts[index]);
            starts.RemoveAt(index);
            count--;
        }
        for (int i = 0; i < minEnds; i++)
        {
            if (ends.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, ends.Count);
            CurrentCloud.Add(ends[index]);
            ThisRoundUnusedAtoms.Remove(ends[index]);
            ends.RemoveAt(index);
            count--;
        }
        for (int i = 0; i < minConnectors; i++)
        {
            if (connectors.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, connectors.Count);
            CurrentCloud.Add(connectors[index]);
            ThisRoundUnusedAtoms.Remove(connectors[index]);
            connectors.RemoveAt(index);
            count--;
        }

        // count now holds the slots left after the minimums. Finishers can only enter the cloud in
        // this step.
        for (int i=0;i < count;i++)
        {
            if (ThisRoundUnusedAtoms.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, ThisRoundUnusedAtoms.Count);
            CurrentCloud.Add(ThisRoundUnusedAtoms[index]);
            ThisRoundUnusedAtoms.RemoveAt(index);
        }

        //Knuth Shuffle ftw
        List<int> from = new List<int>();
        List<int> to = new List<int>();

        for (int i = 0; i < countCopy; i++)
        {
            from.Add(i);
        }

        // Builds a random permutation. For 3 cards, drawing 2, then 0, then 1 gives to = [2,0,1],
        // and the cloud becomes cloud[2], cloud[0], cloud[1].
        for (int i=0;i<countCopy;i++)
        {
            int index = UnityEngine.Random.Range(0, from.Count);
            int val = from[index];
            from.RemoveAt(index);
            to.Add(val);
        }

        List<Atom> shuffled = new List<Atom>();
        for (int i = 0; i < countCopy; i++)
        {
            shuffled.Add(CurrentCloud[to[i]]);
        }

        CurrentCloud.Clear();
        CurrentCloud.AddRange(shuffled);
    }

    public void OnRoundEnd()
    {
        for (int i=0;i<=1;i++)
        {
            // GetRange copies the sentence, so clearing the live list below leaves the archived
            // copy intact.
            FinishedSentences[i].Add(CurrentSentences[i].GetRange(0, CurrentSentences[i].Count));
            CurrentSentences[i].Clear();
            CurrentSentencePlurals[i].Clear();
            ValidNextAtomTypes[i].Clear();
            CurrentSentenceStrings[i] = string.Empty;
            UISentences[i].text = CurrentSentenceStrings[i];
        }
        // Emptying the pool lets the next OnRoundBegin refill it from the full multiplied list.
        ThisRoundUnusedAtoms.Clear();
    }

    /// <summary>
    /// Scores one group of starts and ends. A single pair uses its table value. Otherwise every
    /// start-end pair is looked up, the highest counts in full and the rest count half. For
    /// example, starts A and B with end X, where A-X is 6 and B-X is 4, give 6 + 4/2 = 8. Since max
    /// starts at 0, if no pair is above zero the first pair keeps full weight. Empty lists give 0.
    /// </summary>
    private float ComputeScoreForAtoms(List<Atom> starters, List<Atom> enders)
    {
        if (starters.Count == 1 && enders.Count == 1)
        {
            return ScoreLookupTable[starters[0].name][enders[0].name];
        }
        float score=0;
        float max = 0;
        int indexOfMax = 0;
        List<float> pairScores = new List<float>();
        foreach (Atom start in starters)
        {
            foreach (Atom end in enders)
            {
                float cur = ScoreLookupTable[start.name][end.name];
                pairScores.Add(cur);
                if (cur > max)
                {
                    max = cur;
                    indexOfMax = pairScores.Count - 1;
                }
            }
        }
        for (int i = 0; i < pairScores.Count; i++)
        {
            if (i == indexOfMax)
            {
                score += pairScores[i];
            }
            else
            {
                score += pairScores[i] / 2.0f;
            }
        }

        return score;
    }

    /// <summary>
    /// A sentence scores only when its last atom is an end or finisher; otherwise the result is 0.
    /// The groups are scored one by one and the sum is rounded up, so 7.5 becomes 8.
    /// </summary>
    public float ComputeCurrentRoundScoreForPlayer(int playerIndex)
    {
        float score = 0;
        int count = CurrentSentences[playerIndex].Count;
        if (count > 0)
        {
            Atom.AtomType lastType = CurrentSentences[playerIndex][count - 1].GetAtomType();
            if (lastType == Atom.AtomType.END || lastType == Atom.AtomType.FINISHER)
            {
                List<Atom> starters = new List<Atom>();
                List<Atom> enders = new List<Atom>();
                bool possibleChangeOfStarts = false;
                bool isFinisher = false;
                // For example, S1 E1 C S2 E2 splits at S2 into the groups S1-E1 and S2-E2. S1 C S2
                // E1 keeps both starts in one group with E1.
                for (int i = 0; i < CurrentSentences[playerIndex].Count; i++)
                {
                    Atom atom = CurrentSentences[playerIndex][i];
                    switch (atom.GetAtomType())
                    {
                        case Atom.AtomType.START:
                            // A start card after an end card closes the group; its lists are
                            // then cleared, so each group scores only its own cards.
                            if (possibleChangeOfStarts == true)
                            {
                                score += ComputeScoreForAtoms(starters, enders);
                                starters.Clear();
                                enders.Clear();
                                possibleChangeOfStarts = false;
                            }
                            starters.Add(atom);

                            break;
                        case Atom.AtomType.END:
                            enders.Add(atom);
                            possibleChangeOfStarts = true;
                            break;
                        case Atom.AtomType.CONNECTOR:
                            break;
                        // A finisher is always the last atom, since nothing is allowed after it.
                        // It scores the open group plus its own bonus, and isFinisher stops that
                        // group from being scored again below.
                        case Atom.AtomType.FINISHER:
                            score += ComputeScoreForAtoms(starters, enders);
                            score += atom.FinisherScore;
                            isFinisher = true;
                            break;
                    }
                }
                if (isFinisher == false)
                {
                    score += ComputeScoreForAtoms(starters, enders);
                }
            }
        }

        return Mathf.Ceil(score);
    }

	public void OnTurnBegin(int playerIndex)
    {
        CurrentPlayerIndex = playerIndex;
    }

    public void OnTurnEnd(bool pass)
    {
        // On a pass the text is closed according to the sentence's state. An empty sentence is
        // replaced with a fixed line. One not ending in an end or finisher gets a trailing phrase.
        // One ending in an end gets "!". One ending in a finisher is left as it is.
        if (pass)
        {
            int count = CurrentSentences[CurrentPlayerIndex].Count;
            if (count == 0)
            {
                CurrentSentenceStrings[CurrentPlayerIndex] = "Erm... Ekhm?";
            }
            else if (CurrentSentences[CurrentPlayerIndex][count - 1].GetAtomType() != Atom.AtomType.END && CurrentSentences[CurrentPlayerIndex][count - 1].GetAtomType() != Atom.AtomType.FINISHER)
            {
                CurrentSentenceStrings[CurrentPlayerIndex] += "... Eeee... Ouch.";
            }
            else if (CurrentSentences[CurrentPlayerIndex][count - 1].GetAtomType() != Atom.AtomType.FINISHER)
            {
                CurrentSentenceStrings[CurrentPlayerIndex] += "!";
            }
            UISentences[CurrentPlayerIndex].text = CurrentSentenceStrings[CurrentPlayerIndex];
        }
        // This runs with or without a pass, so OnTurnBegin must run again before the next choice.
        CurrentPlayerIndex = -1;
    }

	/// <summary>
	/// The atom is accepted only if its type is allowed next. A finisher returns FORCED_PASS
	/// because no type is allowed after it.
	/// </summary>
	public AtomChoiceResult OnAtomChoosing (Atom chosenAtom)
    {
        if (IsNextAtomValid(chosenAtom))
        {
            OnAtomChosen(chosenAtom);
            return chosenAtom.GetAtomType() == Atom.AtomType.FINISHER ? AtomChoiceResult.FORCED_PASS : AtomChoiceResult.SUCCESS;
        }
        return AtomChoiceResult.FAIL;
    }

    /// <summary>
    /// Updates the allowed types, the display text and the plural flags, then appends the atom.
    /// lastOne is read before the append, so it is the previous atom.
    /// </summary>
    void OnAtomChosen (Atom chosenAtom)
    {
        int count = CurrentSentences[CurrentPlayerIndex].Count;
        Atom lastOne = count>0? CurrentSentences[CurrentPlayerIndex][count-1] : null;
        ValidNextAtomTypes[CurrentPlayerIndex].Clear();
        switch(chosenAtom.GetAtomType())
        {
            case Atom.AtomType.START:
                ValidNextAtomTypes[CurrentPlayerIndex].Add(Atom.AtomType.CONNECTOR);
                ValidNextAtomTypes[CurrentPlayerIndex].Add(Atom.AtomType.END);
                break;
            case Atom.AtomType.END:
                ValidNextAtomTypes[CurrentPlayerIndex].Add(Atom.AtomType.CONNECTOR);
                ValidNextAtomTypes[CurrentPlayerIndex].Add(Atom.AtomType.FINISHER);
                break;
            // A connector is only allowed right after a start or an end, so lastOne is never null
            // here. An end may follow the connector only if the atom before it was an end, as in S
            // E C E.
            case Atom.AtomType.CONNECTOR:
                ValidNextAtomTypes[CurrentPlayerIndex].Add(Atom.AtomType.START);
                if (lastOne.GetAtomType() == Atom.AtomType.END)
                {
                    ValidNextAtomTypes[CurrentPlayerIndex].Add(Atom.AtomType.END);
                }
                break;
            // Nothing is allowed after a finisher.
            case Atom.AtomType.FINISHER:
                break;
        }

        if (chosenAtom.GetAtomType()==Atom.AtomType.FINISHER)
        {
            // A finisher is joined with a comma instead of a space.
            CurrentSentenceStrings[CurrentPlayerIndex] += ", " + chosenAtom.Text;
            CurrentSentencePlurals[CurrentPlayerIndex].Add(false);
        }
        else if (chosenAtom.GetAtomType() == Atom.AtomType.END)
        {
            // Counts starts backward until it reaches an end that has a start after it. The start
            // object named "You" counts twice, and a count above one picks TextPlural. For
            // example, S1 E1 C S2 C S3 followed by E counts S3 and S2, then stops at E1: the count
            // is 2, so the end is plural. For S1 E1 C followed by E, E1 has no start after it, so
            // the walk reaches S1: the count is 1, so the end is singular.
            int multipleStarts = 0;
            for (int i = count -1; i >= 0; i--)
            {
                switch (CurrentSentences[CurrentPlayerIndex][i].GetAtomType())
                {
                    case Atom.AtomType.START:
                        multipleStarts++;
                        if (CurrentSentences[CurrentPlayerIndex][i].name=="You")
                        {
                            multipleStarts++;
                        }
                        break;
                    case Atom.AtomType.END:
                        if (multipleStarts>0)
                        {
                            // Setting i to -1 ends the loop.
                            i=-1;
                        }
                        break;
                    case Atom.AtomType.CONNECTOR:
                        break;
                    case Atom.AtomType.FINISHER:
                        break;
                }
            }
            CurrentSentenceStrings[CurrentPlayerIndex] += " " + (multipleStarts>1? chosenAtom.TextPlural : chosenAtom.Text);

            if (multipleStarts > 1  )
            {
                CurrentSentencePlurals[CurrentPlayerIndex].Add(true);
            }
            else
            {
                CurrentSentencePlurals[CurrentPlayerIndex].Add(false);
            }
        }
        else
        {
            CurrentSentenceStrings[CurrentPlayerIndex] += " " + chosenAtom.Text;
            CurrentSentencePlurals[CurrentPlayerIndex].Add(false);
        }

        UISentences[CurrentPlayerIndex].text = CurrentSentenceStrings[CurrentPlayerIndex];

        // The atom is appended last, because count and lastOne were taken from the list before it.
        CurrentSentences[CurrentPlayerIndex].Add(chosenAtom);
    }

    bool IsNextAtomValid(Atom nextAtom)
    {
        return ValidNextAtomTypes[CurrentPlayerIndex].Contains(nextAtom.GetAtomType());
    }

    public string GetCurrentStringForPlayer(int playerIndex)
    {
        return CurrentSentenceStrings[playerIndex];
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Writes the table as lines: "x", then the start name, then alternating end name and score for
    /// each of its ends. FileMode.Create replaces any earlier file.
    /// </summary>
    public void SaveScoreLookupTable()
    {
        string fileName = Application.dataPath + "/scores.cfg";
        FileStream file = new FileStream(fileName, FileMode.Create);
        StreamWriter writer = new StreamWriter(file);

        foreach (KeyValuePair<string, Dictionary<string, float>> start in ScoreLookupTable)
        {
            writer.WriteLine("x");
            writer.WriteLine(start.Key);
            foreach (KeyValuePair<string,float> end in start.Value )
            {
                writer.WriteLine(end.Key);
                // The value is written with the invariant culture's number format; Load parses it
                // with the same culture.
                writer.WriteLine(end.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        
        writer.Close();
        file.Close();
    }

    /// <summary>
    /// Reads the format that SaveScoreLookupTable writes. If the file can't be opened, the table
    /// stays empty. An "x" line opens a new start, whose name is on the next line; the other lines
    /// alternate end name, then score. For example, x, S1, E1, 5, E2, 3 gives S1 with E1 at 5 and
    /// E2 at 3.
    /// </summary>
    void LoadScoreLookupTable()
    {
        ScoreLookupTable.Clear();
        FileStream file = null;
        try
        {
            file = new FileStream(Application.dataPath + "/scores.cfg", FileMode.Open);
        }
        catch(System.Exception)
        {
            if(file!=null)
            file.Close();
        }
        if (file == null)
        {
            return;
        }
        if (file.CanRead)
        {
            StreamReader reader = new StreamReader(file);
            Dictionary<string, float> endScores = null;
            string endName = null;

            while (reader.Peek() >=0 )
            {
                string line = reader.ReadLine();
                if (line =="x")
                {
                    endScores = new Dictionary<string, float>();
                    line = reader.ReadLine();
                    ScoreLookupTable.Add(line, endScores);
                }
                else
                {
                    if (endName == null)
                    {
                        endName = line;
                    }
                    else
                    {
                        endScores.Add(endName, float.Parse(line, System.Globalization.CultureInfo.InvariantCulture));
                        endName = null;
                    }
                }
            }

            reader.Close();
            file.Close();
        }
    }

    /// <summary>
    /// Loads the saved scores, then adds any missing start or end name with a default of 5, so
    /// every pair of current objects has a score. Entries for names no longer present stay in the
    /// table.
    /// </summary>
    void InitScoreLookupTable()
    {
        ScoreLookupTable = new Dictionary<string, Dictionary<string, float>>();
        LoadScoreLookupTable();
        foreach (GameObject start in StartObjects)
        {
            if (ScoreLookupTable.ContainsKey(start.name) == false)
            {
                ScoreLookupTable.Add(start.name, new Dictionary<string, float>());
            }
            Dictionary<string, float> endScores = ScoreLookupTable[start.name];

            foreach (GameObject end in EndObjects)
            {
                if (endScores.ContainsKey(end.name) == false)
                {
                    endScores.Add(end.name, 5);
                }
            }
        }
    }
}
