/*
 * Shared fixtures for the domain tests, with tests for print-job files and scan jobs. Spool points
 * the spooler and temp settings at one temporary root per process before SpoolerHelper reads them;
 * NewUser and NewDevice create rows and reread them from the database; Write puts test bytes into
 * a temp file. The print-job test stores a file encrypted, reads it back, records statuses, checks
 * device capabilities and removes it; the scan test claims a queued job, fills file-name and path
 * templates, stores template parameters and deletes the job's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MeltaVex;
using MeltaVex.Domain;
using MeltaVex.Helper;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Print-job files and scan jobs, on the restored database.</summary>
    [Collection("Database")]
    public class MeltaVexDomainFilesTests
    {
        /// <summary>
        /// Null until Spool first runs; afterwards it marks the settings as already written for
        /// this process.
        /// </summary>
        private static string root;

        /// <summary>
        /// Points the spooler and temp settings at a temporary folder, in the settings' own Windows form
        /// (bin\spooler, which MONO_IOMAP=all maps), before SpoolerHelper reads them once per process.
        /// </summary>
        internal static void Spool()
        {
            if (root != null)
                return;
            root = Programs.TempDir();
            AdConfig.Set("spooler_directory", Path.Combine(root, "bin\\spooler"));
            AdConfig.Set("temp_directory", Path.Combine(root, "tmp"));
            Directory.CreateDirectory(Spooler());
            Directory.CreateDirectory(Temp());
        }

        // Read apart from the test bodies: Mono runs SpoolerHelper's initialiser when it compiles a method that reads it.
        [MethodImpl(MethodImplOptions.NoInlining)] internal static string Spooler() => SpoolerHelper.SpoolerDirectory;
        [MethodImpl(MethodImplOptions.NoInlining)] internal static string Temp() => SpoolerHelper.TempDirectory;

        internal static AdUser NewUser(string login, string email = null, bool active = true)
        {
            var group = Model<AdUserGroup>.Create(new AdUserGroup { Name = login + "-group", Active = true });
            var user = Model<AdUser>.Create(new AdUser { Login = login, Firstname = "Jan", Lastname = "Nowak", Email = email,
                Active = active, IdUserGroup = group.Id, SmbHomedir = "\\\\srv\\" + login });
            // Reread with Refresh so callers get the row as stored, not the instance that was
            // passed to Create.
            return Model<AdUser>.FindUnique(x => x.Id == user.Id, CacheMode.Refresh);
        }

        /// <summary>
        /// Each new device group gets an explicit id counting up from 1001, so ids do not repeat
        /// within the process.
        /// </summary>
        private static int groups = 1000;

        internal static AdDevice NewDevice(string ip, int group = 0)
        {
            // Group 0 means the device gets a fresh group of its own.
            if (group == 0)
                group = Model<AdDeviceGroup>.Create(new AdDeviceGroup { Id = ++groups, Name = "floor", Active = 1 }).Id;
            var device = Model<AdDevice>.Create(new AdDevice { IdDeviceGroup = group, Login = "admin", Password = "pw", IpAddress = ip,
                Name = "mfp", Serial = "SN" + ip, Active = 1, IdTemplate = Model<AdTemplate>.Create(new AdTemplate()).Id });
            return Model<AdDevice>.FindUnique(x => x.Id == device.Id, CacheMode.Refresh);
        }

        internal static string Write(string name, byte[] data)
        {
            // Data goes into a folder from Programs.TempDir, and the full path is returned for use
            // as a source file.
            string path = Path.Combine(Programs.TempDir(), name);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Fact]
        public void PrintJobFilesAreStoredEncryptedReadBackAndRemoved()
        {
            Spool();
            // With encryption on, PutFile returns true and the stored bytes differ from the
            // source.
            AdConfig.Set("encrypt_file", "1");
            var user = NewUser("pjfiles");
            byte[] data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 3)).ToArray(), image = { 1, 2, 3, 4, 5 }, image2 = { 9, 8 };
            // The name follows the "<user id>_<name>.pjl" form that IsValidFileName accepts.
            string name = user.Id + "_job.pjl", src = Write(name, data);

            var file = new FwFile { Path = name, Name = "report.pdf", UserId = user.Id, Copies = 1, MediaSize = "A3Paper", Duplex = "Longside", Language = "PS" };
            // PutFile moves the source into the spooler folder and points Path at the new
            // location.
            Assert.True(file.PutFile(src));
            Assert.False(File.Exists(src));
            Assert.Equal(Path.Combine(Spooler(), name), file.Path);
            Assert.NotEqual(data, File.ReadAllBytes(file.Path).Take(data.Length));
            // PutImage moves the images and keeps their names joined by ';'.
            file.PutImage(new List<string> { Write("p1.png", image), Write("p2.png", image2) });
            Assert.Equal("p1.png;p2.png", file.PathImage);
            Model<FwFile>.Create(file);

            // GetFile returns a decrypted copy with the original bytes; an image index past the
            // list yields "" from GetImage and null from GetImageContent.
            string copy = file.GetFile();
            Assert.Equal(data, File.ReadAllBytes(copy));
            Assert.Equal(image, File.ReadAllBytes(file.GetImage(0)));
            Assert.Equal(image2, file.GetImageContent(1));
            Assert.Equal("", file.GetImage(2));
            Assert.Null(file.GetImageContent(2));

            // Saving status NEW adds a row of type 1; an options change adds type 8 with the
            // changed options as JSON.
            file.SaveStatus(StatusType.NEW);
            ChangeOptionsStatusHelper.Save(file, new OptionsDescription { Copies = 2, Color = "Color", Duplex = "Oneside" });
            var statuses = Model<RpStatus>.FindMany(x => x.FwFile.Id == file.Id).OrderBy(x => x.Id).ToList();
            Assert.Equal(new short[] { 1, 8 }, statuses.Select(x => x.Type));
            Assert.Equal("{\"Color\":\"Color\",\"Copies\":2,\"Duplex\":\"Oneside\"}", statuses[1].Description);

            // Reread by name, the file carries its last status 8 and keeps its encryption data, so
            // it still decrypts.
            var found = FwFile.GetFileByName(name, CacheMode.Refresh);
            Assert.Equal((short?)8, found.LastStatus);
            Assert.NotNull(found.Encrypt);
            Assert.Equal(data, File.ReadAllBytes(found.GetFile()));
            Assert.Equal(file.Id, FwFile.GetFileByNameAndUser(name, user.Id).Id);
            // The lookup is bound to the user, and with skipNew set this file is not returned.
            Assert.Null(FwFile.GetFileByNameAndUser(name, user.Id + 1));
            Assert.Null(FwFile.GetFileByNameAndUser(name, user.Id, skipNew: true));
            Assert.Equal(1, FwFile.CountUserFiles(user.Id));

            // The device must support A3, duplex and the page language; without a function list it prints anything.
            var device = new AdDevice { Function = "A3,Duplex,PCL6" };
            // PS is not in the device's list, so the job is refused until its language is PCL6.
            Assert.False(file.checkFileForPrint(device));
            file.Language = "PCL6";
            Assert.True(file.checkFileForPrint(device));
            // An A3 job is refused by a device whose list lacks A3, while a device without a list
            // takes the job.
            Assert.False(new FwFile { Path = "1_a3.pjl", MediaSize = "A3Paper" }.checkFileForPrint(new AdDevice { Function = "Duplex" }));
            Assert.True(file.checkFileForPrint(new AdDevice()));

            // Copy keeps the same Id, takes the new file name and drops the encryption data.
            var dup = file.Copy("other_job.pjl");
            Assert.Equal(file.Id, dup.Id);
            Assert.Equal("other_job.pjl", dup.Filename);
            Assert.Null(dup.Encrypt);

            // Remove deletes the job file and its images from the spooler but keeps the row, now
            // of type DELETE, which the lookup with true still finds.
            found.Remove();
            Assert.False(File.Exists(file.Path));
            Assert.False(File.Exists(Path.Combine(Spooler(), "p1.png")));
            Assert.Equal((int)FileType.DELETE, FwFile.GetFileByName(name, CacheMode.Refresh).Type);
            Assert.Equal(file.Id, FwFile.GetFileByNameAndUser(name, user.Id, CacheMode.Refresh, true).Id);

            // Without encryption the file is moved as it is.
            AdConfig.Set("encrypt_file", "0");
            var plain = new FwFile { Path = user.Id + "_plain.pjl", UserId = user.Id };
            // Without encryption PutFile returns false, and the stored file and the copy from
            // GetFile both hold the source bytes.
            Assert.False(plain.PutFile(Write("in.pjl", data)));
            Assert.Equal(data, File.ReadAllBytes(plain.Path));
            Assert.Equal(data, File.ReadAllBytes(plain.GetFile()));
            // A job with no images stored, and one whose image list came out empty.
            Assert.Equal("", plain.GetImage(0));
            plain.PutImage(new List<string>());
            Assert.Null(plain.GetImageContent(0));

            // Only "<digits>_<name>.pjl" passes: an extra underscore, a non-digit prefix, another
            // extension or null fail.
            Assert.True(FwFile.IsValidFileName("12_job.pjl"));
            Assert.False(FwFile.IsValidFileName("a_b_c.pjl"));
            Assert.False(FwFile.IsValidFileName("12_job.pdf"));
            Assert.False(FwFile.IsValidFileName(null));
        }

        [Fact]
        public void ScanJobsAreClaimedNamedAndCleanedUp()
        {
            Spool();
            var user = NewUser("scanner");
            var device = NewDevice("127.0.0.21");
            // {foo} is a placeholder the template does not know, and %ji stands for the job id.
            var template = Model<AdShareTemplate>.Create(new AdShareTemplate { Name = "scan to home",
                Filename = "{user_login}_{scan_no}_{foo}_%ji", Filepath = "{user_homedir}\\{user_group}\\{device_sn}" });
            string converted = Write("scan.txt", new byte[] { 2 });
            // Two jobs of type 77 share one template; ConvertFiles lists converted outputs split
            // by '|', the second of which never exists.
            foreach (string file in new[] { "a.pdf", "b.pdf" })
                Model<AdJob>.Create(new AdJob { Type = 77, IdUser = user.Id, IdDevice = device.Id, ShareTemplate = template, File = Write(file, new byte[] { 1 }), ConvertFiles = converted + "|" + converted + ".none" });

            Assert.Equal(2, AdJob.CountJobs(77, AdJobState.New));
            // GetNext claims one New job and moves it to Pending, leaving one New; a type with no
            // jobs returns null.
            var job = AdJob.GetNext(77, (int)AdJobState.New, (int)AdJobState.Pending);
            Assert.Equal(1, AdJob.CountJobs(77, AdJobState.Pending));
            Assert.Equal(1, AdJob.CountJobs(77, AdJobState.New));
            Assert.Null(AdJob.GetNext(78, 0, 1));

            // A second value for the same key replaces the first in the Input JSON.
            job.addInput("scan_no", "0042");
            job.addInput("scan_no", "0043");
            Assert.Equal("{\"scan_no\":\"0043\"}", job.Input);
            // Login, scan_no from Input and the job id are filled in, while {foo} stays as
            // written.
            Assert.Equal("scanner_0043_{foo}_" + job.Id, job.GetDynamicFileName());
            Assert.Equal("\\\\srv\\scanner\\scanner-group\\SN127.0.0.21", template.GetDynamicFilePath(job));
            Assert.Equal("\\\\srv\\scanner\\scanner-group\\SN127.0.0.21", template.GetDynamicFilePath(user, device));
            // Without a job, scan_no stays unfilled and %ji becomes 0.
            Assert.Equal("scanner_{scan_no}_{foo}_0", template.GetDynamicFileName(user, device));
            // %Y becomes the current year and {user_fname} the first name "Jan".
            Assert.Equal(DateTime.Now.Year + "-Jan", template.GetDynamicText(job, "%Y-{user_fname}"));

            // A parameter is stored and linked to the template on first use, and updated afterwards.
            template.SaveParameter("last_no", "7");
            var reloaded = Model<AdShareTemplate>.FindUnique(x => x.Id == template.Id, CacheMode.Refresh);
            Assert.Equal("7", reloaded.GetParameterValue("last_no"));
            reloaded.SaveParameter("last_no", "8");
            Assert.Equal("8", Model<AdShareTemplate>.FindUnique(x => x.Id == template.Id, CacheMode.Refresh).GetParameterValue("last_no"));
            // Saving the parameter twice leaves a single row.
            Assert.Equal(1, Model<AdParameter>.RowCount(x => x.Name == "last_no"));

            // Each job has its own temp folder, <temp>/jobs/<id>.
            string temp = job.GetTempFolder();
            Assert.Equal(Path.Combine(Temp(), "jobs", job.Id.ToString()), temp);
            File.WriteAllText(Path.Combine(temp, "page1.tif"), "x");
            // DeleteAllFiles removes that folder with its pages, the converted file and the job
            // file, and marks the row Deleted 1, while the listed file that never existed does not
            // stop it.
            job.DeleteAllFiles();
            Assert.False(Directory.Exists(temp));
            Assert.False(File.Exists(converted));
            Assert.False(File.Exists(job.File));
            Assert.Equal(1, Model<AdJob>.FindUnique(x => x.Id == job.Id, CacheMode.Refresh).Deleted);
        }
    }
}
