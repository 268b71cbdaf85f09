using UnityEngine;

/// <summary>
/// Links a scene object to the Atom it shows.
/// </summary>
public class AtomHolder : MonoBehaviour {

    public Atom Atom;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
