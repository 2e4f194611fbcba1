namespace PictureViewer.Function.ImageEditor.Common.Enums
{
    /// <summary>
    /// The simple-annotate drawing tool; None draws nothing.
    /// </summary>
    public enum OperationType
    {
        None,
        Line,
        Rectangle,
        Ellipse,
        Arrow,
        Ink
    }
}
