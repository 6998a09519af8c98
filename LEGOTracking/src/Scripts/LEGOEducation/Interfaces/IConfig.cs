namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Provides a way to feed parameters to the library
    public interface IConfig {
        string AppID { get; }
        string BaseURL { get; }
        string OnlineCheckURL { get; }
        /// <summary>
        /// Upper limit on how many events are kept in the offline cache.
        /// </summary>
        int MaxCachedEvents { get; }
        int SecondsToWaitForOnlineCheck { get; }
        /// <summary>
        /// Lifecycle timeout, given in seconds.
        /// </summary>
        int LifecycleTimeOutInSeconds { get; }
    }

}
