namespace SeldaTra
{
    /// <summary>
    /// Level of a log line. The callers use many spellings for the same few levels; each name
    /// carries the severity it stands for: 1 errors, 2 important messages and warnings,
    /// 3 information, 4 debugging, 5 tracing. Helper.WriteToLogFile writes a line when its
    /// severity is at or below the level the user chose (Document.LogLevel).
    /// </summary>
    public enum LoggingLevel
    {
        Error = 1, ERROR = 1, Errors = 1, ErrorLevel = 1, LOG_ERROR = 1, CriticalError = 1, nErrLog = 1,
        PRODUCTION_ERROR = 1, Exception = 1, Exceptions = 1, EXCEPTION = 1, Fatal = 1, Critical = 1,
        Blocker = 1, Severe = 1, Hang = 1, HIGH = 1, Major = 1,

        ImportantMessages = 2, Warn = 2, Warning = 2, Release = 2, RELEASE = 2, Production = 2,
        Level1 = 2, Level_1 = 2, LoggingLevel_1 = 2, Status = 2, LIFECYCLE = 2, OPERATIONS = 2,

        Info = 3, INFO = 3, Information = 3, INFORMATION = 3, Informational = 3, LOG = 3, Normal = 3,
        NormalLevel = 3, Medium = 3, MED = 3, Level2 = 3, Flow = 3, RESTAPI = 3, TROUBLESHOOT = 3,
        Diagnostic = 3, City = 3,

        Debug = 4, DEBUG = 4, debug = 4, Debugging = 4, DEVELOPMENT = 4, Level_3 = 4, LoggingLevel_3 = 4,
        Level4 = 4, LowLevel = 4, Minimum = 4, STACK = 4,

        Trace = 5, TRACE = 5, Verbose = 5, VeryLow = 5, LOCK = 5, LockData = 5
    }
}
