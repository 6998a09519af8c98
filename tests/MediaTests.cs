/*
 * Tests the app's media handling: camera capture, pictures picked from a file, sounds the user
 * records, the sound level, and video played for the web page. MediaApp starts one app whose home
 * holds a picture and a video file, makes the file dialog answer with that picture, and opens a
 * new project. Every MediaTests test then works inside that one shared project. The tests check
 * the screen and also the files under the home's Pictures folder and in the project's data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>One started app with a new project open; the media picker's dialog answers with a
    /// picture in the home folder.</summary>
    public sealed class MediaApp : IDisposable
    {
        public readonly AppRun App;
        /// <summary>
        /// The picture given to the app, read back to compare with the copy the project receives.
        /// </summary>
        public string Picture => Path.Combine(App.Home, "picture.png");

        public MediaApp()
        {
            App = new AppRun(a =>
            {
                // Runs while AppRun prepares the app: the file dialog is made to answer with the
                // picture's path, and the picture and an empty clip.mp4 are written into the new
                // home.
                a.Environment["FILE_DIALOG_ANSWER"] = Path.Combine(a.Home, "picture.png");
                File.WriteAllBytes(Path.Combine(a.Home, "picture.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
                File.WriteAllText(Path.Combine(a.Home, "clip.mp4"), "");
            });
            // The new project's data folder is where later tests expect picked and recorded media
            // to land.
            App.ReachLobby();
            App.Click("NewProject");
            App.WaitForState("mode=Programming");
        }

        public void Dispose() => App.Dispose();
    }

    [Collection("SdkHost")]
    public class MediaTests : IClassFixture<MediaApp>
    {
        readonly AppRun app;
        readonly MediaApp media;

        public MediaTests(MediaApp media) { this.media = media; app = media.App; }

        /// <summary>
        /// The first screen line under the address whose object is named name, matched as " name
        /// @"; First throws if there is none.
        /// </summary>
        string Line(string address, string name) => app.Screen(address).First(l => l.Contains(" " + name + " @"));

        /// <summary>
        /// Files in the capture folder under the home's Pictures; Directory.GetFiles throws if that
        /// folder does not exist yet.
        /// </summary>
        string[] MediaFiles(string pattern) => Directory.GetFiles(Path.Combine(app.Home, "Pictures", "WeDo"), pattern);

        [Fact]
        public void CaptureToolTakesPhotosVideosAndTheCanvasThroughItsButtons()
        {
            // Created up front so the files can be counted before the first capture.
            Directory.CreateDirectory(Path.Combine(app.Home, "Pictures", "WeDo"));
            int photos = MediaFiles("*.jpg").Length;
            app.Click("CaptureTopBarGroup");
            app.Click("ButtonCapture");
            // A photo must add exactly one jpg; the preview gets a texture only after a short
            // wait.
            app.WaitFor("Captured Photo");
            Assert.Equal(photos + 1, MediaFiles("*.jpg").Length);
            Thread.Sleep(1500);
            Assert.Contains("texture=", Line("LastPreviewFrame", "LastPreview"));

            // The second mode records video. While recording, a timer under ten seconds is shown,
            // and stopping adds an mp4.
            app.Click("CaptureToolMode1");
            Thread.Sleep(3000);
            app.Click("ButtonCapture");
            Thread.Sleep(3200);
            Assert.Contains("text=\"00 : 0", Line("CaptureToolPane", "VideoRecordingText"));
            app.Click("ButtonCapture");
            app.WaitFor("Captured Video");
            // Single fails unless the folder holds exactly one mp4.
            string video = Path.GetFileName(MediaFiles("*.mp4").Single());
            Thread.Sleep(3200);
            app.Click("LastPreview");
            // Tapping the preview must hand the video's file name to the page; the dialog it opens
            // is then closed.
            Assert.Contains(video, app.WaitFor("window.setVideo("));
            app.Click("BaseDialogPanel(Clone)");

            // The third mode captures the canvas as one more jpg, polled up to 20 times at 250 ms.
            app.Click("CaptureToolMode2");
            Thread.Sleep(3200);
            photos = MediaFiles("*.jpg").Length;
            app.Click("ButtonCapture");
            for (int i = 0; i < 20 && MediaFiles("*.jpg").Length == photos; i++) Thread.Sleep(250);
            Assert.Equal(photos + 1, MediaFiles("*.jpg").Length);

            // Closed, the tab has ended the camera's session: a photo asked for now is not taken.
            app.Click("CaptureTopBarGroup");
            Thread.Sleep(500);
            photos = MediaFiles("*.jpg").Length;
            // The capture command still reaches the app, yet the photo count must not change.
            app.Do("capture photo", "[Start] capture photo");
            Thread.Sleep(1000);
            Assert.Equal(photos, MediaFiles("*.jpg").Length);
        }

        [Fact]
        public void MediaPickedFromAFileIsCopiedIntoTheProjectAndDeletedFromThePage()
        {
            // Sends the page's media-picker message for element e1; the dialog answers with the
            // picture.
            app.Send("js window.external.notify('UnityMessage:ShowMediaPicker?Type=Image&ElementID=e1')");
            string told = app.WaitFor("unityEmitMessage('imagePath'");
            // The reply has the form unityEmitMessage('imagePath','NAME','0','e1'); splitting it
            // on quotes puts NAME at index 3.
            string name = told.Split('\'')[3];
            string copy = Path.Combine(app.ProjectsDir, Directory.GetDirectories(app.ProjectsDir).Single(), name);
            Assert.EndsWith("','0','e1')", told);
            // The copy in the project's single data folder must match the picture byte for byte.
            Assert.Equal(File.ReadAllBytes(media.Picture), File.ReadAllBytes(copy));

            // Deleting by the same name must remove the copy within half a second.
            app.Send("js window.external.notify('UnityMessage:DeleteMedia?Path=" + name + "')");
            app.WaitFor("DeleteMedia :: Arg Key: Path");
            Thread.Sleep(500);
            Assert.False(File.Exists(copy));
        }

        [Fact]
        public void AUserSoundIsRecordedTrimmedPlayedSavedWithTheProjectAndDeleted()
        {
            // Drops a sound block on the canvas and opens its number input's picker to add a user
            // sound.
            app.Do("drag PlaySound to 600,700", "[Start] dragged: ");
            Thread.Sleep(500);
            app.Click("\"NumberInput PBV\"");
            app.Click("AddUserSoundButton");
            app.Click("AudioRecordingDialog(Clone)/Record");
            // Records for 6.5 seconds; after that the waveform must have a texture.
            Thread.Sleep(6500);
            var dialog = app.Screen("AudioRecordingDialog(Clone)");
            Assert.Contains(dialog, l => l.Contains(" WaveformDisplay @") && l.Contains("texture="));
            // Each trim thumb is dragged 70 pixels inwards; the slider values read back are 1.2
            // and -4.8.
            app.Do("drag SliderLeftImage by 70,0", "[Start] dragged: ");
            app.Do("drag SliderRightImage by -70,0", "[Start] dragged: ");
            Assert.Contains("slider=1.2", Line("AudioRecordingDialog(Clone)", "SliderLeft"));
            Assert.Contains("slider=-4.8", Line("AudioRecordingDialog(Clone)", "SliderRight"));
            // Playing the trimmed sound turns its button into a stop button.
            app.Click("AudioRecordingDialog(Clone)/Playback");
            Assert.Contains("sprite=Stop", Line("AudioRecordingDialog(Clone)", "Playback"));

            // A tap away closes the dialog. The new sound, A, then plays from its own button in
            // the picker and becomes the block's input.
            app.Do("tap 100,100", "[Start] tapped: ");
            Thread.Sleep(1500);
            app.Click("A/PlaybackContentButton");
            Assert.Contains("sprite=Stop", Line("A", "PlaybackContentButton"));
            Assert.Contains("[Start] strip PlaySound(NumberInput=A)", app.Screen("ProgrammingCanvas"));

            app.Do("tap 100,1000", "[Start] tapped: ");
            // Going home saves the project, which must write the clip's file into its data folder.
            app.Click("HomeTopbarGroup");
            app.WaitForState("mode=Lobby");
            string data = Directory.GetDirectories(app.ProjectsDir).Single();
            Assert.True(File.Exists(Path.Combine(data, "UserClip_00.clipdata")));
            // Reopening the project and deleting A from its edit dialog, with the delete
            // confirmed, must remove the clip file.
            app.Click("LobbyProject(Clone)");
            app.WaitForState("mode=Programming");
            Thread.Sleep(1000);
            app.Click("\"NumberInput PBV\"");
            app.Click("A/EditContentButton");
            app.Click("AudioRecordingDialog(Clone)/Delete");
            app.Click("DeletePrompt/DeleteConfirm");
            Thread.Sleep(500);
            Assert.False(File.Exists(Path.Combine(data, "UserClip_00.clipdata")));
            // A last tap away closes the picker.
            app.Do("tap 100,1000", "[Start] tapped: ");
        }

        [Fact]
        public void TheSoundLevelShowsWhileASoundSensorIsOnTheCanvas()
        {
            // With a sound sensor on the canvas, the audio panel's level must read 0.
            app.Do("drag SoundSensorInput to 900,400", "[Start] dragged: ");
            Thread.Sleep(1000);
            Assert.Contains("text=\"0\"", Line("AudioPanel", "Volume"));
        }

        [Fact]
        public void AVideoFromThePagePlaysOverTheWebViewPausesAndCloses()
        {
            // The library tab shows the web view, and shown=True reports it as visible.
            app.Click("LibraryTopBarGroup");
            app.WaitForState("shown=True");
            // A video that fails to play gives the page back.
            app.Send("js window.external.notify('UnityMessage:PlayVideo?Path=" + Path.Combine(app.Home, "missing.mp4") + "')");
            app.WaitFor("errorReceived");
            app.WaitForState("shown=True");
            // A two-second pause separates the failed video from the next one.
            Thread.Sleep(2000);
            // clip.mp4 exists, so loading starts and the web view is hidden under the player.
            app.Send("js window.external.notify('UnityMessage:PlayVideo?Path=" + Path.Combine(app.Home, "clip.mp4") + "')");
            app.WaitFor("Unity Native VideoPlayer Loading");
            app.WaitForState("shown=False");
            // The stand-in's video lasts a second; at its end the player waits to be played again.
            Thread.Sleep(1500);
            Assert.Contains("sprite=Playback", Line("VideoPlayerController", "PlayStopButton"));
            // Play and stop each switch the button between the Stop and Playback sprites within
            // 100 ms.
            app.Click("PlayStopButton");
            Thread.Sleep(100);
            Assert.Contains("sprite=Stop", Line("VideoPlayerController", "PlayStopButton"));
            app.Click("PlayStopButton");
            Thread.Sleep(100);
            Assert.Contains("sprite=Playback", Line("VideoPlayerController", "PlayStopButton"));
            // The player is clicked before its close button; closing must give the web view back,
            // and the library tab then hides it again.
            app.Click("VideoPlayerController");
            app.Click("CloseButton");
            app.WaitForState("shown=True");
            app.Click("LibraryTopBarGroup");
            app.WaitForState("shown=False");
        }
    }
}
