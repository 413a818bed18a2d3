/*
 * Runs an external command-line tool as a hidden process and turns its exit code into a message or
 * an exception. The caller sets ToolPath, builds the argument set through the constructor or
 * AddArgument, then calls Execute. Execute joins the operation and each argument into one command
 * line of the form operation --key "value", waits for the process to end, and keeps the exit code
 * in _errorCode. GetLastError reads that field, so it reflects the most recent Execute.
 * ChangeOperation resets the code and clears the arguments so the same instance can run another
 * operation.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace AppReg.lib.Brother {
    class Command {
        public string ToolPath { get; set; }

        private string _operation;

        /// <summary>
        /// Keys are option names without leading dashes; a null value marks a bare flag.
        /// Dictionary.Add throws ArgumentException on a duplicate key, so the same option cannot be
        /// added twice.
        /// </summary>
        private readonly Dictionary<string, string> _arguments = new Dictionary<string, string>();

        /// <summary>
        /// Stays -1 until a process has exited; -1 maps to the generic command-error text in
        /// GetErrorFromCode.
        /// </summary>
        private int _errorCode;

        /// <summary>
        /// A supplied dictionary is used as the argument store itself, so later AddArgument and
        /// ChangeOperation calls change the caller's dictionary, and its values reach the command
        /// line without going through EscapeValue.
        /// </summary>
        public Command(string operation, Dictionary<string, string> arguments = null) {
            _operation = operation;

            if (arguments != null) {
                _arguments = arguments;
            }
        }

        public void AddArgument(string argument) {
            _arguments.Add(argument, null);
        }

        public void AddArgument(string argument, string value) {
            _arguments.Add(argument, EscapeValue(value));
        }

        /// <summary>
        /// Items are joined with quote-space-quote so that, once Execute adds the outer quotes,
        /// each item is its own quoted token: ["a","b"] becomes a" "b, which is emitted as --key
        /// "a" "b". An empty list yields an empty string, which Execute emits as a bare flag.
        /// </summary>
        public void AddArgument(string argument, List<string> value) {
            var valueString = string.Join("\" \"", value.Select(EscapeValue));
            _arguments.Add(argument, valueString);
        }

        /// <summary>
        /// Escapes a value for placement inside double quotes under the Windows argument-parsing
        /// rules. Backslashes are counted rather than copied, because their meaning depends on the
        /// next character.
        /// </summary>
        private static string EscapeValue(string value) {
            if (string.IsNullOrEmpty(value)) {
                return value;
            }
            var result = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                // Before a quote, each pending backslash is doubled and one more escapes the quote
                // itself, so a\"b becomes a\\\"b. Before any other character, the backslashes are
                // copied unchanged.
                result.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                result.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled because Execute appends a closing quote: C:\dir\
            // becomes C:\dir\\, so the final quote is not escaped.
            result.Append('\\', backslashes * 2);
            return result.ToString();
        }

        /// <summary>
        /// ToolPath is kept, so only the operation and its arguments change between runs.
        /// </summary>
        public void ChangeOperation(string operation) {
            _errorCode = -1;
            _operation = operation;
            _arguments.Clear();
        }

        /// <summary>
        /// Any failure while starting or waiting for the process, such as a missing ToolPath, is
        /// rethrown as a CommandException without a code. A non-zero exit code gives a
        /// CommandException that carries the code and its mapped message.
        /// </summary>
        public void Execute() {
            _errorCode = -1;
            if (string.IsNullOrEmpty(_operation)) {
                throw new CommandException("", "Nie określono operacji");
            }

            try {
                using (Process process = new Process()) {
                    var command = new StringBuilder(_operation);
                    if (_arguments.Count > 0) {
                        foreach (KeyValuePair<string, string> arg in _arguments) {
                            // Arguments are emitted in dictionary enumeration order. A null or
                            // empty value produces only the --key flag.
                            command.Append(" --" + arg.Key);
                            if (!string.IsNullOrEmpty(arg.Value)) {
                                command.Append(" \"" + arg.Value + "\"");
                            }
                        }
                    }
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.FileName = ToolPath;
                    process.StartInfo.Arguments = command.ToString();
                    process.Start();
                    // Blocks with no timeout until the tool exits. Output is not redirected.
                    process.WaitForExit();
                    _errorCode = process.ExitCode;
                }
            } catch (System.Exception e) {
                throw new CommandException(_operation, e.Message);
            }

            // This check sits outside the try, so the catch does not rewrap this code-carrying
            // exception into one without a code.
            if (_errorCode != 0) {
                throw new CommandException(_operation, GetLastError(), _errorCode);
            }
        }

        public string GetLastError() {
            return GetErrorFromCode(_errorCode);
        }

        /// <summary>
        /// The table is rebuilt on every call. An unknown code returns the fixed prefix followed by
        /// the number, so 12345 ends in ": 12345". Because 0 is not in the table, calling
        /// GetLastError after a successful run also returns that form.
        /// </summary>
        public string GetErrorFromCode(int code) {
            Dictionary<int, string> errors = new Dictionary<int, string>
            {
                { -1,"Błąd komendy" },
                { 80009, "Konto administratora zablokowane" },
                { 80023, "Już aktywowano" },
                { 80054, "Już ustawiono" },
                { 80030, "Cannot convert to PJL" },
                { 80031, "Cannot convert to Setting file" },
                { 80015, "Błąd łączności" },
                { 80032, "Deploy results mismatch" },
                { 80035, "Wewnętrzny błąd urządzenia" },
                { 80007, "Urządzenie jest zajęte" },
                { 80011, "Nie znaleziono pliku" },
                { 80010, "Błąd zapisu pliku" },
                { 80033, "Wymagana aktualizacja firmware" },
                { 80052, "Błąd wewnętrzny" },
                { 80029, "Invalid deploy setting file" },
                { 80026, "Nieprawidłowy plik" },
                { 80022, "Błąd licencji" },
                { 80034, "Wymagana nowa wersja schematu" },
                { 80008, "Niewspierane" },
                { 80067, "Częściowo ukończone" },
                { 80005, "Nieprawidłowe hasło" },
                { 80012, "Błąd uprawnień" },
                { 80006, "Niepoprawny numer seryjny" },
                { 80014, "Błąd komunikacji z serwerem" },
                { 80021, "Upłynął czas sesji" },
                { 80013, "Błąd komunikacji SNMP" },
                { 80055, "Błąd zabezpieczeń SNMP v3" },
                { 80068, "Rozwiązanie niewspierane" },

                { 80020, "Niautoryzowana próba dostępu" },
                { 80203, "Universal Print Internal error" },
                { 80205, "Universal Print Internal error – Length excess" },
                { 80201, "Universal Print Internal error – Unready" },
                { 80204, "Universal Print Internal error – Unsupported" },
                { 80202, "Universal Print Registration Refused" },

                { 80071, "Należy zmienić hasło początkowe" },
                { 80083, "Należy zmienić hasło początkowe" },

                { 70001, "Wymagana zgoda licencji" },
                { 70002, "Failed to convert due to the wrong file or version" },
                { 70003, "Nie udało się utworzyć paczki" },
                { 70004, "Nie udało się wypakować paczki" },
                { 70007, "Błąd odczytu danych sieciowych z pliku" },
                { 70009, "Niepoprawny parametr" },
                { 70010, "Failed to execute the functions using the deployment profile in one or more devices" },
                { 70011, "Wrong deployment profile" },
                { 70012, "Wrong delimiter" },
                { 70013, "The new administrator password has fewer than eight characters" },
                { 70014, "The new administrator password is weak" },
                { 70015, "Failed to decrypt the DKEY file" },
                { 70016, "Failed to decrypt the deployment profile" },
                { 70017, "Failed to apply filter" },
            };
            if (errors.ContainsKey(code)) {
                string result;
                errors.TryGetValue(code, out result);
                return result;
            }
            return "Niezdefiniowany kod błędu: " + code;
        }

    }
}
