/*
 * Declares the tracking calls for a competition. Besides view, like and comment it adds
 * participation. Every call takes the same five strings: guid, name, theme, recommendationengine
 * and recommendationid.
 */
namespace LEGO.Tracking.Interfaces.Catalogs
{
    public interface ICompetition
    {
        void TrackView(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackLike(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackComment(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackParticipation(string guid, string name, string theme, string recommendationengine, string recommendationid);
    }
}
