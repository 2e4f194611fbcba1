using System.Collections.Concurrent;
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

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

    /// <summary>
    /// Runs the queued actions one after another on the thread pool, off the UI thread.
    /// </summary>
    public class TaskQueueHelper
    {
        private readonly object _lock = new object();
        private Task _last = Task.FromResult(0);

        public void Add(TaskAction action, object context = null)
        {
            lock (_lock)
            {
                _last = _last.ContinueWith(t => action(context), TaskScheduler.Default);
            }
        }
    }
}
