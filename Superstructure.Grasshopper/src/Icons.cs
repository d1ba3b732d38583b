using System.Collections.Generic;

namespace Superstructure.Grasshopper;

/// <summary>
/// The icons, read from the embedded PNG resources and centred on a 24 px bitmap.
/// Resources named param_&lt;name&gt; are the parameters' icons.
/// </summary>
internal static class Icons
{
    /// <summary>As bitmaps; computed once. Null where the resource is missing.</summary>
    private static readonly Dictionary<string, System.Drawing.Bitmap> Cache = new();
    /// <summary>The width and height of an icon, in pixels.</summary>
    private const int Size = 24;

    /// <summary>The profile icon of the given stem; null where the resource is missing.</summary>
    public static System.Drawing.Bitmap Profile(string stem) => Get(stem + "_profile_icon_10x10@2x");

    /// <summary>The icon of a parameter.</summary>
    public static System.Drawing.Bitmap Parameter(string name) => Get("param_" + name);

    /// <summary>The icon with that resource name; null where it is missing or cannot be read.</summary>
    public static System.Drawing.Bitmap Get(string name)
    {
        // The lock makes lookup and insertion atomic when icons are requested from several
        // threads.
        lock (Cache)
        {
            if (Cache.TryGetValue(name, out System.Drawing.Bitmap bitmap))
                return bitmap;
            System.Drawing.Bitmap result = null;
            try
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                using var stream = assembly.GetManifestResourceStream("icons." + name + ".png");
                if (stream is not null)
                {
                    using var raw = new System.Drawing.Bitmap(stream);
                    // The image is centred on a 24 by 24 canvas: a 20 by 20 image is drawn at 2,
                    // 2; a larger one is cropped evenly on each side.
                    result = new System.Drawing.Bitmap(Size, Size);
                    using var g = System.Drawing.Graphics.FromImage(result);
                    g.DrawImage(raw, new System.Drawing.Rectangle((Size - raw.Width) / 2, (Size - raw.Height) / 2, raw.Width, raw.Height));
                }
            }
            catch
            {
                result = null;
            }
            Cache[name] = result;
            return result;
        }
    }
}
