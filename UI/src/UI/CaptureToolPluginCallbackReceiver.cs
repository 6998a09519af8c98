/*
 * Receives capture and media-picker callbacks and forwards each one to the matching handler on
 * CaptureToolPane.Instance. Callbacks arrive either as direct method calls or as MessageItem
 * entries in the public MessageQueue, which Update drains one entry per frame. Instance is set in
 * Awake, so callers must not use it before this component has awoken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using System.Linq;

namespace UI
{
    /// <summary>
    /// 
    /// Receives Callbacks from the native capture android plugin
    /// 
    /// </summary>
    public class CaptureToolPluginCallbackReceiver : MonoBehaviour
    {
        /// <summary>
        /// A queued callback, holding the method name that Update matches and an optional string
        /// argument.
        /// </summary>
        public struct MessageItem
        {
            public string Method;
            public string Parameter;

            public MessageItem(string method, string parameter)
            {
                this.Method = method;
                this.Parameter = parameter;
            }
        }

       /// <summary>
       /// Anything can enqueue here; Update handles only five method names and drops any other
       /// entry without acting on it.
       /// </summary>
       public Queue<MessageItem> MessageQueue = new Queue < MessageItem>();

        
        private static CaptureToolPluginCallbackReceiver instance;
        public static CaptureToolPluginCallbackReceiver Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            // Gives the object a fixed name, so anything that looks it up by name finds it
            // whatever it was called in the scene.
            this.gameObject.name = "CaptureToolPluginCallbackReceiver";
            instance = this;
        }

        public void OnPreviewStarted()
        {
            UnityEngine.Debug.Log("OnPreviewStarted callback");
            CaptureToolPane.Instance.OnPreviewStarted();
        }

        public void OnImageRecorded(string path)
        {
            CaptureToolPane.Instance.OnImageRecorded(path);
        }
        
        public void OnImageCancelled()
        {
            CaptureToolPane.Instance.OnImageCancelled();
        }

        /// <summary>
        /// An empty path is treated as a cancelled recording rather than a start. A null path is
        /// not equal to "" and is forwarded as a start.
        /// </summary>
        public void OnVideoRecordingStart(string path)
        {
            if (path != "")
            {
                CaptureToolPane.Instance.OnVideoRecordingStart(path);
            }
            else
            {
                CaptureToolPane.Instance.OnVideoCancelled();
            }
           
        }
        
        public void OnVideoRecordingEnd(string path)
        {
            CaptureToolPane.Instance.OnVideoRecordingEnd(path);
        }

        public void OnVideoCancelled()
        {
            CaptureToolPane.Instance.OnVideoCancelled();            
        }

        public void OnCaptureError()
        {
            CaptureToolPane.Instance.OnCaptureSessionError();
        }

        //MEDIA PICKER CALLBACKS
        public void OnMediaPickerCancel(string unused)
        {
            CaptureToolPane.Instance.OnMediaPickerAbortFail();
        }

        public void OnImageSelectedFromPicker(string path)
        {
            CaptureToolPane.Instance.OnImageSelectedFromPicker(path, false);
        }

        public void OnVideoSelectedFromPicker(string path)
        {
            CaptureToolPane.Instance.OnVideoSelectedFromPicker(path);            

        }

        void Update()
        {
          
            // At most one message is handled per frame, so a burst of N callbacks takes N frames
            // to reach CaptureToolPane.
            if (MessageQueue.Count > 0 )
            {              
                MessageItem msg = MessageQueue.Dequeue();
                switch (msg.Method)
                {
                    case "OnPreviewStarted":
                        OnPreviewStarted();
                        break;
                        case "OnImageRecorded":
                        OnImageRecorded(msg.Parameter);
                        break;
                    case "OnVideoRecordingStart":
                        OnVideoRecordingStart(msg.Parameter);
                        break;
                    case "OnVideoRecordingEnd":
                        OnVideoRecordingEnd(msg.Parameter);
                        break;
                    // The queued name "OnCaptureSessionError" maps to OnCaptureError. Picker and
                    // cancel callbacks have no case here and run only when called directly.
                    case "OnCaptureSessionError":
                        OnCaptureError();
                        break;                    
                    default:
                        break;
                }
            }            
            

        }
    }
}
