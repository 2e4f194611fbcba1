/*
 * Adds nothing to BaseModel; it only passes the file path through.
 */
using System;

namespace PictureViewer.Converter.Models
{
    public class ToPdfModel : BaseModel
    {
        public ToPdfModel(string path) : base(path)
        {

        }
    }
}
