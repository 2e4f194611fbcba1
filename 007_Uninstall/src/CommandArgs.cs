/*
 * Keeps the parsed command-line options in the static Value, so any code can read them after
 * TryParseFrom runs; GetArgs turns them back into an argument array.
 */
using CommandLine;

namespace Uninstall
{
    public class CommandArgs
    {
        public static CommandArgs Value { get; private set; }

        public static bool TryParseFrom(string[] args)
        {
            try
            {
                Value = Parser.Default.ParseArguments<CommandArgs>(args).Value;
                return Value != null;
            }
            catch { return false; }
        }

        public static string[] GetArgs()
        {
            // Returns an empty array when nothing was parsed or when formatting fails, so callers
            // never get null.
            if(Value == null) { return new string[0]; }
            try
            {
                return Parser.Default.FormatCommandLineArgs(Value);
            }
            catch 
            {
                return new string[0];
            }
        }

        [Option('l', "app-location", Required = false, HelpText = "主程序的目录。")]
        public string AppLocation { get; set; }
    }
}
