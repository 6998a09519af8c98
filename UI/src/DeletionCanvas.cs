/*
 * Publishes the last instance to run Start through a static Instance field.
 */
using UnityEngine;

public class DeletionCanvas : MonoBehaviour
{
    public static DeletionCanvas Instance;

    private void Start()
    {
        Instance = this;
    }
}
