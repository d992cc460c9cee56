/*
 * Converts between raw bytes and GZip-compressed bytes, either in memory or through files. The
 * file methods read the whole input, pass it to ConvertBytes and write the whole result.
 * ConvertFile derives an output name when none is given by adding or removing a ".compressed"
 * suffix.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace VelmeNia
{
    public static class Compress
    {
        public static class Compressor
        {
            public static void ConvertFile(string inputFileName, CompressionMode compressionMode, string outputFileName = null)
            {
                // Example: compressing "a.dll" writes "a.dll.compressed", and decompressing
                // "a.dll.compressed" writes "a.dll". Replace removes every occurrence of the
                // suffix, not only a trailing one.
                outputFileName = outputFileName ?? (compressionMode == CompressionMode.Compress
                                                     ? inputFileName + ".compressed"
                                                     : inputFileName.Replace(".compressed", string.Empty));

                ConvertBytesToFile(File.ReadAllBytes(inputFileName), outputFileName, compressionMode);
            }

            public static void ConvertBytesToFile(byte[] inputFileBytes, string outputFileName, CompressionMode compressionMode = CompressionMode.Decompress)
            {
                var result = ConvertBytes(inputFileBytes, compressionMode);
                File.WriteAllBytes(outputFileName, result);
            }

            public static byte[] ConvertBytes(byte[] inputFileBytes, CompressionMode mode = CompressionMode.Decompress)
            {
                using (var source = new MemoryStream(inputFileBytes))
                using (var destination = new MemoryStream())
                {
                    // The GZipStream is disposed before ToArray so its final block and footer are
                    // flushed into destination; ToArray still works on a MemoryStream that has
                    // been closed.
                    if (mode == CompressionMode.Compress)
                        using (var gZipStream = new GZipStream(destination, CompressionMode.Compress))
                            source.CopyTo(gZipStream);

                    if (mode == CompressionMode.Decompress)
                        using (var gZipStream = new GZipStream(source, CompressionMode.Decompress))
                            gZipStream.CopyTo(destination);

                    return destination.ToArray();
                }
            }
        }
    }
}
