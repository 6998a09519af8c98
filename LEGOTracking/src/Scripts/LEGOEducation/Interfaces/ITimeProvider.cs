using System;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Used to abstract Time from the library to a managable interface.
    //Allows mocking and replacing the native library time in testing scenarios.
    public interface ITimeProvider {
        DateTime Now();
        /// <summary>
        /// Milliseconds since the Unix epoch, kept apart from the DateTime calls.
        /// </summary>
        long EpochTimeMillis();
        DateTime UtcNow();
    }
}
