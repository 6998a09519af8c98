/*
 * Plays a video at a path within insets, with completion and error callbacks, an extension check
 * and cleanup.
 */
using System;

public interface IVideoPlayer
{
    bool SupportsExtension(string extensionWithDot);
    bool PlayVideoAtPath(string path, WebViewInsets insideInsets, Action onCompletion, Action OnError);
    void CleanupAfterPlayback();
    bool IsCurrentlyPlaying();
}
