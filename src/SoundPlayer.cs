using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public AudioClip[] MyAudioClips;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void PlaySoundWithName(string sname)
    {
        AudioClip myAudioClip = null;

        //iterate over all audio clips to find the one with the given name
        foreach (AudioClip c in MyAudioClips)
        {
            // The first clip with a matching name wins, so duplicate names after it are never
            // played.
            if (c.name == sname)
            {
                myAudioClip = c;
                break; //stop iterating, since we found a matching sound
            }
        }

        // If no clip matches the name, nothing plays and no error is raised.
        if (myAudioClip != null)
        {
            GetComponent<AudioSource>().PlayOneShot(myAudioClip);
        }
    }    
}
