/*
 * Groups the serializable base record for custom CAD data with the integer enum that tags its
 * kind. A record can hold another record through its data property.
 */
using System;

namespace PictureViewer.Models
{
    public class CadData
    {
        public CadData() { }
        [Serializable]
        public class CustomCadData
        {
            public CustomDataType DataType { get; set; }

            public string FileMD5 { get; set; }
            public CustomCadData data { get; set; }
            /// <summary>
            /// New records start visible; IsSelect starts false.
            /// </summary>
            public bool Visiable { get; set; } = true;
            public bool IsSelect { get; set; }
        }
        public enum  CustomDataType : int
        {
            AreaMdimension = 0,
            Data = 1
        }
    }
}
