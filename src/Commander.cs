/*
 * Wraps a single NLog logger so callers can log, by level, either a plain message or an exception,
 * with SqlException taking its own overload.
 */
using NLog;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DepoSevk
{
    public class Commander
    {
        /// <summary>
        /// The logger is named after the class that creates it, Commander, so all entries share
        /// that logger name.
        /// </summary>
        Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public Commander() { }
        /// <summary>
        /// string mesaj gönderilir
        /// </summary>
        /// <param name="loglevel"></param>
        /// <param name="Message"></param>
        public void WriteLog(LogLevel loglevel, string Message)
        {
            logger.Log(loglevel, Message);
        }
        /// <summary>
        /// System.Exception events gönderilir
        /// </summary>
        /// <param name="loglevel"></param>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        public void WriteLog(LogLevel loglevel, string Message, Exception ex)
        {
            logger.Log(loglevel, ex, Message);
        }

        /// <summary>
        /// System.Data.SqlClient.SqlException events gönderilir
        /// </summary>
        /// <param name="loglevel"></param>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        public void WriteLog(LogLevel loglevel, string Message, SqlException ex)
        {
            // An argument whose static type is SqlException binds here rather than to the
            // Exception overload, being the more specific match.
            logger.Log(loglevel, ex, Message);
        }
    }
}
