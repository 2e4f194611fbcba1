/*
 * Selects a tool in a CAD editor control by faking a left click on its toolbar button. The button
 * is located by the position of its name in CADConst.ToolbarButtonNames. A button-down and then a
 * button-up message are sent to the tools panel at the button's top-left corner. Any exception is
 * shown in a message box.
 */
using System;
using System.Runtime.InteropServices;
using CADImport;
using CADImport.CADImportControls;

namespace PictureViewer.Helper
{
    public class CADEditorControlHelper
    {
        private const uint WM_LBUTTONDOWN = 0x0201;
        private const uint WM_LBUTTONUP = 0x0202;

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public static void SetCreatorType(string buttonName, CADEditorControl cadEditorControl)
        {
            try
            {
                // An unknown name gives -1, which the Buttons indexer rejects with an exception,
                // so it ends in the message box.
                int index = Array.IndexOf(CADConst.ToolbarButtonNames, buttonName);
                System.Windows.Forms.ToolBarButton button = cadEditorControl.ToolsPanel.Buttons[index];
                if (button != null)
                {
                    // Mouse message lParam packs y in the high word and x in the low word; x 48
                    // and y 2 give 0x00020030.
                    IntPtr position = (IntPtr)(button.Rectangle.Y << 16 | button.Rectangle.X);
                    SendMessage(cadEditorControl.ToolsPanel.Handle, WM_LBUTTONDOWN, IntPtr.Zero, position);
                    SendMessage(cadEditorControl.ToolsPanel.Handle, WM_LBUTTONUP, IntPtr.Zero, position);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
