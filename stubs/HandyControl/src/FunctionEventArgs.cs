// Stand-in for HandyControl's FunctionEventArgs<T> (the argument of e.g. the colour picker's
// Confirmed event), as the converter's watermark view model names it.
using System.Windows;

namespace HandyControl.Data
{
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        public T Info { get; set; }
    }
}
