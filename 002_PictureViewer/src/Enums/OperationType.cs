namespace PictureViewer.Enums
{
    /// <summary>
    /// Context-menu actions. The shell passes "|" plus a member name (e.g. "|ImageToPDF") as an
    /// argument, and the app opens the matching tool with the files given.
    /// </summary>
    public enum OperationType
    {
        ImageCompression,
        ImageToPDF,
        ConvertImageFormats,
        ModifyTheSize,
        BatchRotation,
        BatchModification,
        BatchRenaming,
        BatchAddWatermarks,
        BatchCompression,
        RightMenuStartup
    }
}
