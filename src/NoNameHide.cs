/*
 * Shows the name frame only while the name text is non-empty, and toggles it only when its active
 * state disagrees with the text.
 */
using UnityEngine;
using Utage;

public class NoNameHide : MonoBehaviour
{
    public UguiNovelText name;
    public GameObject nameFrame;

    void Start()
    {
        
    }

    void Update()
    {
        if(name)
        {
            if(nameFrame.activeSelf && name.text.Length==0)
                nameFrame.SetActive(false);
            else if (!nameFrame.activeSelf && name.text.Length != 0)
                nameFrame.SetActive(true);
        }
    }
}
