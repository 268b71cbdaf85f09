/*
 * Builds an in-game editor for the score table. Start copies the first child of each panel as a
 * row template, replaces the left panel's rows with one button per start object, and selects the
 * first. Selecting a start rebuilds the right panel with one input field per end object, each
 * showing that start-end pair's score. Finishing an edit writes the parsed value back and saves
 * the whole table to disk.
 */
using UnityEngine;
using UnityEngine.UI;

public class AtomEditor : MonoBehaviour {

    public GameObject LeftPanel;
    public GameObject RightPanel;
    private GameObject LeftPrefab;
    private GameObject RightPrefab;

    public AtomManager Atoms;
	// Use this for initialization
	void Start ()
    {
        // The templates are copied before the left panel is emptied, since its first child is the
        // source. The right panel's rows are cleared on the first selection.
        LeftPrefab = Instantiate(LeftPanel.transform.GetChild(0).gameObject);
        RightPrefab = Instantiate(RightPanel.transform.GetChild(0).gameObject);

        for (int i = LeftPanel.transform.childCount-1;i>=0;i--)
        {
            Destroy(LeftPanel.transform.GetChild(i).gameObject);
        }

        foreach (GameObject start in Atoms.StartObjects)
        {
            Atom atom = start.GetComponent<Atom>();
            GameObject newButton = Instantiate(LeftPrefab);
            newButton.transform.parent = LeftPanel.transform;
            newButton.GetComponentInChildren<Text>().text = atom.Text;
            // atom and newButton are declared inside the loop, so each listener keeps its own row.
            newButton.GetComponentInChildren<Button>().onClick.AddListener(() => OnLeftClick(atom, newButton));
        }

        // Selects the first start card on open; this needs at least one entry in StartObjects.
        // The destroyed rows stay children until the end of the frame, so the new rows are the last.
        OnLeftClick(Atoms.StartObjects[0].GetComponent<Atom>(), LeftPanel.transform.GetChild(LeftPanel.transform.childCount - Atoms.StartObjects.Length).gameObject );
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnLeftClick(Atom clickedAtom, GameObject button)
    {
        for (int i = RightPanel.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(RightPanel.transform.GetChild(i).gameObject);
        }

        for (int i = LeftPanel.transform.childCount - 1; i >= 0; i--)
        {
            LeftPanel.transform.GetChild(i).GetComponentInChildren<Text>().fontStyle = FontStyle.Normal;
        }

        button.GetComponentInChildren<Text>().fontStyle = FontStyle.Bold;

        foreach (GameObject end in Atoms.EndObjects)
        {
            Atom atom = end.GetComponent<Atom>();
            GameObject newButton = Instantiate(RightPrefab);
            newButton.transform.parent = RightPanel.transform;
            newButton.GetComponentInChildren<Text>().text = atom.Text;

            InputField field = newButton.GetComponentInChildren<InputField>();
            field.onEndEdit.AddListener((string str) => OnEndEdit(clickedAtom, atom, field));
            // AtomManager gives the table an entry for every start and end pair, so this lookup
            // finds a value.
            field.text = Atoms.ScoreLookupTable[clickedAtom.name][atom.name].ToString();
        }
    }

    void OnEndEdit(Atom startAtom, Atom endAtom, InputField field)
    {
        // Every edit rewrites the whole scores file.
        Atoms.ScoreLookupTable[startAtom.name][endAtom.name] = float.Parse(field.text);
        Atoms.SaveScoreLookupTable();
    }
}
