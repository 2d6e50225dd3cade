using System;

namespace VALRADOR.IO {
    /// <summary>
    /// Describes a logging method.
    /// </summary>
    public interface ILogger : IDisposable {
        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="msg">Message to log. This is formatted by the logger.</param>
        void LogMessage(string msg);
    }
}
