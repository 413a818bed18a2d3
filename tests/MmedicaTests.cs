/*
 * Runs the MMEDICA program from a private copy of its build output and checks its exit codes and
 * output when the licence is refused and when it is used wrongly, so licence files and left-out
 * libraries stay in that copy.
 */
using System.IO;
using Xunit;

namespace Backend.Tests
{
    public class MmedicaTests
    {
        /// <summary>A copy of MMEDICA's build output in a temp folder, so a licence file or a missing library stays there.</summary>
        private static string Install(bool withPartners = true)
        {
            string dir = Programs.TempDir();
            // Passing false leaves out mmPartners.dll, so the program cannot load it.
            foreach (string file in Directory.GetFiles(Programs.OutputDir("005_MMEDICA")))
                if (withPartners || Path.GetFileName(file) != "mmPartners.dll")
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            return dir;
        }

        /// <summary>
        /// Returns the exit code and the output, running in a fresh working folder.
        /// </summary>
        private static (int, string) Run(string dir, string arguments) => Programs.Run(Path.Combine(dir, "MMEDICA.exe"), arguments, Programs.TempDir());

        [Fact]
        public void CheckLicenseIsRefusedWithExit11()
        {
            // The partner library grants no licence (status 0, number 0): the program turns that into 11.
            var (code, output) = Run(Install(), "CheckLicense dbalias secret");

            Assert.Equal(11, code);
            Assert.Equal("", output);
        }

        [Fact]
        public void CreateRoleReadsTheLicenceFileAndExitsWithTheRefusal()
        {
            string dir = Install();
            // Without a licence file the program exits 255 with a "file does not exist" message;
            // with an invalid file it exits 2 and prints nothing.
            var (code, output) = Run(dir, "CreateRole dbalias secret");
            Assert.Equal(255, code);
            Assert.Contains("Plik nie istnieje", output);

            File.WriteAllText(Path.Combine(dir, "License_168251.xml"), "<License><Placeholder/></License>");
            (code, output) = Run(dir, "CreateRole dbalias secret");
            Assert.Equal(2, code);
            Assert.Equal("", output);
        }

        [Theory]
        [InlineData(true, "CheckLicense dbalias", "Błędny argument")]
        [InlineData(true, "DropRole dbalias secret", "Nie rozpoznano argumentu")]
        [InlineData(false, "CheckLicense dbalias secret", "Can't load mmPartners")]
        public void WrongUseExits255(bool withPartners, string arguments, string message)
        {
            // Missing arguments, an unknown command and a missing partner library all exit 255
            // with their own message.
            var (code, output) = Run(Install(withPartners), arguments);

            Assert.Equal(255, code);
            Assert.Contains(message, output);
        }
    }
}
