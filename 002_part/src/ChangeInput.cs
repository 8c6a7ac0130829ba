/*
 * Switches NGUI's global UICamera.allowInput flag, the same flag Airship and the debug scenes set.
 */
using UnityEngine;

public class ChangeInput : MonoBehaviour
{
    public ChangeInput()
    {
    }

    private void EnableInput()
    {
        UICamera.allowInput = true;
    }

    private void DisableInput()
    {
        UICamera.allowInput = false;
    }
}
