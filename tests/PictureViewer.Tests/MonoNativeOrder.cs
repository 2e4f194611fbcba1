using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace PictureViewer.Tests
{
    /// <summary>
    /// Under Mono, Magick.NET's native library carries its own GLib, cairo and fontconfig and exports them
    /// to the whole process, where they break libgdiplus and WinForms (the CAD editor). Before any test runs,
    /// libgdiplus is loaded first and Magick.NET's library then bound to its own copies (RTLD_DEEPBIND).
    /// Mono lets a second thread past a module initializer that is still running, so the tests run one
    /// collection at a time (xunit.runner.json): the first test finishes this before any test loads Magick.NET.
    /// </summary>
    internal static class MonoNativeOrder
    {
        private const int RTLD_NOW = 0x2, RTLD_DEEPBIND = 0x8;

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        [ModuleInitializer]
        internal static void LoadGdiPlusBeforeMagick()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return;
            new System.Drawing.Bitmap(1, 1).Dispose();
            string magick = Directory.GetFiles(Path.GetDirectoryName(typeof(MonoNativeOrder).Assembly.Location), "libMagick.Native-*.dll.so").FirstOrDefault();
            if (magick != null)
                dlopen(magick, RTLD_NOW | RTLD_DEEPBIND);
        }
    }
}
