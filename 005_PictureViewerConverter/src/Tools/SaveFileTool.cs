/*
 * Saves recognised text either as UTF-8 plain text or as a small RTF document written in ASCII,
 * with braces, backslashes and non-ASCII characters escaped.
 */
using System.IO;
using System.Text;

namespace PictureViewer.Converter.Tools
{
    /// <summary>
    /// 保存识别结果
    /// </summary>
    public static class SaveFileTool
    {
        /// <summary>
        /// Writes the text as a Word-readable RTF document, one paragraph a line.
        /// </summary>
        public static void SaveAsWord(string path, string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Microsoft YaHei;}}\f0 ");
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\n') rtf.Append(@"\par ");
                else if (c == '\r') continue;
                else if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
            rtf.Append('}');
            File.WriteAllText(path, rtf.ToString(), Encoding.ASCII);
        }

        public static void SaveAsText(string path, string text)
        {
            File.WriteAllText(path, text ?? string.Empty, Encoding.UTF8);
        }
    }
}
