/*
 * Shows or hides the assigned Cup object by switching it active or inactive; only showing it can
 * be called from other scripts.
 */
using UnityEngine;

public class PersonController : MonoBehaviour
{
    /// <summary>
    /// Must be assigned, because both methods use it without checking.
    /// </summary>
    public GameObject Cup;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void HideCup()
    {
        Cup.SetActive(false);
    }

    public void ShowCup()
    {
        Cup.SetActive(true);
    }
}
