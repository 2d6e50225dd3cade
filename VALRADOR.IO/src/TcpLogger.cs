/*
 * Sends log lines over a TCP connection; callers only queue text, and one background thread does
 * every network write. LogMessage enqueues under a lock on the queue and signals an auto-reset
 * event. The thread then drains the queue, stamps each line with the time, and writes a date line
 * whenever the day changes. Dispose clears the running flag and signals once more, so the thread
 * drains the rest, leaves its loop and closes the writer, stream and client itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.IO;

namespace VALRADOR.IO {
    public class TcpLogger : ILogger {
        private Queue<string> messages;
        private bool running;
        private AutoResetEvent messageQueued;
        private TcpClient client;
        private StreamWriter writer;
        private Stream stream;

        public bool Disposed {
            get {
                return !running;
            }
        }

        public TcpLogger(string host, ushort port) {
            this.client = new TcpClient(host, port);
            this.messages = new Queue<string>();
            this.messageQueued = new AutoResetEvent(false);
            this.running = true;
            this.stream = this.client.GetStream();
            this.writer = new StreamWriter(this.stream);
            // This line is only buffered here; it reaches the socket with the first message's
            // Flush or when the writer is disposed.
            this.writer.WriteLine("Starting log.");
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
            DateTime last = DateTime.MinValue;
            while (running) {
                // Several Set calls made before this wait collapse into one wake-up, which is why
                // the inner loop empties the whole queue rather than taking one message.
                messageQueued.WaitOne();
                DateTime date;

                lock (this.messages) {
                    if (messages.Count > 0) {
                        // A failed write is ignored. The message being written has already been
                        // dequeued and is lost, while any still queued wait for the next signal.
                        try {
                            while (this.messages.Count > 0) {
                                if ((date = DateTime.Now.Date) != last) {
                                    this.writer.WriteLine(date.ToShortDateString());
                                    last = date;
                                }
                                // The time is padded to 15 characters so messages line up; for
                                // example, an 11-character time gets 4 trailing spaces.
                                this.writer.WriteLine(DateTime.Now.ToLongTimeString().PadRight(15) + this.messages.Dequeue());
                                this.writer.Flush();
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
            try { this.writer.Dispose(); } catch (Exception) { }
            try { this.stream.Close(); } catch (Exception) { }
            try { this.client.Close(); } catch (Exception) { }
            this.writer = null;
            this.stream = null;
            this.client = null;
        }

        public void Dispose() {
            if (this.running) {
                this.running = false;
                this.messageQueued.Set();
            }
        }
    }
}
