// Stand-in for Android.Runtime, Android.OS, Android.Graphics(.Drawables), Android.Hardware and Android.Telephony
// of Xamarin's Mono.Android: the marker types the code names, build/device constants, colours and drawables
// (nothing is drawn) and an inert camera.
using System;
using System.Globalization;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed at build time here; nothing to refresh.</summary>
        public static void UpdateIdValues() { }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { }

    public static class Build
    {
        public static string Manufacturer => "unknown";

        public static string Model => "Android stand-in";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)23;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public static Color Transparent => new Color(0);

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string text)
        {
            var value = uint.Parse(text.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((int)(text.Length == 7 ? value | 0xFF000000 : value));
        }

        public static explicit operator int(Color color) => color._argb;
    }

    public class SurfaceTexture : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }
    }
}

namespace Android.Hardware
{
    /// <summary>No camera here: the preview calls do nothing.</summary>
    public class Camera : Java.Lang.Object
    {
        public static Camera Open() => new Camera();

        public void SetPreviewTexture(Android.Graphics.SurfaceTexture surface) { }

        public void StartPreview() { }

        public void StopPreview() { }

        public void Release() { }

        public void SetDisplayOrientation(int degrees) { }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => "000000000000000";
    }
}
