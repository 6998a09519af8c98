/*
 * Declares the tracking calls for a character: view, like and comment. Each call takes the same
 * five strings: guid, name, theme, recommendationengine and recommendationid.
 */
namespace LEGO.Tracking.Interfaces.Catalogs
{
    public interface ICharacter
    {
        void TrackView(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackLike(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackComment(string guid, string name, string theme, string recommendationengine, string recommendationid);
    }
}
