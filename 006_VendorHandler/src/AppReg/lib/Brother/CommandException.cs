/*
 * Exception raised by Command; it keeps the operation, the message and, when the tool exited with
 * a non-zero code, that code.
 */
using System;

namespace AppReg.lib.Brother {
    [Serializable]
    class CommandException : Exception {
        public string Cmd;
        public string Msg;
        /// <summary>
        /// Null when the failure did not come from a process exit code.
        /// </summary>
        public int? Code;

        public CommandException() { }

        public CommandException(string cmd, string msg) : base("Błąd komendy " + cmd + ": " + msg) {
            Cmd = cmd;
            Msg = msg;
        }

        public CommandException(string cmd, string msg, int code) : base(string.Format("Błąd komendy {0}: {1} ({2})", cmd, msg, code)) {
            Cmd = cmd;
            Msg = msg;
            Code = code;
        }
    }
}
