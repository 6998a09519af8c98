/*
 * Declares the tracking calls for a poll. Besides view, like and comment it adds answer. Every
 * call takes the same five strings: guid, name, theme, recommendationengine and recommendationid.
 */
namespace LEGO.Tracking.Interfaces.Catalogs
{
    public interface IPoll
    {
        void TrackView(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackLike(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackComment(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackAnswer(string guid, string name, string theme, string recommendationengine, string recommendationid);
    }
}
