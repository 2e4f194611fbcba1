/*
 * Constants for navigation targets, written as namespace-qualified view names. PictureConverter
 * maps to a PictureConversion name, so the constant's name and its value differ.
 */
namespace PictureViewer.Navigation;

public class NavigatablePageNames
{
    public const string DefaultView = "PictureViewer.View.DefaultView";
    public const string EditView = "PictureViewer.View.EditView";
    public const string DisplayImageView = "PictureViewer.View.DisplayImageView";
    public const string MoreView = "PictureViewer.View.MoreView";
    public const string PictureConverter = "PictureViewer.View.PictureConversion";
    public const string CADImage = "PictureViewer.View.CADImageView";
    public const string AIEditView = "PictureViewer.View.AIEditView";
}
