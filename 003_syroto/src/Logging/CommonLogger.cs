/*
 * Sends log messages to a Windows Forms debug box, to the console and to log4net loggers. Every
 * overload ends in Log(text, logType, log). That method adds a level prefix and an optional thread
 * id and timestamp, then checks the level threshold. If the message passes, it is queued for a
 * background worker or written to the console. The unprefixed text always goes on to log4net. The
 * worker, queueLogs and the newLogsAvailable event are shared state: the worker drains the queue,
 * joins entries of the same colour and marshals each batch to the UI thread, where LogDebugBox
 * appends, colours and trims the text.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using syroto.Utils;
using log4net;
using log4net.Repository.Hierarchy;

namespace syroto.Logging
{
    public static class CommonLogger
    {
        #region delegates

        /// <summary>
        /// Has the same signature as LogDebugBox(String, Color), so the worker thread can pass that
        /// method to MainForm.Invoke.
        /// </summary>
        public delegate void LogDelegate(String text, Color color);

        #endregion

        #region variables

        /// <summary>
        /// Bit flags tested with &amp; in Log; None adds neither a thread id nor a timestamp.
        /// </summary>
        private static LogOptions logOptions = LogOptions.None;

        /// <summary>
        /// Log-Optionen.
        /// </summary>
        public static LogOptions LogOptions
        {
            get
            {
                return logOptions;
            }

            set
            {
                logOptions = value;
            }
        }

        #endregion

        #region static methods

        /// <summary>
        /// Schreibt einen Text in die Debug-Box.
        /// </summary>
        /// <param name="text">Der auszugebende Text.</param>
        public static void LogDebugBox(String text)
        {
            // Color.Empty sends the other overload down its plain AppendText path, with no
            // selection or colouring.
            CommonLogger.LogDebugBox(text, Color.Empty);
        }

        /// <summary>
        /// Schreibt einen Text in die Debug-Box.
        /// </summary>
        /// <param name="text">Der auszugebende Text.</param>
        /// <param name="color">Die Textfarbe.</param>
        public static void LogDebugBox(String text, Color color)
        {
            // Colouring happens only when the box is a RichTextBox and a real colour was given;
            // any other box, or Color.Empty, just appends.
            if ((CommonConstants.DebugBox is RichTextBox) && color != Color.Empty)
            {
                RichTextBox rtb = (RichTextBox)CommonConstants.DebugBox;
                // The length is taken before appending, so the selection covers exactly the new
                // text and colours nothing earlier.
                int start = rtb.TextLength;
                rtb.AppendText(text);
                rtb.Select(start, text.Length);
                rtb.SelectionColor = color;
                // Collapsing the selection to the end stops later appends from inheriting the
                // colour and puts the caret where ScrollToCaret scrolls to.
                rtb.Select(rtb.TextLength, 0);
            }
            else
            {
                CommonConstants.DebugBox.AppendText(text);
            }

            if (CommonConstants.DebugBox.Lines.Length > CommonConstants.DebugBoxLineLimit)
            {
                // Trims to 80% of the limit rather than to the limit itself, so trimming does not
                // run on every append; e.g. a limit of 1000 keeps 800 lines.
                int maxZeilen = CommonConstants.DebugBoxLineLimit * 8 / 10;
                String[] zeilen = new String[maxZeilen];
                // Copies the newest maxZeilen lines, from the end of the array, so the oldest
                // lines are dropped.
                Array.Copy(CommonConstants.DebugBox.Lines, CommonConstants.DebugBox.Lines.Length - maxZeilen, zeilen, 0, maxZeilen);
                CommonConstants.DebugBox.Lines = zeilen;
            }
            
            CommonConstants.DebugBox.ScrollToCaret();
        }

        #region CommonLogger

        /// <summary>
        /// Looks up the logger named "Telnet" only once. If log4net has no level configured for it,
        /// it is treated as absent and stays null for the rest of the process, because
        /// checkedForTelnetLogger blocks any further lookup.
        /// </summary>
        private static ILog TelnetLogger
        {
            get
            {
                // verhindert das Laden von nicht vorhandenen log4net-LogAppendern
                if (telnetLogger == null && checkedForTelnetLogger == false)
                {
                    telnetLogger = LogManager.GetLogger("Telnet");

                    if (((Logger)telnetLogger.Logger).Level == null) telnetLogger = null;
                    
                    checkedForTelnetLogger = true;
                }
                return telnetLogger;
            }
        }
        private static Boolean checkedForTelnetLogger = false;
        private static ILog telnetLogger = null;

        /// <summary>
        /// Overloads with args run String.Format first, so braces in text are read as placeholders;
        /// the overloads without args pass text through unchanged.
        /// </summary>
        public static void Log(LogType logType, ILog log, String text, params object[] args)
        {
            Log(String.Format(text, args), logType, log);
        }

        public static void Log(LogType logType, String text, params object[] args)
        {
            Log(String.Format(text, args), logType);
        }

        public static void Log(ILog log, String text, params object[] args)
        {
            Log(String.Format(text, args), LogType.Info, log);
        }

        public static void Log(String text, params object[] args)
        {
            Log(String.Format(text, args));
        }

        public static void Log(String text)
        {
            // Passing a null log makes Log fall back to CommonConstants.LogInLog4net.
            CommonLogger.Log(text, LogType.Info, null);
        }

        public static void Log(String text, LogType logType)
        {
            CommonLogger.Log(text, logType, null);
        }

        /// <summary>
        /// Created on the first debug-box message; the queue and the event below are shared between
        /// Log callers and this worker.
        /// </summary>
        static Thread threadProcessLogQueue = null;
        static ManualResetEvent newLogsAvailable = new ManualResetEvent(false);
        static Queue<LogData> queueLogs = new Queue<LogData>();

        public static void Log(String text, LogType logType, ILog log)
        {
            // A null text writes nothing anywhere, not even to log4net.
            if (text == null)
            {
                return;
            }

            string logString;
            // Debug and Info text is left unchanged; the other levels get a word prefix that only
            // the box and console see.
            switch (logType)
            {
                case LogType.Debug:
                    logString = text;
                    break;
                case LogType.Info:
                    logString = text;
                    break;
                case LogType.Warning:
                    logString = String.Format("Warnung: {0}", text);
                    break;
                case LogType.Error:
                    logString = String.Format("Error: {0}", text);
                    break;
                case LogType.Fatal:
                    logString = String.Format("Fatal: {0}", text);
                    break;
                default:
                    logString = text;
                    break;
            }

            // log thread id
            if ((logOptions & LogOptions.LogThreadInText) != 0)
            {
                // The thread id is added before the timestamp, so the timestamp ends up outermost,
                // as in "[time]  [id]  Warnung: text".
                logString = String.Format("[{0}]  {1}", Thread.CurrentThread.ManagedThreadId, logString);
            }
            // local date / time prefix
            if ((logOptions & (LogOptions.LogTimeInText | LogOptions.LogDateInText)) != 0)
            {
                DateTime currentTime = DateTime.Now;
                String time = "";
                String date = "";
                
                if ((logOptions & LogOptions.LogTimeInText) != 0) time = currentTime.ToString("HH:mm:ss.fff");
                if ((logOptions & LogOptions.LogDateInText) != 0) date = currentTime.ToString(@"yyyy\/MM\/dd");

                // A separating space is inserted only when both date and time are present.
                String timeStamp = date + ((time != "" && date != "") ? " " : "") + time;
                
                logString = String.Format("[{0}]  {1}", timeStamp, logString);
            }

            // only writes to the log if current log level is greater or equal threshold specified in LogType
            if (CommonConstants.LogType <= logType && !CommonConstants.IsService)
            {
                // log to DebugBox
                if (CommonConstants.DebugBox != null && CommonConstants.MainForm != null)
                {
                    // Any exception while choosing a colour or enqueuing is swallowed, so logging
                    // to the box never throws to the caller.
                    try
                    {
                        Color color = Color.Empty;

                        // Info, and every level when the box is not a RichTextBox, keep
                        // Color.Empty and are appended without colouring.
                        if (CommonConstants.DebugBox is RichTextBox)
                        {
                            switch (logType)
                            {
                                case LogType.Debug:
                                    color = Color.DarkGray;
                                    break;
                                case LogType.Warning:
                                    color = Color.FromArgb(182, 68, 47); // Orange
                                    break;
                                case LogType.Error:
                                    color = Color.Red;
                                    break;
                                case LogType.Fatal:
                                    color = Color.Fuchsia;
                                    break;
                            }
                        }

                        // Started lazily on the first debug-box message, under the queue's lock so
                        // that two threads logging at once start only one worker. It is a
                        // background thread so it does not keep the process alive.
                        lock (queueLogs)
                        {
                            if (threadProcessLogQueue == null)
                            {
                                threadProcessLogQueue = new Thread(ProcessLogQueue) { IsBackground = true };
                                threadProcessLogQueue.Start();
                            }
                        }
                        // The entry is enqueued and the event is set under the same lock that the
                        // worker's Reset uses, so a newly queued entry cannot lose its wake-up
                        // signal.
                        Monitor.Enter(queueLogs);
                        try
                        {
                            queueLogs.Enqueue(new LogData() { Text = logString, Color = color });
                            newLogsAvailable.Set();
                        }
                        finally
                        {
                            Monitor.Exit(queueLogs);
                        }
                        
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // With no debug box or no main form, messages that pass the threshold go to
                    // standard output instead.
                    Console.WriteLine(logString);
                }
            }

            if (log == null)
            {
                log = CommonConstants.LogInLog4net;
            }

            // log4net receives the original text without the level, thread or time prefixes. This
            // happens regardless of the CommonConstants.LogType threshold and IsService; filtering
            // here is left to log4net's own configuration.
            LogToLog4net(log, text, logType);

            if (TelnetLogger != null)
            {
                // The Telnet copy is prefixed with the application's product name.
                LogToLog4net(TelnetLogger, String.Format("[{0}] {1}", Application.ProductName, text), logType);
            }
        }

        /// <summary>
        /// One queued debug-box entry: the already prefixed text and the colour chosen for its
        /// level.
        /// </summary>
        private class LogData { 
            public String Text;
            public Color Color;
        }

        /// <summary>
        /// Worker loop. It blocks on newLogsAvailable, handles one batch per pass and resets the
        /// event only once the queue is empty.
        /// </summary>
        private static void ProcessLogQueue()
        {
            while (Thread.CurrentThread.IsAlive)
            {
                newLogsAvailable.WaitOne();
                // When the backlog exceeds DebugBoxLineLimit and that limit is positive, the
                // oldest entries are dropped until the count equals the limit; e.g. with a limit
                // of 500 and 520 queued, 20 are discarded before anything is shown.
                while (queueLogs.Count > CommonConstants.DebugBoxLineLimit && 
                    CommonConstants.DebugBoxLineLimit > 0)
                {
                    Monitor.Enter(queueLogs);
                    try
                    {
                        queueLogs.Dequeue();
                    }
                    finally
                    {
                        Monitor.Exit(queueLogs);
                    }
                }
                LogData log;
                Monitor.Enter(queueLogs);
                try
                {
                    log = queueLogs.Dequeue();
                }
                finally
                {
                    Monitor.Exit(queueLogs);
                }

                Color color = log.Color;
                StringBuilder sb = null;
                // Consecutive entries with the same colour are joined into one string, one
                // CRLF-terminated line each, so one Invoke covers the whole run; e.g. three Debug
                // entries followed by an Error make two calls.
                if (NextLogHasColor(color))
                {
                    sb = new StringBuilder(String.Format("{0}\r\n", log.Text));
                    while (NextLogHasColor(color))
                    {
                        Monitor.Enter(queueLogs);
                        try
                        {
                            sb.AppendLine( queueLogs.Dequeue().Text);
                        }
                        finally
                        {
                            Monitor.Exit(queueLogs);
                        }
                    }
                }
                try
                {
                    // Invoke blocks the worker until the UI thread has run LogDebugBox.
                    // Exceptions, such as when the form is gone, are swallowed so the loop keeps
                    // running.
                    CommonConstants.MainForm.Invoke(new LogDelegate(CommonLogger.LogDebugBox),
                        sb != null ? sb.ToString() : String.Format("{0}\r\n", log.Text), log.Color);
                }
                catch { }
                Monitor.Enter(queueLogs);
                try
                {
                    // Reset only on an empty queue; otherwise the next WaitOne returns at once and
                    // the remaining entries are processed.
                    if (queueLogs.Count == 0) newLogsAvailable.Reset();
                }
                finally
                {
                    Monitor.Exit(queueLogs);
                }
                
            }
        }

        /// <summary>
        /// Whether the next queued entry has this colour, read under the queue's lock.
        /// </summary>
        private static bool NextLogHasColor(Color color)
        {
            lock (queueLogs)
            {
                // Count is checked first because Peek on an empty queue throws.
                return queueLogs.Count > 0 && queueLogs.Peek().Color == color;
            }
        }

        public static void LogToLog4net(ILog log, String text, LogType logType)
        {
            // A null log, or text that is empty or only whitespace, writes nothing.
            if (log != null && text.Trim() != "")
            {
                // Trims trailing new lines
                String trimmed = text.TrimEnd(" \r\n".ToCharArray());

                switch (logType)
                {
                    case LogType.Debug:
                        log.Debug(trimmed);
                        break;
                    case LogType.Info:
                        log.Info(trimmed);
                        break;
                    case LogType.Warning:
                        log.Warn(trimmed);
                        break;
                    case LogType.Error:
                        log.Error(trimmed);
                        break;
                    case LogType.Fatal:
                        log.Fatal(trimmed);
                        break;

                    // A LogType outside the five known values is silently not logged.
                    default:
                        break;
                }
            }
        }

        #region shortcut methods

        /// <summary>
        /// Shortcut overloads with args format text through String.Format; those without args pass
        /// it on as is, so their braces stay literal.
        /// </summary>
        public static void LogDebug(ILog log, String text, params object[] args)
        {
            Log(LogType.Debug, log, text, args);
        }

        public static void LogDebug(String text, params object[] args)
        {
            Log(LogType.Debug, text, args);
        }

        public static void LogDebug(ILog log, String text)
        {
            Log(text, LogType.Debug, log);
        }

        public static void LogDebug(String text)
        {
            Log(text, LogType.Debug);
        }

        public static void LogInfo(ILog log, String text, params object[] args)
        {
            Log(LogType.Info, log, text, args);
        }

        public static void LogInfo(String text, params object[] args)
        {
            Log(LogType.Info, text, args);
        }

        public static void LogInfo(ILog log, String text)
        {
            Log(text, LogType.Info, log);
        }

        public static void LogInfo(String text)
        {
            Log(text, LogType.Info);
        }

        public static void LogWarn(ILog log, String text, params object[] args)
        {
            Log(LogType.Warning, log, text, args);
        }

        public static void LogWarn(String text, params object[] args)
        {
            Log(LogType.Warning, text, args);
        }

        public static void LogWarn(ILog log, String text)
        {
            Log(text, LogType.Warning, log);
        }

        public static void LogWarn(String text)
        {
            Log(text, LogType.Warning);
        }

        public static void LogError(ILog log, String text, params object[] args)
        {
            Log(LogType.Error, log, text, args);
        }

        public static void LogError(String text, params object[] args)
        {
            Log(LogType.Error, text, args);
        }

        public static void LogError(ILog log, String text)
        {
            Log(text, LogType.Error, log);
        }

        public static void LogError(String text)
        {
            Log(text, LogType.Error);
        }

        public static void LogFatal(ILog log, String text, params object[] args)
        {
            Log(LogType.Fatal, log, text, args);
        }

        public static void LogFatal(String text, params object[] args)
        {
            Log(LogType.Fatal, text, args);
        }

        public static void LogFatal(ILog log, String text)
        {
            Log(text, LogType.Fatal, log);
        }

        public static void LogFatal(String text)
        {
            Log(text, LogType.Fatal);
        }

        #endregion

        #endregion

        #endregion

    }
}
