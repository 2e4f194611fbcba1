/*
 * Supplies font choices: the family names installed on the machine, read again on each call, and a
 * fixed ascending list of point sizes from 10 to 128.
 */
using System.Collections.Generic;
using System.Drawing.Text;

namespace PictureViewer.Converter.Helper
{
    public static class FontHelper
    {
        public static List<string> GetComputerAllFont()
        {
            // 获得所有字体
            List<string> fontList = new List<string>();
            using InstalledFontCollection installedFontCollection = new InstalledFontCollection();

            // Get the array of FontFamily objects.
            foreach (System.Drawing.FontFamily fontFamily in installedFontCollection.Families)
            {
                fontList.Add(fontFamily.Name);
            }
            return fontList;
        }

        /// <summary>
        /// A single shared static list; every caller gets the same instance.
        /// </summary>
        public static List<int> FontSize = new List<int>()
        { 10,12,14,16,18, 20 ,22, 24, 28, 32, 36, 40, 44, 48, 56, 64, 72, 90, 128};
    }
}
