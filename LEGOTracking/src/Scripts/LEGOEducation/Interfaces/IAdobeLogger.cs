/*
 * Logging contract with debug, error and warning levels, plus SetEnabled to toggle it.
 */
namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    public interface IAdobeLogger
    {
        void SetEnabled(bool enabled);
        void Debug(string msg);
        void Error(string err);
        void Warning(string warning);
    }
}
