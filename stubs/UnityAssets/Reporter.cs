// Stand-in for the outside in-game log viewer asset (Reporter), which ReporterGUI draws each OnGUI.
// There is no renderer here, so there is nothing to draw.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
