/*
 * Declares the tracking calls for a gallery. Besides view, like and comment it adds upload. Every
 * call takes the same five strings: guid, name, theme, recommendationengine and recommendationid.
 */
namespace LEGO.Tracking.Interfaces.Catalogs
{
    public interface IGallery
    {
        void TrackView(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackLike(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackComment(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackUpload(string guid, string name, string theme, string recommendationengine, string recommendationid);
    }
}
