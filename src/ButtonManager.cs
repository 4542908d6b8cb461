using UnityEngine;

public class ButtonManager : MonoBehaviour
{
    // The shop's preview turns as the chosen weapon's icon.
    public void UpdateRotateKnife(Transform icon, Transform preview)
    {
        preview.localEulerAngles = icon.localEulerAngles;
    }
}
