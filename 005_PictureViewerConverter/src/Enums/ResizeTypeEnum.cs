/*
 * Ways to resize a picture; ProportionalScaling is zero, the default value.
 */
namespace PictureViewer.Converter.Enums
{
    public enum ResizeTypeEnum
    {
        ProportionalScaling,
        SpecifySize,
        CommonSize,
    }
}
