/*
 * A success flag paired with a message describing the outcome.
 */
using System;

namespace AppReg.models {
    public class InstallResult {
        public bool Result { get; set; }

        public String Message { get; set; }

        public InstallResult(bool result, string message) {
            Result = result;
            Message = message;
        }
    }
}
