using System;

namespace MMEDICA
{
    internal class Program
    {
        /// <summary>
        /// Expects exactly three arguments: the command, the database alias and the password. Any
        /// other count prints a message and exits with 255.
        /// </summary>
        private static int Main(string[] args)
        {
            int result;
            try
            {
                if (args.Length == 3)
                {
                    int exitCode = 255;
                    using (MMedica mmedica = new MMedica())
                    {
                        string password = args[2];
                        string login;
                        int number;
                        byte status;
                        if (!(args[0] == "CreateRole"))
                        {
                            if (!(args[0] == "CheckLicense"))
                            {
                                Console.WriteLine("Nie rozpoznano argumentu");
                                exitCode = 255;
                            }
                            else
                            {
                                number = 0;
                                status = mmedica.CLicense(args[1], "XPRESS", password, "18", out number);
                                // A non-zero native status becomes the exit code unchanged, in the
                                // range 1 to 255. With status 0, a number above 0 gives 0 and
                                // anything else gives 11.
                                if (status != 0)
                                {
                                    exitCode = (int)status;
                                }
                                else if (number > 0)
                                {
                                    exitCode = 0;
                                }
                                else
                                {
                                    exitCode = 11;
                                }
                            }
                        }
                        else
                        {
                            // The status byte from CreateRole becomes the exit code directly. The
                            // returned login is not used.
                            exitCode = (int)mmedica.CRole(args[1], "License_168251.xml", password, out login);
                        }
                    }
                    result = exitCode;
                }
                else
                {
                    Console.WriteLine("Błędny argument");
                    result = 255;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                result = 255;
            }
            return result;
        }

        private enum ExitCode
        {
            Success,
            ExpireLicense = 11,
            UnknownError = 255
        }
    }
}
