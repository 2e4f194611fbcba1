using Microsoft.VisualBasic.FileIO;

namespace PictureViewer.Helper
{
    public static class MoveToTrashHelper
    {
        /// <summary>
        /// Moves the file to the recycle bin, without asking.
        /// </summary>
        public static void MoveToTrash(string filePath)
        {
            FileSystem.DeleteFile(filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
        }
    }
}
