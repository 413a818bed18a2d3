// Stand-in for the printer vendor's setting command line tool (settingcmd.exe): the operations
// eula, retrieve, unpack, pack and apply that AppReg/lib/Brother/Command.cs runs as
// `settingcmd <operation> --arg "value" ...`. A settings package (.edpk) is a zip archive protected
// with the device password; retrieve and apply talk to the device (stubs/devices/brother.py) over
// HTTP at the --ip address. Exit code 0 on success, otherwise the error code the caller knows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Ionic.Zip;

namespace SettingCmd
{
    class Program
    {
        const int LicenceNotAgreed = 70001, PackFailed = 70003, UnpackFailed = 70004, DecryptFailed = 70016,
            BadParameter = 70009, WriteFailed = 80010, WrongPassword = 80005, InvalidFile = 80026, ConnectionError = 80015;

        static readonly string EulaFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eula.agreed");
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        static int Main(string[] args)
        {
            var options = new Dictionary<string, List<string>>();
            List<string> values = null;
            foreach (string arg in args.Skip(1))
            {
                if (arg.StartsWith("--"))
                    options[arg.Substring(2)] = values = new List<string>();
                else if (values != null)
                    values.Add(arg);
                else
                    return Fail(BadParameter, "unexpected " + arg);
            }
            string operation = args.Length > 0 ? args[0] : "";
            try
            {
                if (operation == "eula" && options.ContainsKey("agree"))
                {
                    File.WriteAllText(EulaFile, DateTime.Now.ToString("o"));
                    return 0;
                }
                if (!File.Exists(EulaFile))
                    return Fail(LicenceNotAgreed, "the licence agreement has not been accepted (eula --agree)");
                switch (operation)
                {
                    case "retrieve":
                        return Retrieve(Get(options, "ip"), Get(options, "password"), Get(options, "output"));
                    case "unpack":
                        return Unpack(Get(options, "file"), Get(options, "password"), Get(options, "unpackdir"));
                    case "pack":
                        if (!options.ContainsKey("packfiles") || options["packfiles"].Count == 0)
                            throw new ArgumentException("--packfiles");
                        return Pack(options["packfiles"].ToDictionary(Path.GetFileName, File.ReadAllText), Get(options, "password"), Get(options, "output"), PackFailed);
                    case "apply":
                        return Apply(Get(options, "ip"), Get(options, "password"), Get(options, "file"));
                    default:
                        return Fail(BadParameter, "unknown operation " + operation);
                }
            }
            catch (ArgumentException e)
            {
                return Fail(BadParameter, "missing or wrong parameter " + e.Message);
            }
        }

        static string Get(Dictionary<string, List<string>> options, string name)
        {
            if (!options.ContainsKey(name) || options[name].Count != 1)
                throw new ArgumentException("--" + name);
            return options[name][0];
        }

        static int Retrieve(string ip, string password, string output)
        {
            var reply = Device(ip, "retrieve", new Dictionary<string, object> { { "password", password } }, out int error);
            if (reply == null)
                return error;
            var files = ((Dictionary<string, object>)reply["files"]).ToDictionary(f => f.Key, f => (string)f.Value);
            return Pack(files, password, output, WriteFailed);
        }

        static int Unpack(string file, string password, string unpackdir)
        {
            try
            {
                Directory.CreateDirectory(unpackdir);
                using (ZipFile zip = ZipFile.Read(file))
                {
                    zip.Password = password;
                    zip.ExtractAll(unpackdir, ExtractExistingFileAction.OverwriteSilently);
                }
                return 0;
            }
            catch (Exception e) when (e is ZipException || e is IOException)
            {
                return Fail(UnpackFailed, e.Message);
            }
        }

        static int Pack(Dictionary<string, string> files, string password, string output, int failure)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(output)));
                using (var zip = new ZipFile { Password = password })
                {
                    foreach (var file in files)
                        zip.AddEntry(file.Key, file.Value, Encoding.UTF8);
                    zip.Save(output);
                }
                return 0;
            }
            catch (Exception e) when (e is ZipException || e is IOException || e is UnauthorizedAccessException)
            {
                return Fail(failure, e.Message);
            }
        }

        static int Apply(string ip, string password, string file)
        {
            var files = new Dictionary<string, object>();
            try
            {
                using (ZipFile zip = ZipFile.Read(file))
                    foreach (ZipEntry entry in zip)
                        using (var reader = new StreamReader(entry.OpenReader(password), Encoding.UTF8))
                            files[entry.FileName] = reader.ReadToEnd();
            }
            catch (Exception e) when (e is ZipException || e is IOException)
            {
                return Fail(DecryptFailed, e.Message);
            }
            if (!files.ContainsKey("Setting.json"))
                return Fail(InvalidFile, "no Setting.json in " + file);
            var reply = Device(ip, "apply", new Dictionary<string, object> { { "password", password }, { "files", files } }, out int error);
            return reply == null ? error : 0;
        }

        /// <summary>Posts a request to the device; null with the error code set when it fails.</summary>
        static Dictionary<string, object> Device(string ip, string path, Dictionary<string, object> request, out int error)
        {
            error = 0;
            try
            {
                using (var client = new WebClient { Proxy = null })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string reply = client.UploadString("http://" + ip + "/" + path, Json.Serialize(request));
                    return Json.Deserialize<Dictionary<string, object>>(reply);
                }
            }
            catch (WebException e)
            {
                var status = (e.Response as HttpWebResponse)?.StatusCode;
                error = Fail(status == HttpStatusCode.Unauthorized ? WrongPassword : status == HttpStatusCode.BadRequest ? InvalidFile : ConnectionError, e.Message);
                return null;
            }
        }

        /// <summary>Reports on stderr (stdout is the caller's) and gives the exit code.</summary>
        static int Fail(int code, string message)
        {
            Console.Error.WriteLine("settingcmd: error " + code + ": " + message);
            return code;
        }
    }
}
