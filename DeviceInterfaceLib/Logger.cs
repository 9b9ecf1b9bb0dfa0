/*
 * Static logger that appends text to one file per process run and can also echo the same text to
 * the console. The static constructor builds the file name and writes a header. LogMessage is the
 * single file-write path: the Line, Print, Debug and Error helpers all reach it, and it keeps a
 * shared flag so a timestamp is added only at the start of a logical line. The file and the
 * console use separate locks, so colored console output and file appends are serialized
 * independently.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using System.Collections;

namespace DeviceInterfaceLib
{
	public static class Logger
	{
		private static readonly object _file_lock = new object();
		private static readonly object _console_lock = new object();


		private static bool m_append_timestamp = true;
		public static readonly string m_file_name = null;
		public const string LOG_DIR = "logs";
		public static bool LogDebug = false;

		static Logger()
		{
			string logDirectory = Logger.Path();

			if (!Directory.Exists(logDirectory))
			{
				Directory.CreateDirectory(logDirectory);
			}
		    // The name embeds the start time to the second, so each run of the process gets its
		    // own file.
		    m_file_name = System.IO.Path.Combine(logDirectory, "HDT" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log");

		    string version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
		    string title = Assembly.GetEntryAssembly().GetName().Name;
		    // WriteAllText creates the file, or overwrites it, with a header. Every later write
		    // appends to it.
		    File.WriteAllText(m_file_name, title + " v" + version + "\nLog File created " + DateTime.Now + "\n");
		}

		public static void LogMessage( string message_to_log )
		{
			string messageToSave;

			// The timestamp flag is read and set under the same lock as the write
			lock( _file_lock )
			{
				// log timestamp first into file for new messages
				if( m_append_timestamp )
				{
					// A timestamp is added only when the previous message ended with a newline. So
					// "abc" followed by "def\n" produces one stamped line.
					messageToSave = DateTime.Now.ToLongTimeString() + ": " + message_to_log;

					// Atomic write with all pieces prepared
					File.AppendAllText( m_file_name, messageToSave );
				}
				else
				{
					// message already has timestamp, just log it
					File.AppendAllText(m_file_name, message_to_log);
				}

				// Put on new line after '\n' is in the message
				if( !string.IsNullOrEmpty( message_to_log ) && message_to_log[ message_to_log.Length - 1 ].Equals( '\n' ) )
				{
					// A trailing '\n' closes the line, so the next call starts a new line and gets
					// a timestamp.
					m_append_timestamp = true;
				}
				else
				{
					// An empty message also lands here, so after LogMessage("") the next message
					// is not stamped.
					m_append_timestamp = false;
				}
			}
		}

		public static void LogLine( string message_to_log )
		{
			LogMessage( message_to_log + "\n" );
		}

		public static void LogAndPrintMessage( string message_to_log, ConsoleColor color )
		{
			// Single file log for all consoles, lock until done
			lock( _console_lock )
			{
				// The color is saved and restored under _console_lock, so concurrent colored
				// writes don't leave the console in another caller's color.
				ConsoleColor oldColor = Console.ForegroundColor;
				Console.ForegroundColor = color;
				// This delegates to the uncolored overload, which logs to the file under
				// _file_lock. The locks are therefore always taken console first, then file.
				LogAndPrintMessage( message_to_log );
				Console.ForegroundColor = oldColor;
			}
		}

		public static void LogAndPrintLine( string message_to_log, ConsoleColor color )
		{
			LogAndPrintMessage( message_to_log + "\n", color );
		}

		public static void LogAndPrintMessage( string message_to_log )
		{
			// This overload takes no console lock itself.
			Console.Write(message_to_log);
			LogMessage(message_to_log);
		}

		public static void LogAndPrintLine( string message_to_log )
		{
			LogAndPrintMessage( message_to_log + "\n" );
		}

		public static void Debug( string message, IEnumerable<string> stringList = null )
		{
			if( LogDebug )
			{
				LogAndPrintLine(message, ConsoleColor.Blue);
			}
		}

		public static void Error( string message )
		{
			LogAndPrintLine("ERROR!! " + message, ConsoleColor.Red);
		}

		public static async Task WriteFileAsync(string file_name, byte[] log_file)
		{
			// The bytes go into the same logs folder and overwrite any file with that name. The
			// folder was created by the static constructor, which runs before any static member is
			// used.
			await File.WriteAllBytesAsync(System.IO.Path.Combine(Path(), file_name), log_file);
		}

		public static string Path()
		{
			// This resolves to CommonApplicationData/DeviceVendor/HDT/logs. The static constructor
			// creates the folder if it is absent.
			return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DeviceVendor", "HDT", LOG_DIR);
		}
	}
}
