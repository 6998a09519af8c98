/*
 * Dispatches messages that the embedded web page sends to the app, and answers the page by running
 * JavaScript through the WebViewManager. Handle first drops a message that repeats the last
 * handled type with a timestamp no newer than the last one. It then switches on the message type:
 * most cases check for a required argument and log the message when it is missing, and the rest
 * raise WebViewManager callbacks, drive UI singletons or queue analytics actions. When
 * ActivelyRequestMessages is on, each handled message ends by asking the page for its next
 * message. Static helpers store platform information messages and log message contents.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using UI;
using Managers;
using Model.Project;
using Utils;

namespace Content
{
	public class WebViewMessageHandler
	{
		private WebViewManager webViewManager;
		/// <summary>
		/// Timestamp and type of the last message that passed the duplicate check; only messages
		/// carrying a parsable timestamp argument update them.
		/// </summary>
		private long lastTimestamp = 0;
		private string lastMessageType = "";

		/// <summary>
		/// When true, Handle asks the page for the next message after every message it processes,
		/// so messages are taken one at a time.
		/// </summary>
		public bool ActivelyRequestMessages { get; set; }

		public WebViewMessageHandler(WebViewManager webViewManager)
		{
			ActivelyRequestMessages = false;
			
			this.webViewManager = webViewManager;
		}

		public void Handle(WebViewMessage message)
		{
			LogWebViewMessageInformation(message);
			
			// For processing old messages
			if (message.Args.ContainsKey("timestamp"))
			{
				// Only a timestamp that parses as a long takes part; a missing or non-numeric one
				// lets the message through and leaves the stored state alone. Example: after
				// Language with timestamp 100, another Language with 100 or 99 is dropped, and
				// Language with 101 is handled. NoOp with 50 is handled because its type differs,
				// and it becomes the new reference. A dropped message returns before the
				// next-message request at the end of Handle.
				long timestamp = 0;
				
				// parse timestamp arg as a long
				if (Int64.TryParse(message.Args["timestamp"], out timestamp))
				{
					// check if message timestamp is old AND duplicated
					if (lastTimestamp >= timestamp && message.Type == lastMessageType)
					{
						// WebViewMessage is old, just return
						return;
					}
					
					// WebViewMessage is valid, update state and handle normally.
					lastMessageType = message.Type;
					lastTimestamp = timestamp;
				}
			}

			// Handle cases where message.Type is added in javascript
			switch (message.Type)
			{
				case "NavigateToLobby":
					// Reuses the top bar's GoToLobby group click handler, so the page triggers the
					// same action as that button.
					TopBar.Instance.TopBarGroupInstances[TopBar.TopBarGroups.GoToLobby].OnClick();
					break;

				case "UpdateReturnURL":
					if (!message.Args.ContainsKey("URL"))
					{
						LogWebViewMessageInformation(message);
					}
					else if (webViewManager.OnReturnURLUpdated != null)
					{
						// The WebViewManager callbacks are optional; every case checks for null
						// first, so an unassigned callback does nothing.
						webViewManager.OnReturnURLUpdated(message.Args["URL"]);
					}
					break;

				case "UpdateButtonState":
					// If both EnableButton and DisableButton are present, EnableButton wins and
					// DisableButton is ignored; the argument's value is passed to the callback
					// unchanged.
					if (!message.Args.ContainsKey("EnableButton") && !message.Args.ContainsKey("DisableButton"))
					{
						LogWebViewMessageInformation(message);
					}
					else if (message.Args.ContainsKey("EnableButton"))
					{
						if (webViewManager.OnUpdateApplicationButton != null)
						{
							webViewManager.OnUpdateApplicationButton(true, message.Args["EnableButton"]);
						}
					}
					else if (message.Args.ContainsKey("DisableButton"))
					{
						if (webViewManager.OnUpdateApplicationButton != null)
						{
							webViewManager.OnUpdateApplicationButton(false, message.Args["DisableButton"]);
						}
					}
					break;

				case "ViewLoadingComplete":
					if (webViewManager.OnViewLoaded != null)
					{
						// ViewId is optional; the callback receives null when the page leaves it
						// out.
						string viewId = message.Args.ContainsKey("ViewId") ? message.Args["ViewId"] : null;

						webViewManager.OnViewLoaded(viewId);
					}
					break;

				case "FormatAdorner":
					if (!message.Args.ContainsKey("State"))
					{
						LogWebViewMessageInformation(message);
					}
					else
					{
						// Only the exact value Show shows the adorner; any other State value hides
						// it.
						AdornerManager.Instance.ShowFormatAdorner(message.Args["State"] == "Show");
					}
					break;

				case "UpdateWebViewSize":
					if (!message.Args.ContainsKey("Size"))
					{
						LogWebViewMessageInformation(message);
					}
					else
					{
						if (message.Args["Size"] == "Half")
						{
							webViewManager.CurrentWebViewSize = WebViewManager.WebViewSize.Half;
						}
						else if (message.Args["Size"] == "Full")
						{
							webViewManager.CurrentWebViewSize = WebViewManager.WebViewSize.Full;
						}
					    else if (message.Args["Size"] == "Quarter")
					    {
					        webViewManager.CurrentWebViewSize = WebViewManager.WebViewSize.ThreeQuater;
					    }

                        // Runs for every message that has a Size argument, including unrecognized
                        // values that leave CurrentWebViewSize unchanged, so the view is always
                        // refitted and resize listeners are always notified.
                        webViewManager.WebView.SetInsets(webViewManager.CurrentResolutionInsets);

						if (webViewManager.OnBackgroundResizeMessage != null)
						{
							webViewManager.OnBackgroundResizeMessage();
						}
					}
					break;

				case "ShowMediaPicker":
					if (!message.Args.ContainsKey("Type") || !message.Args.ContainsKey("ElementID"))
					{
						LogWebViewMessageInformation(message);
					}
					else
					{
						string elementId = message.Args["ElementID"];

						// A Type other than Image or Video is ignored without logging.
						if (message.Args["Type"] == "Image")
						{
							CaptureToolPane.Instance.SelectImage(elementId);
						}
						else if (message.Args["Type"] == "Video")
						{
							CaptureToolPane.Instance.SelectVideo(elementId);
						}
					}
                    break;

				case "DeleteMedia":
					if (!message.Args.ContainsKey("Path"))
					{
						LogWebViewMessageInformation(message);
					}
					else
					{
						CaptureToolPane.Instance.RemoveMedia(message.Args["Path"]);
					}
					break;

				case "ContentInteraction":
					if (!message.Args.ContainsKey("InteractionType"))
					{
						LogWebViewMessageInformation(message);
					}
					else
					{
						// Clicked is the only supported interaction; any other value is logged as
						// an error.
						switch (message.Args["InteractionType"])
						{
							case "Clicked":
								if (webViewManager.OnContentClicked != null)
								{
									webViewManager.OnContentClicked();
								}
								break;

							default:
								Debug.LogError("Unsupported InteractionType for " + message.Type);
								break;
						}
					}
					break;

				case "LoadProject":
					// Reads the saved project for the current project ID and URL-decodes the
					// stored string. The result is spliced in as a raw JavaScript argument, not a
					// quoted string, so it has to be a valid JavaScript expression by itself.
					string dataString = PersisterUtilities.LoadProjectFile(PersisterUtilities.GetProjectFilePath(AppManager.Instance.CurrentProjectID)).StudentDocumentationToolProject;
					webViewManager.EvaluatingJavaScript("window.loadProject(" + UnityEngine.WWW.UnEscapeURL(dataString) +")");
					break;

                case "ApplicationDataPath":
                    // The folder path is normalized by PrefixManager, then escaped so it can sit
                    // inside the single quotes of the JavaScript call.
                    string path = WebViewConfigurationController.CurrentConfiguration.PrefixedAbsoluteSDTFolder;
                    path = PrefixManager.NormalizeFileURI(path);
                    webViewManager.EvaluatingJavaScript("window.setSDTPath('" + EscapeJavaScriptString(path) + "')");

                    break;
                case "ProjectDataPath":
                    // This class is not a MonoBehaviour, so the waiting coroutine runs on
                    // AppManager's instance.
                    AppManager.Instance.StartCoroutine(ReplyProjectPathDelayed());
                    break;

                case "CurrentLocationRequest":
                    webViewManager.SendLastGotoMessage();

                    break;

				case "LockedStatus":
					// bool.ToString gives True or False; lowercasing turns that into the
					// JavaScript literal true or false.
					webViewManager.EvaluatingJavaScript("window.setLockedStatus(" + TopBar.Instance.GetSDTLockStatus().ToString().ToLower() + ")");
					break;

				case "Language":
					if(!message.Args.ContainsKey("Request")) {
						LogWebViewMessageInformation(message);
					} else {
						if(message.Args["Request"] == "Current") {
							// Only the Current request is answered; other Request values are
							// ignored.
							webViewManager.SetWebContentLanguage();
						}
					}
					break;

                case "AnalyticStateHelp":
						// Analytics calls are queued on the logger instead of being made here.
						// Arguments read inside a delegate are looked up from the captured message
						// when the queued action runs.
						AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
						{
							AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.HelpPressed(message.Args["Section"]);
						});
					break;

				case "AnalyticStateProjectLibrary":
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("Project Library");
					});
					break;

				case "AnalyticStateModelLibrary":
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("Model Library");
					});
					break;

				case "AnalyticStateProgramLibrary":
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("Program Library");
					});
					break;
				
				case "AnalyticStateSDT":
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("SDT");
					});
					break;

				case "AnalyticOpenProject":
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("Project Library",
						new Dictionary<string, System.Object>() { { "projectName", message.Args["Name"] } }
						);
					});
					break;

				case "AnalyticProjectChangePage":
					int pageNumber = -1;
					// int.TryParse writes 0 when Page is not a number, so in that case the -1
					// starting value becomes 0. The Name argument becomes the key under which the
					// page number is tracked.
					int.TryParse(message.Args["Page"], out pageNumber);
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("Project Library",
						new Dictionary<string, int>()
						{
							{
							message.Args["Name"],
							pageNumber
							}
						});
					});
					break;

				case "AnalyticOpenTeacherAssistant":
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.OpenTeacherAssistant();
					});
					break;

				case "AnalyticPlayProjectVideo":
					// The id is read now, before queuing, unlike the arguments read inside the
					// other delegates.
					string videoID = message.Args["Id"];
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.VideoPlay(videoID);
					});
					break;
				
				case "AnalyticOpenBuildingInstructions":
					int progress = -1;
					int.TryParse(message.Args["Page"], out progress);
					AnalyticsLogger.Instance.AddAdobeLoggerAction(delegate
					{
						AnalyticsLogger.Instance.AdobeLogger.tracker.Navigation.TrackState("Building Instruction",
						new Dictionary<string, int>()
						{
							{"Progress", progress}
						});
					});
					break;

				case "ShowConnectionCenter":
					DialogManager.Instance.DisplayConnectionDialog();
					break;

				case "ShowBlockDragHint": 
					AppManager.Instance.GhostHandAssistantManager.Initialize(message.Args["StartBlock"]);
					break;
				
				case "Export":
					if(!message.Args.ContainsKey("Type")) {
						LogWebViewMessageInformation(message);
					}
					else if(message.Args["Type"] == "Image") {
						// Passing true requests a callback carrying the script's result; the
						// export data is not returned here.
						webViewManager.EvaluatingJavaScript("window.getExportImage()", true);
					}
					else if(message.Args["Type"] == "PDF") {
						webViewManager.EvaluatingJavaScript("window.getExportPDF()", true);
					}
					break;
				
				case "PlayVideo":
					if(!message.Args.ContainsKey("Path")) {
						LogWebViewMessageInformation(message);
					}
					else {
						string videoPath = message.Args["Path"];
						// The web view is hidden while the video plays, and the player gets the
						// same insets so it covers the web view's area. Show is handed to the
						// player as an action, which is how the web view is brought back.
						TopBar.Instance.WebViewManager.Hide(false);
						VideoPlayerController.Instance.PlayVideo(videoPath, webViewManager.CurrentResolutionInsets, new System.Action(TopBar.Instance.WebViewManager.Show));
					}
					break;

				case "NoOp":
					// NOOP
					break;

				default:
					// Unknown types are logged with all their arguments and still reach the
					// next-message request below.
					Debug.LogError("Received Message with unknown method " + message.Type);
					LogWebViewMessageInformation(message);
					break;
			}

			if (ActivelyRequestMessages)
			{
				// Asks the page for its next message; this runs after every case, including
				// malformed and unknown messages.
				webViewManager.EvaluatingJavaScript("requestNextUniWebViewMessage()");
			}
		}

        public IEnumerator ReplyProjectPathDelayed()
        {
            // Polls every quarter second until configuration loading reports completion, so
            // SetProjectPath reads the projects folder from the finished configuration.
            while (!ConfigurationManager.Instance.ConfigurationRequestComplete) {
                yield return new WaitForSeconds(.25f);
            }
            SetProjectPath();
        }

		public void SetConnectedState(bool oneOrMoreHubsConnected)
		{
			// The state is sent as the quoted string 'true' or 'false', not as a JavaScript
			// boolean.
			webViewManager.EvaluatingJavaScript("window.setConnectedState('" + (oneOrMoreHubsConnected == true ? "true" : "false") + "')");
		}

        public void SetProjectPath()
        {
            // Escaped the same way as the application path, so backslashes and quotes in the
            // folder survive inside the single-quoted JavaScript string.
            webViewManager.EvaluatingJavaScript("window.setProjectPath('"+ EscapeJavaScriptString(WebViewConfigurationController.CurrentConfiguration.PrefixedAbsoluteProjectsFolder) +"')");           
        }

		private static string EscapeJavaScriptString(string value)
		{
			if (value == null)
			{
				return value;
			}

			// Backslashes are doubled before quotes are escaped; in the other order, the backslash
			// added before each quote would be doubled as well. Example: C:\a'b becomes C:\\a\'b.
			// Null is returned unchanged.
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		public static void HandlePlatformInfoMessage(WebViewMessage message)
		{
			if (message == null)
			{
				return;
			}

			// Runs only when the PlatformDefines check passes; on other platforms the message is
			// ignored without logging.
			if (Utils.PlatformDefines.IsChromeApp())
			{
				// Each message carries one item: the first key found in this order is stored, and
				// any later keys in the same message are ignored. Values are stored unparsed in
				// static properties.
				if (message.Args.ContainsKey("platformInfo"))
				{
					ChromeAppManager.PlatformInfoBase64Json = message.Args["platformInfo"];
				}
				else if (message.Args.ContainsKey("systemCpu"))
				{
					ChromeAppManager.PlatformInfoCpuBase64Json = message.Args["systemCpu"];
				}
				else if (message.Args.ContainsKey("systemMemory"))
				{
					ChromeAppManager.PlatformInfoMemoryBase64Json = message.Args["systemMemory"];
				}
				else if (message.Args.ContainsKey("language"))
				{
					ChromeAppManager.PlatformInfoLanguageBase64Json = message.Args["language"];
				}
				else
				{
					LogWebViewMessageInformation(message);
				}
			}
		}

		public static void LogWebViewMessageInformation(WebViewMessage message)
		{
			// Handle calls this whenever a required argument is missing, so every argument is
			// written out on its own line for inspection.
			Debug.Log("Logging WebViewMessage for type " + message.Type);

			foreach (KeyValuePair<string, string> argPair in message.Args)
			{
				Debug.Log("    " + message.Type + " :: " + "Arg Key: " + argPair.Key + " with value " + argPair.Value);
			}
		}
	}
}
