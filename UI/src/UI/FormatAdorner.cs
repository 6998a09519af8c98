/*
 * Drives a bar of text-format toggle buttons whose states mirror a web view. Init hooks a
 * pointer-click trigger onto each child of Content and records its Image by name. A click
 * highlights the button within its group and sends its name to the page through JavaScript, and
 * updates raised by the WebViewManager recolor the same way. Buttons are grouped by the name
 * prefixes textsize, textalign and textcolor, with one dark button per group.
 */
using System.Collections.Generic;
using Content;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class FormatAdorner : InputPanel
    {
        private Image background;
        public Transform Content;

        private Dictionary<string, Image> topBarButtons = new Dictionary<string, Image>();

        public void Init()
        {
            // Keeps the panel open when the pointer clicks elsewhere, overriding the InputPanel
            // default of true.
            CloseOnMouseClickOutside = false;
            background = GetComponent<Image>();
            background.color = Consts.LightGrayColor;

            foreach (Transform child in Content)
            {
                AddClickListener(child.gameObject);
            }
            // Sets the starting state of small size, left alignment and black color; a name not
            // present among the children leaves its whole group light.
            AlignButtonStates("textsizesmall");
            AlignButtonStates("textalignleft");
            AlignButtonStates("textcolorblack");
        }

        public void Start()
        {
            TopBar.Instance.WebViewManager.OnUpdateApplicationButton += OnButtonUpdate;
        }

        private void AddClickListener(GameObject child)
        {
            EventTrigger trigger = child.AddComponent<EventTrigger>();
            var eventTrigger = new EventTrigger.TriggerEvent();
            eventTrigger.AddListener(ButtonClicked);
            var entry = new EventTrigger.Entry();
            entry.callback = eventTrigger;
            entry.eventID = EventTriggerType.PointerClick;
            // Replacing the triggers list leaves the click entry as this trigger's only entry.
            trigger.triggers = new List<EventTrigger.Entry>();
            trigger.triggers.Add(entry);
            var background = child.GetComponent<Image>();
            background.color = Consts.LightGrayColor;
            // Dictionary.Add throws on a duplicate key, so the children of Content must have
            // distinct names.
            topBarButtons.Add(child.name, background);
        }

        public void ButtonClicked(BaseEventData buttonSelected)
        {
            var pointerEventData = buttonSelected as PointerEventData;
            // pointerEnter is the object under the pointer. Clicks that land on a nested child
            // are walked up to the button directly under Content.
            var clicked = pointerEventData.pointerEnter.transform;
            while (clicked.parent != null && clicked.parent != Content)
            {
                clicked = clicked.parent;
            }
            AlignButtonStates(clicked.name);

            // The page receives the button name as a string literal, e.g.
            // window.unityEmitMessage('textalignleft').
            TopBar.Instance.WebViewManager.EvaluatingJavaScript("window.unityEmitMessage('" + clicked.name + "')", false);
        }

        public void OnButtonUpdate(bool enable, string buttonName)
        {
            // Only the name is used; the enable flag does not affect the coloring.
            AlignButtonStates(buttonName);
        }

        private void AlignButtonStates(string buttonName)
        {
            // Recolors only the group the name belongs to, darkening the exact match and
            // lightening its siblings; "textalignright" darkens that button and lightens
            // textalignleft, leaving size and color buttons untouched. Names with none of the
            // three prefixes change nothing.
            if (buttonName.StartsWith("textsize"))
            {
                foreach (var button in topBarButtons)
                {
                    if (button.Key.StartsWith("textsize"))
                    {
                        button.Value.color = button.Key == buttonName ? Consts.DarkGrayColor : Consts.LightGrayColor;
                    }
                }
            }
            else if (buttonName.StartsWith("textalign"))
            {
                foreach (var button in topBarButtons)
                {
                    if (button.Key.StartsWith("textalign"))
                    {
                        button.Value.color = button.Key == buttonName ? Consts.DarkGrayColor : Consts.LightGrayColor;
                    }
                }
            }
            else if (buttonName.StartsWith("textcolor"))
            {
                foreach (var button in topBarButtons)
                {
                    if (button.Key.StartsWith("textcolor"))
                    {
                        button.Value.color = button.Key == buttonName ? Consts.DarkGrayColor : Consts.LightGrayColor;
                    }
                }
            }
        }

        public override void ShowPanel(Views.ParameterBlockView parameterView)
        {
            // Shown only while the web view is open on the student documentation tool; otherwise
            // base ShowPanel never runs, so no slide-in and no parameter binding happen.
            if (TopBar.Instance.WebViewManager.IsShowing && TopBar.Instance.CurrentActiveSelection == TopBar.TopBarGroups.StudentDocumentationTool)
            {
                Debug.Log("Format Adorner Show");
                base.ShowPanel(parameterView);
            }
        }

        public override bool HidePanel()
        {
            Debug.Log("Format Adorner Hide");
            return base.HidePanel();
        }
    }
}
