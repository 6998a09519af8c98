/*
 * Stores the install ID, the launch count, the install date and the launch, session and pause
 * timings through paired put and get calls, and keeps a cache of event URLs.
 */
using System;
using System.Collections.Generic;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    public interface IPersistence
    {
        /// <summary>
        /// The int returned is of the same type as the keys of CachedEvents and the argument of
        /// DeleteEvent.
        /// </summary>
        int PutEventURL(string eventURL);
        void PutAppInstallID(string appInstallID);
        string GetAppInstallID();
        int GetLaunches();
        void IncrementLaunches();
        void PutLastApplicationLaunchTime(DateTime time);
        DateTime GetLastApplicationLaunchTime();
        void PutCurrentSessionTimeInSeconds(int seconds);
        int GetCurrentSessionTimeInSeconds();
        void PutInstallDate(DateTime time);
        DateTime GetInstallDate();
        void PutCurrentPauseTime(int seconds);
        int GetCurrentPauseTimeInSeconds();
        void PutLastPauseTime(DateTime time);
        void PutLastPauseDuration(int seconds);
        int GetLastPauseDurationInSeconds();
        DateTime GetLastPauseTime();
        /// <summary>
        /// Keyed by int; passing one of these keys to DeleteEvent removes that entry.
        /// </summary>
        IDictionary<int, string> CachedEvents();
        void DeleteEvent(int key);
    }
}
