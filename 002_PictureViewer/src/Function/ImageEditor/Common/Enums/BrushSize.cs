namespace PictureViewer.Function.ImageEditor.Common.Enums
{
    /// <summary>
    /// Stroke width; the value is the thickness in pixels.
    /// </summary>
    public enum BrushSize
    {
        Min = 2,
        Mid = 4,
        Max = 8
    }
}
