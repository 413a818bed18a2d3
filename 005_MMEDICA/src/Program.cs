/*
 * Command-line entry point that expects exactly three arguments: an operation name, a database
 * alias and a password. CheckLicense calls CLicense with fixed login and module values and maps
 * the outcome to an exit code. CreateRole calls CRole with a fixed license file name and returns
 * its status directly. Any other argument count, an unknown operation or an exception gives exit
 * code 255.
 */
using System;

namespace MMEDICA
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            int result;
            try
            {
                if (args.Length == 3)
                {
                    // The 255 default stays in place when the operation name matches neither
                    // branch.
                    int exitCode = (int)ExitCode.UnknownError;
                    using (MMedica mmedica = new MMedica())
                    {
                        string password = args[2];
                        string login;
                        int number;
                        byte status;
                        if (args[0] != "CreateRole")
                        {
                            if (args[0] != "CheckLicense")
                            {
                                Console.WriteLine("Nie rozpoznano argumentu");
                                exitCode = (int)ExitCode.UnknownError;
                            }
                            else
                            {
                                // A nonzero native status becomes the exit code unchanged. On
                                // status 0, number decides: for example, number 3 gives 0 and
                                // number 0 gives 11.
                                status = mmedica.CLicense(args[1], "XPRESS", password, "18", out number);
                                if (status != 0)
                                {
                                    exitCode = status;
                                }
                                else if (number > 0)
                                {
                                    exitCode = (int)ExitCode.Success;
                                }
                                else
                                {
                                    exitCode = (int)ExitCode.ExpireLicense;
                                }
                            }
                        }
                        else
                        {
                            // The byte status converts to int implicitly. The returned login is
                            // not used here.
                            exitCode = mmedica.CRole(args[1], "License_168251.xml", password, out login);
                        }
                    }
                    result = exitCode;
                }
                else
                {
                    Console.WriteLine("Błędny argument");
                    result = (int)ExitCode.UnknownError;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                result = (int)ExitCode.UnknownError;
            }
            return result;
        }

        /// <summary>
        /// 255 equals the byte.MaxValue that MMedica returns on its own failures, so both kinds of
        /// failure surface as the same exit code.
        /// </summary>
        private enum ExitCode
        {
            Success,
            ExpireLicense = 11,
            UnknownError = 255
        }
    }
}
