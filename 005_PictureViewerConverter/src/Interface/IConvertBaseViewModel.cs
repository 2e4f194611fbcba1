/*
 * Contract for view models that take in an input file by its path.
 */
using System;

namespace PictureViewer.Converter.Interface
{
    public interface IConvertBaseViewModel
    {
        void AddFile(string path);
    }
}
