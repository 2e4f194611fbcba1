/*
 * Holds one shared, static palette of six drawing styles that differ only in border color. Each
 * style starts with a transparent background, the minimum brush size, font size 16 and opacity
 * 0.2. UpdateBrushSize changes the brush size on every entry in place, so code holding these
 * instances sees the new size.
 */
using System.Collections.Generic;
using PictureViewer.Function.ImageEditor.Common.Enums;
using PictureViewer.Function.ImageEditor.Drawers;
using System.Windows.Media;

namespace PictureViewer.Function.ImageEditor.Common.ConstVar
{
    public class ConstStyle
    {
        /// <summary>
        /// A list entry's position is its place in the palette; the field is mutable and shared by
        /// all callers.
        /// </summary>
        public static List<DrawerStyle> BarsColors = new List<DrawerStyle>()
        {
           new DrawerStyle{Border =new SolidColorBrush(Color.FromRgb(255, 3 , 0)),
               Background =Brushes.Transparent,BrushSize=BrushSize.Min,
               FontSize=16,Opacity= 0.2},
            new DrawerStyle{Border =new SolidColorBrush(Color.FromRgb(255, 191 ,0 )),
                Background =Brushes.Transparent,BrushSize=BrushSize.Min,
                FontSize=16,Opacity= 0.2},
           new DrawerStyle{Border =new SolidColorBrush(Color.FromRgb(0, 153 , 255)),
               Background =Brushes.Transparent,BrushSize=BrushSize.Min,
               FontSize=16,Opacity= 0.2},
           new DrawerStyle{Border =new SolidColorBrush(Color.FromRgb(2, 175 , 0)),
               Background =Brushes.Transparent,BrushSize=BrushSize.Min,
               FontSize=16,Opacity= 0.2},
           new DrawerStyle{Border =new SolidColorBrush(Color.FromRgb(77, 77 , 77 )),
               Background =Brushes.Transparent,BrushSize=BrushSize.Min,
               FontSize=16,Opacity= 0.2},
             new DrawerStyle{Border =new SolidColorBrush(Color.FromRgb(255, 255 , 255)),
               Background =Brushes.Transparent,BrushSize=BrushSize.Min,
               FontSize=16,Opacity= 0.2}
        };

        /// <summary>
        /// Overwrites BrushSize on every palette entry, leaving colors, font size and opacity
        /// unchanged.
        /// </summary>
        public static void UpdateBrushSize(BrushSize brushSize)
        {
            foreach (var item in BarsColors)
            {
                item.BrushSize = brushSize;
            }
        }

    }
}
