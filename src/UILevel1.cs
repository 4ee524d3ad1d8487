/*
 * Ends the running application; the editor ignores Application.Quit.
 */
using UnityEngine;

public class UILevel1 : MonoBehaviour
{
    public void ProgrammBeenden()
    {        
        Application.Quit();
    }
}
