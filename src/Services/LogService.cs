/*
 * Static entry points for info, error and debug log messages plus a shared debug tag, all callable
 * without an instance.
 */
using talreZa.Commerce.App.Common;
using System.Threading.Tasks;

namespace talreZa.Commerce.App.Services
{
    public static class LogService
    {
        public static string DebugTag { get; set; }

        public static async Task Info(string title, string logMessage)
        {
        }

        public static async Task Error(string title, string errorMessage, ErrorSeverity errorSeverity)
        {
        }

        public static async Task Debug(string tag, string debugMessage)
        {
        }
    }
}
