/*
 * Uses the Visual Basic application model only to enforce a single instance, which the constructor
 * turns on.
 */
using Microsoft.VisualBasic.ApplicationServices;

namespace Uninstall
{
    public class SingleInstanceAppWrapper : WindowsFormsApplicationBase
    {
        public SingleInstanceAppWrapper()
        {
            IsSingleInstance = true;
        }
    }
}
