/*
 * Writes a GIF89a animation to a file, one frame at a time. Start opens the file. SetSize and
 * SetRepeat must be called before the first AddFrame, because that call writes the header from the
 * stored width, height and repeat count. SetDelay is read again for every frame. Each AddFrame
 * writes a graphic control extension, an image descriptor for the whole canvas and LZW-coded pixel
 * data. Finish writes the trailer and closes the writer and stream, but only after at least one
 * frame. Every pixel is mapped into one fixed 256-colour global palette; no local colour tables
 * are written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PictureViewer.Helper
{
    public class AnimatedGifEncoder
    {
        private FileStream gifStream;
        private BinaryWriter gifWriter;
        private int width;
        private int height;
        /// <summary>
        /// Set by the first AddFrame so the header is written once; Finish checks it before writing
        /// or closing anything.
        /// </summary>
        private bool hasStarted;
        /// <summary>
        /// Milliseconds per frame; WriteImageDescriptor divides by 10 to get GIF hundredths, so 100
        /// becomes 10 and 55 truncates to 5.
        /// </summary>
        private int delay = 100;
        /// <summary>
        /// Any negative value leaves the looping extension out of the header entirely, so by
        /// default no such block is written.
        /// </summary>
        private int repeat = -1;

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
        /// Number of times the animation repeats, 0 for endlessly; written with the header on the
        /// first frame.
        /// </summary>
        public void SetRepeat(int repeat)
        {
            this.repeat = repeat;
        }

        public void AddFrame(Bitmap bitmap)
        {
            // Width, height and repeat count are fixed at this point; later SetSize or SetRepeat
            // calls only change the descriptor sizes, not the header.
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
            // Without a frame the header was never written, so nothing is appended and the writer
            // and stream are left as they are.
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
            // Logical screen width and height as 16-bit little-endian values, which is both
            // BinaryWriter's order and the order GIF uses.
            gifWriter.Write((short)width);
            gifWriter.Write((short)height);
            // Packed field: global colour table present, 8-bit colour resolution, table size
            // 2^(7+1) = 256 entries. The two zeros are the background colour index and the aspect
            // ratio.
            gifWriter.Write((byte)247);
            gifWriter.Write((byte)0);
            gifWriter.Write((byte)0);
            // Global color table: 256 entries, 3 bits red, 3 bits green, 2 bits blue.
            for (int i = 0; i < 256; i++)
            {
                // Index bits are RRRGGGBB and each field is scaled to 0–255. For example, index
                // 182 (10110110) gives red 5*255/7 = 182, green 5*255/7 = 182 and blue 2*255/3 =
                // 170.
                gifWriter.Write((byte)((i >> 5) * 255 / 7));
                gifWriter.Write((byte)((i >> 2 & 7) * 255 / 7));
                gifWriter.Write((byte)((i & 3) * 255 / 3));
            }
            // Application extension whose data sub-block is {1, repeat count}, followed by a zero
            // terminator.
            if (repeat >= 0)
            {
                gifWriter.Write(new byte[] { 33, 255, 11 });
                gifWriter.Write("NETSCAPE2.0".ToCharArray());
                gifWriter.Write(new byte[] { 3, 1 });
                gifWriter.Write((short)repeat);
                gifWriter.Write((byte)0);
            }
        }

        private void WriteImageDescriptor()
        {
            // Graphic control extension with the frame delay in hundredths of a second.
            gifWriter.Write(new byte[] { 33, 249, 4, 0 });
            // Delay in hundredths of a second. The two zero bytes after it are the transparent
            // colour index and the block terminator.
            gifWriter.Write((short)(delay / 10));
            gifWriter.Write(new byte[] { 0, 0 });
            // Image separator, then left 0, top 0 and the full canvas size, so every frame covers
            // the whole screen. The final 0 means no local colour table and no interlacing.
            gifWriter.Write((byte)44);
            gifWriter.Write((short)0);
            gifWriter.Write((short)0);
            gifWriter.Write((short)width);
            gifWriter.Write((short)height);
            gifWriter.Write((byte)0);
        }

        /// <summary>
        /// The frame body is the bitmap's pixels as global color table indices, LZW-coded and
        /// written in sub-blocks of at most 255 bytes.
        /// </summary>
        private void WriteImageData(Bitmap bitmap)
        {
            // LZW minimum code size 8, matching the 256-entry palette. Codes 256 and 257 are then
            // clear and end-of-information, and the first free code is 258.
            gifWriter.Write((byte)8);
            int[] argb = new int[width * height];
            // Reads a width x height area, so the bitmap must be at least that large. Locking as
            // Format32bppArgb gives one int per pixel with blue in the low byte, whatever the
            // bitmap's own format.
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                // Stride can differ from width * 4, so each row is copied from its own offset into
                // a tightly packed array.
                Marshal.Copy(bits.Scan0 + y * bits.Stride, argb, y * width, width);
            }
            bitmap.UnlockBits(bits);
            List<byte> data = new List<byte>();
            Dictionary<int, int> table = new Dictionary<int, int>();
            // prefix is the code of the pixel run matched so far and is -1 before the first pixel.
            // codeSize starts one bit above the minimum code size.
            int codeSize = 9, nextCode = 258, buffer = 0, bitCount = 0, prefix = -1;
            // Packs codes least-significant-bit first. After clear code 256 at 9 bits, byte 0x00
            // is flushed and the top bit stays in buffer with bitCount 1.
            Action<int> emit = code =>
            {
                buffer |= code << bitCount;
                for (bitCount += codeSize; bitCount >= 8; bitCount -= 8, buffer >>= 8)
                {
                    data.Add((byte)buffer);
                }
            };
            emit(256);
            foreach (int pixel in argb)
            {
                // Rounds each channel to the nearest palette level: red and green to 0–7, blue to
                // 0–3, packed as RRRGGGBB. Red 200 gives (1400 + 127) / 255 = 5.
                int index = ((pixel >> 16 & 255) * 7 + 127) / 255 << 5 | ((pixel >> 8 & 255) * 7 + 127) / 255 << 2 | ((pixel & 255) * 3 + 127) / 255;
                int code = index;
                // The key is prefix * 256 + index. If the extended run is known, TryGetValue puts
                // its code in code and matching continues. The first pixel only becomes the
                // prefix.
                if (prefix < 0 || table.TryGetValue(prefix << 8 | index, out code))
                {
                    prefix = code;
                    continue;
                }
                // Outputs the run without the new pixel; the new pixel then starts the next run.
                emit(prefix);
                // Once all 4096 twelve-bit codes are used, a clear code is sent at the current
                // width and the table and width reset, instead of adding an entry.
                if (nextCode == 4096)
                {
                    emit(256);
                    table.Clear();
                    nextCode = 258;
                    codeSize = 9;
                }
                else
                {
                    table[prefix << 8 | index] = nextCode++;
                    // The code width grows once nextCode passes 2^codeSize, for example from 9 to
                    // 10 bits when nextCode reaches 513.
                    if (nextCode > 1 << codeSize)
                    {
                        codeSize++;
                    }
                }
                prefix = index;
            }
            // Flushes the last pending run, then the end-of-information code 257.
            emit(prefix);
            emit(257);
            // Fewer than 8 leftover bits go out as one final partial byte.
            if (bitCount > 0)
            {
                data.Add((byte)buffer);
            }
            // Each sub-block is preceded by its length. 600 bytes become blocks of 255, 255 and
            // 90, and the zero byte after them ends the image data.
            for (int i = 0; i < data.Count; i += 255)
            {
                gifWriter.Write((byte)Math.Min(255, data.Count - i));
                gifWriter.Write(data.GetRange(i, Math.Min(255, data.Count - i)).ToArray());
            }
            gifWriter.Write((byte)0);
        }

        private void WriteTrailer()
        {
            // Trailer byte that ends the GIF stream.
            gifWriter.Write((byte)59);
        }
    }
}
