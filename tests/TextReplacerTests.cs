using System.IO;
using Xunit;

namespace Backend.Tests
{
    public class TextReplacerTests
    {
        private static readonly string Exe = Path.Combine(Programs.OutputDir("004_textreplacer"), "textreplacer.exe");

        [Fact]
        public void CopiesDropsCommentsAndReplacesParameters()
        {
            string dir = Programs.TempDir();
            File.WriteAllLines(Path.Combine(dir, "in.txt"), new[] { "host NAME", "# a comment", "/ another", "link: url" });

            var (code, output) = Programs.Run(Exe, "-i in.txt -o out.txt NAME=server url=a=b -c \"#:/\"", dir);

            Assert.Equal(0, code);
            Assert.Equal(new[] { "host server", "link: a=b" }, File.ReadAllLines(Path.Combine(dir, "out.txt")));
            Assert.Contains("Started copying " + Path.Combine(dir, "in.txt") + " to " + Path.Combine(dir, "out.txt"), output);
            Assert.Contains("NAME -> server", output);
            Assert.Contains("url -> a=b", output);
            Assert.Contains("Finished copying", output);
        }

        [Theory]
        [InlineData("NAME")]
        [InlineData("NAME=1 NAME=2")]
        public void BadParameterStopsBeforeCopying(string parameters)
        {
            string dir = Programs.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.txt"), "NAME\n");

            var (code, output) = Programs.Run(Exe, "-i in.txt -o out.txt " + parameters, dir);

            // The error goes only to log4net, which the program never configures, and to the exit code.
            Assert.Equal(1, code);
            Assert.Equal("", output);
            Assert.False(File.Exists(Path.Combine(dir, "out.txt")));
        }
    }
}
