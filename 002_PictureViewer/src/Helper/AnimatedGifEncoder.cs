using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace PictureViewer.Helper
{
    /// <summary>
    /// Call order matters: Start, SetSize, optional SetRepeat, AddFrame for each frame, then
    /// Finish.
    /// </summary>
    public class AnimatedGifEncoder
    {
        private FileStream gifStream;
        private BinaryWriter gifWriter;
        private int width;
        private int height;
        private bool hasStarted;
        private int delay = 100;

        public void Start(string path)
        {
            gifStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            gifWriter = new BinaryWriter(gifStream);
        }

        public void SetSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetDelay(int delay)
        {
            this.delay = delay;
        }

        /// <summary>
        /// Writes two bytes at the current stream position as soon as it is called, and needs Start
        /// to have run first.
        /// </summary>
        public void SetRepeat(int repeat)
        {
            gifWriter.Write((ushort)repeat);
        }

        public void AddFrame(Bitmap bitmap)
        {
            // The header copies width and height on the first frame only, so SetSize must come
            // before that frame.
            if (!hasStarted)
            {
                WriteHeader();
                hasStarted = true;
            }
            WriteImageDescriptor();
            WriteImageData(bitmap);
        }

        public void Finish()
        {
            if (hasStarted)
            {
                WriteTrailer();
                gifWriter.Close();
                gifStream.Close();
            }
        }

        private void WriteHeader()
        {
            gifWriter.Write("GIF".ToCharArray());
            gifWriter.Write("89a".ToCharArray());
            gifWriter.Write((short)width);
            gifWriter.Write((short)height);
            gifWriter.Write((byte)247);
            gifWriter.Write((byte)0);
            gifWriter.Write((byte)0);
        }

        private void WriteImageDescriptor()
        {
            gifWriter.Write((byte)44);
            gifWriter.Write((short)0);
            gifWriter.Write((short)0);
            gifWriter.Write((short)width);
            gifWriter.Write((short)height);
            gifWriter.Write((byte)0);
            gifWriter.Write((byte)0);
        }

        /// <summary>
        /// The frame body is the bitmap encoded as PNG, preceded by its byte count as a 4-byte
        /// little-endian int.
        /// </summary>
        private void WriteImageData(Bitmap bitmap)
        {
            gifWriter.Write((byte)8);
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                byte[] data = stream.ToArray();
                gifWriter.Write(data.Length);
                gifWriter.Write(data);
            }
        }

        private void WriteTrailer()
        {
            gifWriter.Write((byte)59);
        }
    }
}
