using System.Reflection;
using Xunit;

namespace VelmeNia.Tests
{
    public class SyreToClientServiceHostTests
    {
        [Fact]
        public void MergedLibraryComesFromItsCompressedResource()
        {
            var bytes = SyreToClientServiceHost.GetAssemblyByName("VelmeNia.lib_merge.Newtonsoft.Json.dll.compressed");

            Assert.Equal("Newtonsoft.Json", Assembly.Load(bytes).GetName().Name);
            Assert.Null(SyreToClientServiceHost.GetAssemblyByName("VelmeNia.lib_merge.Missing.dll.compressed"));
        }
    }
}
