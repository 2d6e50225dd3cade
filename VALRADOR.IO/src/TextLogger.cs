/*
 * Writes log lines to a text file from a background thread, so callers only enqueue messages. The
 * constructor creates or truncates the file and writes a start line. After that, the thread
 * reopens the file in append mode for each batch it drains and releases it between batches.
 * Queueing, signalling, date lines and shutdown follow the same pattern as the TCP logger, but
 * here Dispose leaves no connection to close.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

namespace VALRADOR.IO {
    public class TextLogger : ILogger {
        private Queue<string> messages;
        private bool running;
        private AutoResetEvent messageQueued;
        private string fileName;

        public bool Disposed {
            get {
                return !running;
            }
        }

        public TextLogger(string fileName) {
            this.messages = new Queue<string>();
            this.messageQueued = new AutoResetEvent(false);
            this.running = true;
            this.fileName = fileName;
            // Passing false means overwrite: an existing log with this name is emptied each time a
            // logger is constructed.
            using (var sw = new StreamWriter(fileName, false)) {
                sw.WriteLine("Starting log.");
            }
            // A background thread, so that a logger left undisposed does not keep the program running.
            new Thread(new ThreadStart(this.runLoggerThread)) { IsBackground = true }.Start();
        }

        public void LogMessage(string msg) {
            if (Disposed)
                return;
            lock (this.messages) {
                messages.Enqueue(msg);
                messageQueued.Set();
            }
        }

        private void runLoggerThread() {
            // MinValue never equals today's date, so the first batch always starts with a date
            // line.
            DateTime last = DateTime.MinValue;
            while (running) {
                messageQueued.WaitOne();
                DateTime date;

                lock (this.messages) {
                    if (messages.Count > 0) {
                        try {
                            // The file is opened per batch and closed by the using block before
                            // the lock is released. If it can't be opened, the failure is
                            // swallowed and the messages stay queued.
                            using (var writer = new StreamWriter(fileName, true)) {
                                while (this.messages.Count > 0) {
                                    if ((date = DateTime.Now.Date) != last) {
                                        writer.WriteLine(date.ToShortDateString());
                                        last = date;
                                    }
                                    writer.WriteLine(DateTime.Now.ToLongTimeString().PadRight(15) + this.messages.Dequeue());
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }

            this.messages.Clear();
            this.messages = null;
            this.messageQueued.Close();
            this.messageQueued = null;
        }

        public void Dispose() {
            if (this.running) {
                this.running = false;
                this.messageQueued.Set();
            }
        }

    }
}
