/*
 * Process entry point that forwards command-line arguments to
 * PictureViewer.Program.RunApplication.
 */
using PictureViewer;
using System;

namespace CyteRio
{
    class Program
    {
        /// <summary>
        /// Runs the main thread in a single-threaded COM apartment, which WPF requires.
        /// </summary>
        [STAThread]
        static void Main(string[] args) => PictureViewer.Program.RunApplication(args);
    }
}
