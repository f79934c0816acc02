using System;
using System.Collections.Generic;

namespace FileRecoveryWizard.Classes.Log
{
    public enum LogType { system, warning, error }

    /// <summary>
    /// One line of the log.
    /// </summary>
    public class LogMessage
    {
        public DateTime Time;
        public LogType Type;
        public string Text;

        public override string ToString()
        {
            return string.Format("{0:HH:mm:ss} [{1}] {2}", Time, Type, Text);
        }
    }

    /// <summary>
    /// The program's log: keeps every line and raises MessageAdded for each, on the caller's thread.
    /// </summary>
    public class Logger
    {
        private readonly object sync = new object();
        private readonly List<LogMessage> messages = new List<LogMessage>();

        public event EventHandler MessageAdded;

        public void CreateMessage(string text, LogType type)
        {
            LogMessage m = new LogMessage() { Time = DateTime.Now, Type = type, Text = text };
            lock (sync)
            {
                messages.Add(m);
            }
            EventHandler h = MessageAdded;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        /// <summary>
        /// A copy of the lines so far.
        /// </summary>
        public List<LogMessage> Messages
        {
            get
            {
                lock (sync)
                {
                    return new List<LogMessage>(messages);
                }
            }
        }
    }
}
