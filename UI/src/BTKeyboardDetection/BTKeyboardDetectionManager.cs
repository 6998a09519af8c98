/*
 * Keeps a list of subscribers and passes each detected keyboard character to them in registration
 * order. The public Activate, GetLastDetectedCharacter and BecomeFirstResponder calls forward
 * directly to private underscore-prefixed counterparts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace BTKeyboardDetection
{
    public class BTKeyboardDetectionManager : MonoBehaviour, IBTKeyboardDetectionManager
    {
        /// <summary>
        /// Holds the subscribers in the order they are notified; RegisterDelegate keeps the list
        /// free of duplicates.
        /// </summary>
        private List<IBTKeyboardDetectionManagerDelegate> _delegates = new List<IBTKeyboardDetectionManagerDelegate>();
        
        private void _Activate(bool enable)
        {
        }

        private string _GetLastDetectedCharacter()
        {
            return "";
        }

        private void _BecomeFirstResponder(bool enable)
		{
        }
        
        public void RegisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate)
        {
            // Contains uses equality, so registering the same delegate twice still yields one
            // notification per character.
            if(!_delegates.Contains (keyboardDetectionManagerDelegate)){
				_delegates.Add (keyboardDetectionManagerDelegate);
            }
        }
        
        public void UnregisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate)
        {
            // Removing a delegate that was never registered does nothing, because List.Remove then
            // just returns false.
            _delegates.Remove (keyboardDetectionManagerDelegate);
        }
        
        public void Activate(bool enable)
        {
			_Activate (enable);
        }
        
        public string GetLastDetectedCharacter()
        {
			return _GetLastDetectedCharacter ();
        }
        
        public void BecomeFirstResponder(bool enable)
        {
			_BecomeFirstResponder (enable);
        }

        private void BTKeyboardDetectionManagerStateChanged(string character)
        {
			_delegates.ForEach (keyboardDetectionManagerDelegate => {
				keyboardDetectionManagerDelegate.BTKeyboardCharacterChangeDetected(character);
            });
        }

    }
}
