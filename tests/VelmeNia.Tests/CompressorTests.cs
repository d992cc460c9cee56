/*
 * Checks that Compressor.ConvertFile writes a compressed copy beside a file, named with
 * .compressed added, and that decompressing that copy writes the original bytes back under the
 * name without the suffix.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace VelmeNia.Tests
{
    public class CompressorTests
    {
        [Fact]
        public void ConvertFileCompressesBesideTheFileAndBack()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dll");
            var bytes = new byte[5000];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);

            Compress.Compressor.ConvertFile(file, CompressionMode.Compress);
            // The source is deleted first, so the later decompress has to recreate it rather than
            // leave the old file in place.
            File.Delete(file);
            Assert.NotEqual(bytes, File.ReadAllBytes(file + ".compressed"));

            Compress.Compressor.ConvertFile(file + ".compressed", CompressionMode.Decompress);
            Assert.Equal(bytes, File.ReadAllBytes(file));
            File.Delete(file);
            File.Delete(file + ".compressed");
        }
    }
}
