/*
 * Installs or removes a web application entry on a Brother device by running settingcmd.exe
 * through a fixed sequence: accept the EULA, retrieve the device settings package, unpack it, edit
 * Setting.json and possibly add or clear a CA certificate, then pack and apply the result.
 * RegisterApp and RemoveApp both delegate to configure, which differs only in whether it fills or
 * blanks the menu entry and certificate slot. All intermediate files live in a per-Uuid temp
 * folder under the tool directory that is deleted afterwards. Failures come back as false, with
 * the reason kept in the error field and read through GetErrorMessage.
 */
using AppReg.lib.Brother;
using AppReg.models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace AppReg.service.vendor
{
    public class BrotherService : IVendorService
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(BrotherService));
        private const string APP_ID_PREFIX = "xpressscan_";
        /// <summary>
        /// Holds the message of the last failed call; configure never resets it, so a later
        /// successful call leaves an earlier message in place.
        /// </summary>
        private string error = "";

        public string GetErrorMessage()
        {
            return error;
        }

        public bool RegisterApp(Device device, InstallData data)
        {
            return this.configure(true, device, data);
        }

        public bool RemoveApp(Device device, InstallData data)
        {
            return this.configure(false, device, data);
        }

        private bool configure(bool install, Device device, InstallData data)
        {
            bool status = false;
            // Menu entries are matched by this id, so the same Id always maps to the same slot;
            // for example, Id 7 becomes xpressscan_7.
            string appId = BrotherService.APP_ID_PREFIX + data.Id;
            // Joins four InstallData parts with slashes and appends the Uuid query; for example,
            // base a, vendor b, module c and Uuid d give a/b/c/default/index?uuid=d.
            string appUrl = data.BaseUrl + "/" + data.VendorUrl + "/" + data.ModuleUrl + "/default/index?uuid=" + data.Uuid;
            string program = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Tools\\Brother\\SettingCommand");
            // The tool is found relative to the executing assembly, and each request works in its
            // own folder named by Uuid, so calls with different Uuids write to different files.
            string working = System.IO.Path.Combine(program, "temp", data.Uuid);

            try
            {
                // Certificat validation
                if (string.IsNullOrEmpty(data.Certificate))
                {
                    this.error = "Nie znaleziono certyfikatu";
                    return false;
                }

                // The EULA is agreed before any other operation, and this one Command object is
                // reused for every later step by switching its operation.
                Command command = new Command("eula", null) { ToolPath = System.IO.Path.Combine(program, "settingcmd.exe") };
                command.AddArgument("agree");
                command.Execute();

                // Download settings
                string output = System.IO.Path.Combine(working, "output.edpk");
                command.ChangeOperation("retrieve");
                command.AddArgument("ip", device.Address);
                command.AddArgument("password", data.Password);
                command.AddArgument("output", output);
                // Downloads the device settings package to output.edpk using the device password.
                command.Execute();

                // Unpack settings
                string unpackdir = System.IO.Path.Combine(working, "unpack");
                command.ChangeOperation("unpack");
                command.AddArgument("file", output);
                command.AddArgument("password", data.Password);
                command.AddArgument("unpackdir", unpackdir);
                command.Execute();

                // Parse settings
                string settingPath = System.IO.Path.Combine(unpackdir, "Setting.json");
                // Deserializing into ExpandoObject turns nested JSON objects into ExpandoObjects
                // and arrays into List<object>, which is why the menu and certificate arrays are
                // cast to List<object> below. unpackFiles starts with this file and collects every
                // file that is packed back.
                dynamic settings = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(System.IO.File.ReadAllText(settingPath));
                List<string> unpackFiles = new List<string> { settingPath };
                // The null-conditional chain turns any missing level into null, so a settings file
                // without the menu is reported as an error instead of throwing.
                var applications = settings.settings?.administrator?.solutions?.solutions_application_entry?.menu as List<object>;
                if (applications == null)
                {
                    this.error = "Nie znaleziono listy aplikacji";
                    return false;
                }
                int applicationIndex = applications.FindIndex((dynamic x) => x.application_id == appId);
                if (applicationIndex != -1)
                {
                    // Existing application
                    if (install)
                    {
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].display_name = data.AppName;
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].url = appUrl;
                    }
                    else
                    {
                        // Empty configuration
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].application_id = "";
                        // Removal blanks all four fields instead of deleting the element, so the
                        // number of slots stays the same and the slot can be reused by a later
                        // install, which looks for an empty application_id.
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].display_name = "";
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].url = "";
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].argument = "";
                    }
                }
                else if (install)
                {
                    // Empty application
                    applicationIndex = applications.FindIndex((dynamic x) => x.application_id == "");
                    if (applicationIndex != -1)
                    {
                        // Only reached when installing an app that has no entry yet; the first
                        // slot with an empty application_id is taken and fully overwritten.
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].application_id = appId;
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].display_name = data.AppName;
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].url = appUrl;
                        settings.settings.administrator.solutions.solutions_application_entry.menu[applicationIndex].argument = "";
                    }
                    else
                    {
                        this.error = "Brak wolnego miejsca na aplikację";
                        return false;
                    }
                }
                // The solutions UI is only switched on during install and is never switched off on
                // removal. Removing an app that has no menu entry leaves the menu unchanged and
                // still continues to the certificate step.
                if (install && settings.settings?.administrator?.solutions?.solutions_enabled == false)
                {
                    // Ensure UI is enabled
                    settings.settings.administrator.solutions.solutions_enabled = true;
                }

                // Handle certificate
                X509Certificate2 certificate = new X509Certificate2(Encoding.ASCII.GetBytes(data.Certificate));
                // Receives the file name of the unpacked ca_certificate*.bin whose certificate
                // equals the supplied one, and stays empty if none matches.
                string deviceCert = "";

                // - find by thumbprint
                foreach (string file in System.IO.Directory.GetFiles(unpackdir, "ca_certificate*.bin"))
                {
                    X509Certificate2 deviceCertificate = new X509Certificate2(Encoding.ASCII.GetBytes(System.IO.File.ReadAllText(file)));
                    if (certificate.Equals(deviceCertificate))
                    {
                        deviceCert = System.IO.Path.GetFileName(file);
                        break;
                    }
                }

                // Install adds the certificate only when the device lacks it, and removal clears
                // it only when it was found; in the other two cases the certificate list is left
                // unchanged.
                if ((install && string.IsNullOrEmpty(deviceCert)) || (!install && !string.IsNullOrEmpty(deviceCert)))
                {
                    var certificates = settings.settings?.network?.certificate?.ca_certificate as List<object>;
                    if (certificates == null)
                    {
                        this.error = "Nie znaleziono listy certyfikatów";
                        return false;
                    }

                    if (install)
                    {
                        // Configure certificate
                        int certificateIndex = certificates.FindIndex((x) => x == null || string.IsNullOrEmpty(((dynamic)x)?.content_file));
                        // A slot is free when it is null or has no content_file, and the last slot
                        // is never used, so a list whose only free slot is the final one is
                        // treated as full.
                        if (certificateIndex != -1 && certificateIndex != (certificates.Count - 1))
                        {
                            // cert.crt is written next to Setting.json and added to unpackFiles so
                            // the pack step includes it.
                            System.IO.File.WriteAllText(System.IO.Path.Combine(unpackdir, "cert.crt"), data.Certificate);
                            unpackFiles.Add(System.IO.Path.Combine(unpackdir, "cert.crt"));

                            dynamic newCert = new System.Dynamic.ExpandoObject();
                            // certificate_id is one-based: a free slot at index 2 gets id 3.
                            newCert.certificate_id = certificateIndex + 1;
                            newCert.content_file = "cert.crt";
                            settings.settings.network.certificate.ca_certificate[certificateIndex] = newCert;
                        }
                        else
                        {
                            this.error = "Brak wolnego miejsca na nowy certyfikat";
                            return false;
                        }
                    }
                    else
                    {
                        // Clear certificate
                        int certificateIndex = certificates.FindIndex((dynamic x) => x != null && x.content_file == deviceCert);
                        if (certificateIndex != -1)
                        {
                            // Only content_file is blanked and certificate_id stays, which makes
                            // the slot count as free for a later install.
                            settings.settings.network.certificate.ca_certificate[certificateIndex].content_file = "";
                        }
                    }
                }

                // Save settings
                System.IO.File.WriteAllText(settingPath, JsonConvert.SerializeObject(settings));

                // Pack new settings
                string changed = System.IO.Path.Combine(working, "changed.edpk");
                // Setting.json has already been overwritten at this point. Pack bundles only the
                // files in unpackFiles, which are Setting.json and, if one was added, cert.crt,
                // using the same password.
                command.ChangeOperation("pack");
                command.AddArgument("packfiles", unpackFiles);
                command.AddArgument("password", data.Password);
                command.AddArgument("output", changed);
                command.Execute();

                // Update settings
                try
                {
                    command.ChangeOperation("apply");
                    command.AddArgument("ip", device.Address);
                    command.AddArgument("password", data.Password);
                    command.AddArgument("file", changed);
                    command.Execute();
                }
                catch (CommandException e)
                {
                    // A CommandException with Code 80032 from apply is swallowed and the method
                    // still returns true; any other code is rethrown to the outer handler.
                    if (e.Code != 80032)
                    {
                        throw e;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a rethrown CommandException, ends here with its message
                // stored; status is still false, so the method returns false.
                this.error = e.Message;
            }
            finally
            {
                try
                {
                    // Runs on every exit path, including the early returns, and deletion errors
                    // are ignored so they can't replace the result.
                    System.IO.Directory.Delete(working, true);
                }
                catch
                {
                }
            }
            return status;
        }
    }
}
