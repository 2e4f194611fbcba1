/*
 * Adds nothing to BaseModel; it only passes the file path through.
 */
using System;

namespace PictureViewer.Converter.Models
{
    public class ToCadModel:BaseModel
    {
        public ToCadModel(string path) : base(path)
        {

        }
    }
}
