using System.IO;

namespace PictureViewer.Converter.Helper
{
    /// <summary>
    /// 重名检查
    /// </summary>
    public static class FileNameCheckHelper
    {
        /// <summary>
        /// The path itself when no file has it, else "name(1).ext", "name(2).ext", ... the first free one.
        /// </summary>
        public static string GetNewPathForDupes(string path)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string newPath = path;
            for (int i = 1; File.Exists(newPath); i++)
            {
                newPath = Path.Combine(folder, $"{name}({i}){extension}");
            }
            return newPath;
        }
    }
}
