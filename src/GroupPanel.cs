/*
 * Each openPanel call flips isOpen and shows or hides groupPanel to match it.
 */
using UnityEngine;

public class GroupPanel : MonoBehaviour
{
    public GameObject groupPanel;
    public bool isOpen;
    
    public void openPanel()
    {
        if (isOpen == false)
        {
            isOpen = !isOpen;
            groupPanel.SetActive(true);
        }
        else
        {
            isOpen = !isOpen;
            groupPanel.SetActive(false);
        }
        
    }
}
