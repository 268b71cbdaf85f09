/*
 * Holds one card's text, plural text, copy count, finisher bonus and audio clips; its type is set
 * once by SetAtomTypeOnInit and read through GetAtomType.
 */
using UnityEngine;

public class Atom : MonoBehaviour {

    public enum AtomType {
        START,
        END,
        CONNECTOR,
        FINISHER
    }
    public string Text;
    public string TextPlural;
    public int Count = 1;
    public float FinisherScore;
    public AudioClip[] Clips = new AudioClip[2];
    public AudioClip[] ClipsPlurals = new AudioClip[2];

    private AtomType Type;

    // Use this for initialization
    public void SetAtomTypeOnInit (AtomType type)
    {
        Type = type;
        // Empty plural text and empty plural clip slots fall back to the singular ones, so the
        // plural fields can be read without checks.
        if (TextPlural == string.Empty)
        {
            TextPlural = Text;
        }
        if (ClipsPlurals[0] == null)
        {
            ClipsPlurals[0] = Clips[0];
        }
        if (ClipsPlurals[1] == null)
        {
            ClipsPlurals[1] = Clips[1];
        }
    }

    public AtomType GetAtomType()
    {
        return Type;
    }
}
