using System.Runtime.CompilerServices;

// 002 的编辑页（EditView）设置 EditLayerService 的图层
[assembly: InternalsVisibleTo("PictureViewer")]
