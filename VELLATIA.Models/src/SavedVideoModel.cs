using System;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Models
{
    /// <summary>
    /// This class provides information about a saved
    /// video file.
    /// </summary>
    public class SavedVideoModel
    {

        /// <summary>
        /// Indicates whether video should be uploaded under a driver profile
        /// associated with currently loged in user or under 'Incognito' placeholder profile.
        /// </summary>
        public bool Incognito { get; set; }
        /// <summary>
        /// Indicates whether a video has been successfully uploaded.
        /// </summary>
        public bool Uploaded { get; set; }
        /// <summary>
        /// Name of the video. It's automatically generated according to the date of the video.
        /// For divided videos, will also indicate the partial video number.
        /// E.g.: standard name: 'EcuDrive 15 Sep 2017' vs divided: 'EcuDrive 15 Sep 2017 1/2'.
        /// </summary>
        public string Name
        {
            get
            {
                // Uses the current culture, so the month abbreviation depends on device language.
                var res = "EcuDrive " +  Date.ToString("d MMM yyyy");
            	if (Index == 1) {
            		res += " 1/2";
            	} else if (Index == 2) {
            		res += " 2/2";
            	}
                return res;
            }
        }

        /// <summary>
        /// Represents URL of a local video thumbnail file.
        /// </summary>
        public object Thumbnail
        {
            get
            {
                // Relative path built from Id; it is not checked that the file exists.
                return "SavedVideos/" + Id + ".jpg";
            }
        }

        /// <summary>
        /// This property indicates whether a video has been recorded all in one piece,
        /// or was there an interruption.
        /// If it's the first piece, it'll be equal to 1, if the second, it'll be equal to 2.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Represents the last known latitude of a driver
        /// before video record was stopped.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Represents the last known longitude of a driver
        /// before video record was stopped.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Represents a unique ID of a video.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Represents a date on which the video was made.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Represents a unique ID of a driving trip
        /// during which a video was recorded.
        /// </summary>
        public Guid RouteId { get; set; }

        /// <summary>
        /// Returns a name of a video as a string.
        /// Also adds video numbering if warranted.
        /// </summary>
        /// <returns>Name of a video as a string.</returns>
        public override string ToString()
        {
            // -1 marks an undivided video; any other index goes into the file name, e.g.
            // "{Id}_1.mp4".
            if (Index == -1)
            {
                return Id.ToString() + ".mp4";
            }
            else
            {
                return Id.ToString() + "_" + Index + ".mp4";
            }
        }

        /// <summary>
        /// Wraps around the video-related data in a Video model required for
        /// uploading.
        /// </summary>
        /// <returns>Data of a video as a Video object.</returns>
        public ApiModels.RouteVideo GetRouteVideoModel()
        {
            // A fresh Guid is generated on every call, so repeated calls give different video IDs.
            return new ApiModels.RouteVideo()
            { 
                Latitude = this.Latitude,
                Longitude = this.Longitude,
                Name = this.Name,
                Id = Guid.NewGuid(), 
                RouteId = this.RouteId
            };
        }
    }
}
