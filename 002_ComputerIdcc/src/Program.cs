/*
 * Prints the result of MeltaVex.License.ComputerId.GetComputerID() and exits with 0, or prints any
 * exception's message and exits with 255.
 */
using System;

namespace ComputerIdcc {
    class Program {
        static int Main(string[] args) {
            int res = 0;

            try {
                Console.WriteLine(MeltaVex.License.ComputerId.GetComputerID());
            } catch (Exception exc) {
                Console.WriteLine(exc.Message);
                res = 255;
            }

            return res;
        }
    }
}
