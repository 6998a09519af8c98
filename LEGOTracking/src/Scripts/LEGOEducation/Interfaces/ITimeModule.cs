namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //handles all time tracking in the library.
    public interface ITimeModule {
        /// <summary>
        /// Pause and unpause should come in pairs, so time spent paused is left out of session
        /// time.
        /// </summary>
        void PauseSessionTime();
        void UnPauseSessionTime();
        /// <summary>
        /// The offset is in minutes, so zones with half-hour offsets keep their full value.
        /// </summary>
        int TimeZoneUTCOffsetInMinutes();
        int CurrentHourOfDay();
        int CurrentDayOfWeek();
        int CurrentMonth();
    }
}
