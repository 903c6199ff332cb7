/*
 * Switches between two camera objects by integer choice, so exactly one is active after a valid
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIHandler : MonoBehaviour
{
    public Text m_Text;
    Dropdown m_Dropdown;

    public GameObject cam1;
    public GameObject cam2;
    

    /// <summary>
    /// Any value other than 0 or 1 leaves both cameras unchanged.
    /// </summary>
    public void CameraView(int change)
    {
        if (change == 0)
        {
            cam1.SetActive(true);
            cam2.SetActive(false);
        }
        else if(change == 1)
        {
            cam1.SetActive(false);
            cam2.SetActive(true);
        }
    }

}
