using System.IO;
using Android.App;
using Android.Content;
using GalaSoft.MvvmLight.Views;
using VELLATIA.Models;

namespace VELLATIA.Adapters.Android
{
    /// <summary>
    /// Opens a saved video in the platform's video player.
    /// </summary>
    public class MediaPlayerLauncherAdapter : IMediaPlayerLauncherAdapter
    {
        /// <summary>
        /// The clip is the file that VideoBrowser named after the model in the SavedVideos folder; a
        /// missing one throws FileNotFoundException, which the caller reports.
        /// </summary>
        public void Launch(SavedVideoModel video)
        {
            var file = new Java.IO.File(Application.Context.GetDir("SavedVideos", FileCreationMode.Private).AbsolutePath + Java.IO.File.Separator + video);
            if (!file.Exists())
            {
                throw new FileNotFoundException("Video " + video + " not found.", file.AbsolutePath);
            }
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(global::Android.Net.Uri.Parse("file://" + file.AbsolutePath), "video/*");
            ActivityBase.CurrentActivity.StartActivity(intent);
        }
    }
}
