/*
 * After each TextLocalizer update, appends a space and AppManager's version to the displayed text;
 * when TextLocalizer has just rewritten the text, the version appears once.
 */
using UnityEngine;
using Managers;
using Utils;
using UnityEngine.UI;

public class TextVersionAppender : MonoBehaviour
{
    public TextLocalizer TextLocalizer;

    private void Awake()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText += AppendVersion;
        }
    }

    public void AppendVersion()
    {
        if (TextLocalizer && TextLocalizer.Text)
        {
            Text text = TextLocalizer.Text;
            text.text = text.text + " " + AppManager.Instance.Version;
        }
       
    }

    private void OnDestroy()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText -= AppendVersion;
        }
    }
}
