/*
 * Declares the tracking calls for a video: view, like and comment, plus the playback pair play and
 * complete.
 */
namespace LEGO.Tracking.Interfaces.Catalogs
{
    public interface IVideo
    {
        void TrackView(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackLike(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackComment(string guid, string name, string theme, string recommendationengine, string recommendationid);
        /// <summary>
        /// Play and complete take the same five strings as the other calls, so one item can be
        /// followed from start to finish.
        /// </summary>
        void TrackPlay(string guid, string name, string theme, string recommendationengine, string recommendationid);
        void TrackComplete(string guid, string name, string theme, string recommendationengine, string recommendationid);
    }
}
