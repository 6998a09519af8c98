// The objects that running a program shows: the display pane (label, picture, resize button) with
// its pictures at full size, and the stop button that pulses while something runs.
using System;
using System.Linq;
using Content;
using Messaging;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace Start
{
	public static partial class Scene
	{
		static partial void BuildRunArea(GameObject canvas)
		{
			// The picture set (Scene.Canvas.cs) at full size for the pane.
			foreach (Sprite picture in canvas.transform.parent.gameObject.GetComponentInChildren<DisplayPaneSpriteManager>(true).sprites)
			{
				FrameLoop.RegisterResource("DisplayPaneImages/" + picture.name, Placeholders.BlankSprite(picture.name, 512));
			}

			var pane = Add<DisplayPane>(canvas, "DisplayPane");
			Place(pane.gameObject, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), Vector2.zero);
			pane.DisplayBorderImage = pane.gameObject.AddComponent<Image>();
			pane.DisplayRectTransform = (RectTransform)pane.transform;
			pane.InnerBorderRecttransform = (RectTransform)Child(pane.gameObject, "InnerBorder").transform;
			Place(pane.InnerBorderRecttransform.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), new Vector2(-10f, -10f));
			pane.BackgroundImage = Child(pane.InnerBorderRecttransform.gameObject, "DisplayPicture", typeof(Image)).GetComponent<Image>();
			pane.DisplayImageRectTransform = (RectTransform)pane.BackgroundImage.transform;
			Place(pane.BackgroundImage.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			pane.Label = Child(pane.InnerBorderRecttransform.gameObject, "DisplayLabel", typeof(Text)).GetComponent<Text>();
			Place(pane.Label.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			pane.ResizeButton = Child(pane.gameObject, "DisplayResizeButton", typeof(Button)).GetComponent<Button>();
			Place(pane.ResizeButton.gameObject, Vector2.one, Vector2.one, Vector2.one, new Vector2(40f, 40f));
			pane.ResizeButton.onClick.AddListener(pane.OnToggle);
			pane.EnlargeNormal = Placeholders.BlankSprite("DisplayLarger");
			pane.SmallerNormal = Placeholders.BlankSprite("DisplaySmaller");

			// The stop button at the top right, under the top bar; its highlight pulses over it.
			var stop = canvas.GetComponentInChildren<StopExecutionButton>(true);
			Place(stop.gameObject, Vector2.one, Vector2.one, Vector2.one, new Vector2(80f, 80f));
			((RectTransform)stop.transform).anchoredPosition = new Vector2(-10f, -96f);
			stop.ImageNormalStopButton = stop.gameObject.AddComponent<Image>();
			stop.ButtonStop = stop.gameObject.AddComponent<Button>();
			stop.ButtonStop.targetGraphic = stop.ImageNormalStopButton;
			stop.ImageHighlightStopButton = Child(stop.gameObject, "StopHighlight", typeof(Image)).GetComponent<Image>();
			Place(stop.ImageHighlightStopButton.gameObject, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero);
			stop.ButtonStop.onClick.AddListener(stop.StopExecution);
			// Its highlight, and a waiting block, pulse once a second.
			stop.ExecutionCurve = new AnimationCurve(new Keyframe { time = 0f, value = 0f }, new Keyframe { time = 0.5f, value = 1f }, new Keyframe { time = 1f, value = 0f });
			prefabs["InstructionBlockView"].GetComponent<InstructionBlockView>().ExecutionCurve = stop.ExecutionCurve;
			prefabs["LoopInstructionBlockView"].GetComponent<InstructionBlockView>().ExecutionCurve = stop.ExecutionCurve;

			// The LAN messages' broadcast stays on this machine unless the setting names another address.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LAN_BROADCAST_ADDRESS")))
			{
				Environment.SetEnvironmentVariable("LAN_BROADCAST_ADDRESS", "127.255.255.255");
			}

			// What the user sees when the last block of every strip has ended.
			NotificationCenter.Instance.ProgramDidStopRunning += (sender, e) => Debug.Log("[Start] program stopped");
		}
	}
}
