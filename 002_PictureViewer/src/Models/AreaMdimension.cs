/*
 * Serializable CAD record adding a rectangle, a center point and a list of points to the shared
 * CustomCadData fields.
 */
using System;
using System.Collections.Generic;

namespace PictureViewer.Models
{
    [Serializable]
    public class AreaMdimension : CadData.CustomCadData
    {
        public CADImport.DRect DRect { get; set; }
        public CADImport.DPoint Center { get; set; }
        public List<CADImport.DPoint> DPoints { get; set; }
    }
}
