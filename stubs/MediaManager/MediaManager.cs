// Stand-in for Plugin.MediaManager and Plugin.MediaManager.Forms (not served): a plain player that
// holds what it plays and its state and writes a line on play, pause and stop. Nothing decodes video
// here, so a frame is blank; a file that is not an MP4 container is refused as the real extractor
// fails on it.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        public static MediaPlayer Current { get; } = new MediaPlayer();
    }

    /// <summary>
    /// Only three states in this stub; the plugin's MediaPlayerState also has Loading, Buffering
    /// and Failed, so a player here goes straight from one of these to another.
    /// </summary>
    public enum MediaPlayerState { Stopped, Playing, Paused }

    public class MediaItem
    {
        public string MediaUri { get; set; }
    }

    public class NotificationManager
    {
        public bool Enabled { get; set; } = true;
        public bool ShowNavigationControls { get; set; } = true;
        public bool ShowPlayPauseControls { get; set; } = true;
    }

    public class MediaExtractor
    {
        /// <summary>Refuses a file with no "ftyp" box at byte 4.</summary>
        public Task<MediaItem> CreateMediaItem(FileInfo file)
        {
            var head = new byte[8];
            using (var stream = file.OpenRead())
                stream.Read(head, 0, head.Length);
            if (Encoding.ASCII.GetString(head, 4, 4) != "ftyp")
                throw new InvalidDataException(file.Name + " is not an MP4 container");
            return Task.FromResult(new MediaItem { MediaUri = file.FullName });
        }

        public Task<byte[]> GetVideoFrame(MediaItem item, TimeSpan timeFromStart) => Task.FromResult(new byte[0]);
    }

    public class MediaPlayer
    {
        public NotificationManager Notification { get; } = new NotificationManager();
        public MediaExtractor Extractor { get; } = new MediaExtractor();
        public MediaItem Playing { get; private set; }
        public MediaPlayerState State { get; private set; }

        public Task<MediaItem> Play(FileInfo file)
        {
            Playing = new MediaItem { MediaUri = file.FullName };
            return Task.FromResult(Set(MediaPlayerState.Playing));
        }

        public Task Pause() => Task.FromResult(Set(MediaPlayerState.Paused));

        public Task Stop() => Task.FromResult(Set(MediaPlayerState.Stopped));

        MediaItem Set(MediaPlayerState state)
        {
            State = state;
            Console.WriteLine("player: " + state + " " + Playing?.MediaUri);
            return Playing;
        }
    }
}

namespace MediaManager.Forms
{
    public enum VideoAspectMode { None, AspectFit, AspectFill }

    public static class ImageSourceExtensions
    {
        public static ImageSource ToImageSource(this byte[] frame) => ImageSource.FromStream(() => new MemoryStream(frame));
    }

    /// <summary>With AutoPlay, plays its Source when it is set.</summary>
    public class VideoView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(VideoView),
            propertyChanged: (view, old, source) => ((VideoView)view).SourceChanged(source));
        public static readonly BindableProperty VideoAspectProperty = BindableProperty.Create(nameof(VideoAspect), typeof(VideoAspectMode), typeof(VideoView), VideoAspectMode.AspectFit);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoView), false);
        public static readonly BindableProperty ShowControlsProperty = BindableProperty.Create(nameof(ShowControls), typeof(bool), typeof(VideoView), false);

        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public VideoAspectMode VideoAspect
        {
            get => (VideoAspectMode)GetValue(VideoAspectProperty);
            set => SetValue(VideoAspectProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowControls
        {
            get => (bool)GetValue(ShowControlsProperty);
            set => SetValue(ShowControlsProperty, value);
        }

        void SourceChanged(object source)
        {
            if (AutoPlay && source != null)
                CrossMediaManager.Current.Play(new FileInfo(source.ToString()));
        }
    }
}
