/*
 * Checks the loggers and the extension comparer: TextLogger writes to a file and TcpLogger to a
 * TCP peer, each sending "Starting log." before the logged messages. FilePathExtensionComparer
 * treats paths as equal when their extensions match, ignoring case and folders.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VALRADOR.IO;
using Xunit;

namespace ZenroTo.Tests {
    public class IOTests {
        [Fact]
        public void TextLoggerWritesMessagesAfterTheStartLine() {
            string path = Path.GetTempFileName();
            using (var logger = new TextLogger(path)) {
                logger.LogMessage("first message");
                // Polls up to about two seconds for the message to reach the file before the
                // logger is disposed.
                for (int i = 0; i < 100 && !File.ReadAllText(path).Contains("first message"); i++) {
                    Thread.Sleep(20);
                }
            }
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("Starting log.", lines[0]);
            // EndsWith, as the logged line may carry text before the message.
            Assert.EndsWith("first message", lines[lines.Length - 1]);
        }

        [Fact]
        public void TcpLoggerSendsLinesToTheListener() {
            // Port 0 lets the system pick a free port, read back on the next line.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var logger = new TcpLogger("127.0.0.1", (ushort)port))
            using (TcpClient peer = listener.AcceptTcpClient())
            using (var reader = new StreamReader(peer.GetStream())) {
                logger.LogMessage("over tcp");
                Assert.Equal("Starting log.", reader.ReadLine());
                string line;
                // Reads until a line ends with the message; null means the stream ended without
                // it.
                do {
                    line = reader.ReadLine();
                } while (line != null && !line.EndsWith("over tcp"));
                Assert.NotNull(line);
            }
            listener.Stop();
        }

        [Fact]
        public void FilePathExtensionComparerComparesExtensionsIgnoringCase() {
            var comparer = new FilePathExtensionComparer();
            Assert.True(comparer.Equals(@"a/b.PWRLOG", "c.pwrlog"));
            Assert.False(comparer.Equals("a.pwrlog", "a.txt"));
            Assert.Equal(comparer.GetHashCode("x.TXT"), comparer.GetHashCode("y.txt"));
        }
    }
}
