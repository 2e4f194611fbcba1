/*
 * Quality levels for output images; Original is zero, the default value.
 */
namespace PictureViewer.Converter.Enums
{
    public enum ImageQualityEnum
    {
        Original,
        Medium,
        Low
    }
}
