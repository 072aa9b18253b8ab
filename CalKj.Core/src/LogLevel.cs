namespace CalKj.Core
{
    public enum LogLevel
    {
        /// <summary>
        /// Severe errors that cause premature termination.
        /// Expect these to be immediately visible on a status console.
        /// </summary>
        Critical = 1,

        /// <summary>
        /// Other runtime errors or unexpected conditions.
        /// Expect these to be immediately visible on a status console.
        /// </summary>
        Error = 2,

        /// <summary>
        /// Debug is for informational messages, typically used during debugging.
        /// </summary>
        Debug = 3,

        /// <summary>
        /// 	Verbose is for informational messages that contain a 
        /// 	more detailed formof debug info. 
        /// 	In some cases might contain some sensitive information, so 
        /// 	enabling this log level on production is not recommended.
        /// </summary>
        Verbose = 4,

        /// <summary>
        /// 	Warning is for informational messages that highlight an potential issue 
        /// 	like using deprecated APIs, non optimal algorithms, etc.
        /// </summary>
        Warning = 5,

        /// <summary>
        /// 	Information messages which are normally enabled in production 
        /// 	and highlight useful information to track the application running.
        /// </summary>
        Info = 6
    }
}
