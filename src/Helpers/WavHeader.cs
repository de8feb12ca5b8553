/*
 * Writes and later patches the 44-byte header of a 16-bit mono PCM WAV stream. WriteWavHeader must
 * run at the stream's start before any samples and puts zero in both size fields. After the
 * samples are written, UpdateWavHeader stores the RIFF size (length minus 8) at offset 4 and the
 * data size (length minus 44) at offset 40, then restores the stream position.
 */
using System;
using System.IO;
using System.Text;

namespace FenbeTec
{
    /// <summary>
    /// 錄音檔的WAV檔頭(16-bit mono PCM)
    /// </summary>
    public static class WavHeader
    {
        public static void WriteWavHeader(Stream stream, int sampleRate)
        {
            const int bitsPerSample = 16;
            const int channels = 1;
            // Not disposed, because disposing a BinaryWriter closes the underlying stream the
            // caller still writes to.
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.UTF8.GetBytes("RIFF"));
            writer.Write(0);
            writer.Write(Encoding.UTF8.GetBytes("WAVE"));
            writer.Write(Encoding.UTF8.GetBytes("fmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(sampleRate);
            // Byte rate: at 16000 Hz this is 16000 × 1 × 16 / 8 = 32000 bytes per second.
            writer.Write(sampleRate * channels * bitsPerSample / 8);
            // Block align is 2 bytes, one 16-bit sample per frame.
            writer.Write((short)(channels * bitsPerSample / 8));
            writer.Write((short)bitsPerSample);
            writer.Write(Encoding.UTF8.GetBytes("data"));
            writer.Write(0);
            writer.Flush();
        }

        /// <summary>
        /// 錄音結束後寫入檔案長度
        /// </summary>
        public static void UpdateWavHeader(Stream stream)
        {
            long position = stream.Position;
            BinaryWriter writer = new BinaryWriter(stream);
            stream.Seek(4, SeekOrigin.Begin);
            // For a 1044-byte file this writes 1036 here and 1000 data bytes below.
            writer.Write((int)(stream.Length - 8));
            stream.Seek(40, SeekOrigin.Begin);
            writer.Write((int)(stream.Length - 44));
            writer.Flush();
            stream.Seek(position, SeekOrigin.Begin);
        }
    }
}
