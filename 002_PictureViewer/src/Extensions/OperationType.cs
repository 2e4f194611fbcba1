/*
 * The member name is the text after the bar, so renaming a member changes which startup argument
 * it matches.
 */
namespace PictureViewer.Extensions
{
    /// <summary>
    /// 右键菜单启动时的操作标记，参数形如 "|" + 成员名（例如 "|ImageToPDF"）。
    /// </summary>
    public enum OperationType
    {
        None,
        RightMenuStartup,
        ImageCompression,
        ImageToPDF,
        ConvertImageFormats,
        ModifyTheSize,
        BatchRotation,
        BatchRenaming,
        BatchAddWatermarks,
        BatchCompression,
        BatchModification,
    }
}
