/*
 * Recognizes a single fixed command word and answers it with a message on the interpreter's big
 * display box; the license check runs once before first use.
 */
using System.ComponentModel;

namespace Interpreter.Commands {
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class CommandValidator {
        internal CommandValidator() { }

        static CommandValidator() {
            LicenseManager.Validate(typeof(CommandValidator));
        }

        /// <summary>
        /// Exact, case-sensitive match; returns false for any other text so the caller can try
        /// other handling.
        /// </summary>
        public static bool TryHandleCommand(string command, norvoTia.Utility.sdInterpreter interpreter) {
            if (command == "DOSEARC") {
                interpreter.RaiseUpdateBigDisplayBox("否则为结尾命令!");
                return true;
            }

            return false;
        }
    }
}
