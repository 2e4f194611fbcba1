// Plain stand-in for the commercial CAD library CADImport (CAD .NET): process-wide settings, file
// formats and the licence call.
using System;

namespace CADImport
{
    public enum FileFormat
    {
        None,
        DXF,
        DWG,
        BMP,
        JPG,
        JPEG,
        TIF,
        TIFF,
        GIF,
        PNG,
        EMF,
        WMF,
        PDF,
        SVG
    }

    public enum DWGVersion
    {
        R12,
        R13
    }

    /// <summary>Text is always drawn with a TrueType font by this stand-in; the SHX choices are kept only.</summary>
    public class SHXParameters
    {
        public bool UseTTFFonts { get; set; } = true;
        public bool UseMultyTTFFonts { get; set; } = true;
        public bool UseSHXFonts { get; set; }
    }

    public static class CADConst
    {
        /// <summary>Folders of SHX fonts; kept only, see SHXParameters.</summary>
        public static string SHXSearchPaths = "";

        public static SHXParameters DefaultSHXParameters { get; } = new SHXParameters();

        /// <summary>The names of the editor's tool buttons, in the order of CADEditorControl.ToolsPanel.Buttons.</summary>
        public static readonly string[] ToolbarButtonNames = { "tlbPolyline" };

        /// <summary>The format an extension such as ".png" names; None when it names none.</summary>
        public static FileFormat GetFileFotmat(string extension)
        {
            return Enum.TryParse((extension ?? "").TrimStart('.'), true, out FileFormat format) ? format : FileFormat.None;
        }

        /// <summary>Sides for circles drawn at this size: about one every 4 pixels, 32 to 1024.</summary>
        public static int SetNumberOfPartsInCurve(DRect size)
        {
            return Math.Max(32, Math.Min(1024, (int)(Math.Max(size.Width, size.Height) / 4)));
        }
    }

    public static class Protection
    {
        /// <summary>Registers nothing: the stand-in has no licence to unlock and keeps no key.</summary>
        public static void Register(string userName, string eMail, string key, bool saveKey)
        {
        }
    }
}
