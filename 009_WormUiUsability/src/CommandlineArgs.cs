/*
 * Static fields hold command-line values (firm, data source, credentials, report name, output and
 * extra arguments) as process-wide shared state; Arguments starts as an empty list.
 */
using System.Collections.Generic;
using Worm.Core;
using Mono.Options;

namespace Worm.Ui.Usability
{
    static class CommandlineArgs
    {
        public static string FirmName;
        public static string DatasourceName;

        public static bool ShowHelp;

        public static string UserName;
        public static string Password;

        public static string ReportName;
        public static string Output;

        public static List<string> Arguments = new List<string>();
    }
}
