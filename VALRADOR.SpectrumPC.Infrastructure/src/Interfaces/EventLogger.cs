/*
 * Process-wide static logger: StartLogger must run first, creating a manufacturer/product folder
 * under local application data and opening a TextLogger file there, with retries on failure.
 * LogMessage writes only while a logger exists and the message level is at or below the configured
 * debug level, and StopLogger disposes the logger.
 */
using System;
using System.IO;
using VALRADOR.IO;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public class EventLogger
	{
		public static String LogFile { get { return logFile; } }
		public static int DebugLevel { get { return debugLevel; } }

		public static void StartLogger(int level, String manufacturer, String product, String logFile)
		{
			debugLevel = level;

			var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			var appDataFolder = Path.Combine(localAppData, manufacturer, product);

			try {
				if (!Directory.Exists(appDataFolder)) {
					Directory.CreateDirectory(appDataFolder);
				}
			}
			catch (Exception) {
				throw new IOException(product + " requires access to the following folder:" + Environment.NewLine +
				                      "\"" + appDataFolder + "\"" + Environment.NewLine + "Please ensure this folder can be accessed, then run the program again.");
			}

			// Retries opening the log file up to 1024 times, swallowing and counting each
			// exception, so reaching 1024 means every attempt failed.
			int attempts = 0;
			while (true) {
				try {
					if (attempts >= 1024) {
						break;
					}
					logger = new TextLogger(Path.Combine(appDataFolder, logFile));
					break;
				}
				catch (Exception) {
					attempts++;
				}
			}
			if (attempts == 1024) {
				throw new IOException("Failed to create log file. Please ensure this program has read/write access to the folder:" +
				                      Environment.NewLine + "\"" + appDataFolder + "\".");
			}
			EventLogger.logFile = Path.Combine(appDataFolder, logFile);
		}

		public static void StopLogger()
		{
			logger.Dispose();
			logger = null;
		}

		public static void LogMessage(String msg, int level)
		{
			// Example: with debug level 2, messages of levels 0 to 2 are written and level 3 is
			// dropped, while calls made before StartLogger or after StopLogger do nothing.
			if (logger != null && debugLevel >= level) {
				logger.LogMessage(msg);
			}
		}

		private static ILogger logger = null;
		private static int debugLevel = 0;
		private static String logFile = "";
	}
}
