namespace PictureViewer.PrintManager.PrintSettings
{
    /// <summary>
    /// The settings the print dialog starts with and prints with.
    /// </summary>
    public class PrintDialogSettings
    {
        public PageOrientation Layout { get; set; }

        public PageColor Color { get; set; }

        public PageQuality Quality { get; set; }

        public PagesPerSheet PagesPerSheet { get; set; }

        public PageOrder PageOrder { get; set; }

        public DoubleSided DoubleSided { get; set; }

        public PageSize PageSize { get; set; }

        public PageType PageType { get; set; }
    }

    public enum PageOrientation
    {
        PORTRAIT,
        LANDSCAPE
    }

    public enum PageColor
    {
        COLOR,
        GRAYSCALE
    }

    public enum PageQuality
    {
        HIGH
    }

    public enum PagesPerSheet
    {
        ONE
    }

    public enum PageOrder
    {
        TOP_TO_BOTTOM
    }

    public enum DoubleSided
    {
        NONE,
        LONG_EDGE,
        SHORT_EDGE
    }

    /// <summary>
    /// Standard prints on the named PageSize; Custom prints on the dialog's paper size under that
    /// name.
    /// </summary>
    public enum PageType
    {
        Standard,
        Custom
    }
}
