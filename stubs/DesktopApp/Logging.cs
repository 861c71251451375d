// Stand-in for the desktop app's logger (Ixtelin.Synapse3.Logging.RzLogger): every entry goes to the trace listeners.
using System.Diagnostics;

namespace Ixtelin.Synapse3.Logging
{
    public static class RzLogger
    {
        public static void WriteLogs(string message)
        {
            Trace.WriteLine(message, "Log");
        }

        public static void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }

        public static void UIPerformanceTimeLog(string message)
        {
            Trace.WriteLine(message, "UIPerformance");
        }

        public static void FunctionExecutionTimeLog(string message)
        {
            Trace.WriteLine(message, "FunctionExecution");
        }

        public static void Error(string message)
        {
            Trace.TraceError(message);
        }
    }
}
