using System;
using System.Collections.Generic;

namespace FileRecoveryWizard.Classes.Log
{
    public enum LogType { system, warning, error }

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

        public event EventHandler<LogMessageEventArgs> MessageAdded;

        public void CreateMessage(string text, LogType type)
        {
            LogMessage m = new LogMessage() { Time = DateTime.Now, Type = type, Text = text };
            lock (sync)
            {
                messages.Add(m);
            }
            EventHandler<LogMessageEventArgs> h = MessageAdded;
            if (h != null)
                h(this, new LogMessageEventArgs(m));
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

    public class LogMessageEventArgs : EventArgs
    {
        public LogMessageEventArgs(LogMessage message)
        {
            Message = message;
        }

        public LogMessage Message { get; private set; }
    }
}
