using System;

namespace PictureViewer.Tool.Help
{
    /// <summary>
    /// Calls from the lower parts up to the main window, which subscribes to them.
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Opens the purchase window: (purchaseSetMenu "VIP" or "Points", function that asked).
        /// </summary>
        public static Action<string, string> OpenIntegralAction;

        /// <summary>
        /// Shows a toast: (message, icon).
        /// </summary>
        public static Action<string, int> OpenToastAction;
    }
}
