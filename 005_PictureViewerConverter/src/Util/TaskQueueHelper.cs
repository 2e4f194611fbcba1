using System.Collections.Concurrent;
using System;
using System.Windows;
using System.Runtime.CompilerServices;

namespace PictureViewer.Converter.Util
{
    /// <summary>
    /// Error is fixed at 99, apart from the running sequence, so adding states between 2 and 99
    /// leaves it unchanged.
    /// </summary>
    public enum TaskStateEnum
    {
        Waiting=0,
        Runing=1,
        Completed=2,
        Error=99,
    }

    /// <summary>
    /// Work item callback; the caller supplies the untyped context object.
    /// </summary>
    public delegate void TaskAction(object context);
}
