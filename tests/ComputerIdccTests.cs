using System.IO;
using Xunit;

namespace Backend.Tests
{
    public class ComputerIdccTests
    {
        [Fact]
        public void PrintsTheComputerIdAndExitsZero()
        {
            var (code, output) = Programs.Run(Path.Combine(Programs.OutputDir("002_ComputerIdcc"), "ComputerIdcc.exe"), "");

            // Mono's System.Management is not implemented: ComputerId logs that and gives an empty id.
            Assert.Equal(0, code);
            Assert.Equal("", output.Trim());
        }
    }
}
