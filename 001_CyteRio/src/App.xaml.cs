using System.Windows;

namespace CyteRio
{
    public partial class App : Application
    {
    }
}
