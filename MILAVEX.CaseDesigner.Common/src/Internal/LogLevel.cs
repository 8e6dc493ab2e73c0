/*
 * Logging levels ordered by verbosity; Information shares Info's value, 2.
 */
namespace MILAVEX.CaseDesigner.Common.Internal
{
    enum LogLevel
    {
        Error = 0,
        Warning = 1,
        Info = 2,
        Debug = 3,
        Trace = 4,
        Information = Info
    }
}
