/*
 * Lazily created singleton whose CreateActivity returns null for any object, so
 * BackgroundActivityPanel always destroys itself in Awake.
 */
using UnityEngine;

public class FactoryBackgroundActivity
{
    private static FactoryBackgroundActivity instance;
    public static FactoryBackgroundActivity Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FactoryBackgroundActivity();
            }

            return instance;
        }
    }

    public IBackgroundActivity CreateActivity(GameObject attachTo)
    {
        return null;
    }

}
