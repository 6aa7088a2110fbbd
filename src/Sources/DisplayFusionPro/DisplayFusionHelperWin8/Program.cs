using System;
using System.IO;
using Windows.Storage.Streams;

namespace DisplayFusionHelperWin8
{
	/// <summary>
	/// Exit codes: 0 after the lock screen image is set, -1 on any error, -2 for an unrecognised
	/// command.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Application entry point
		/// </summary>
		[STAThread]
		static void Main()
		{
			ProcessCommands();
		}

		/// <summary>
		/// Find the command line parameters for operations and perform them as requested.
		/// </summary>
		static void ProcessCommands()
		{
			try
			{
				var CommandLineArgs = Environment.GetCommandLineArgs();

				// check that we have enough parameters
				if (CommandLineArgs.Length < 3)
					throw new Exception("Not enough command line parameters. [1]");

				// Index 0 holds the program path, so the command starts at index 1; arguments past
				// index 2 are ignored.
				var CommandType = CommandLineArgs[1];
				var CommandValue = CommandLineArgs[2];

				// check command types
				if (CommandType.Equals("-setwindowslogon", StringComparison.OrdinalIgnoreCase))
				{
					// CommandValue holds the file path for the new logon wallpaper
					var filePath = CommandValue.Trim();
					if (!File.Exists(filePath))
						throw new Exception("File not found: " + filePath);

					Console.WriteLine("SetWindowsLogon: " + filePath);
					byte[] fileBytes = File.ReadAllBytes(filePath);

                    if (fileBytes == null || fileBytes.Length == 0)
						throw new Exception("Failed to read File.");

                    // create random access stream and write bytes to it.
					var inMemoryStream = new InMemoryRandomAccessStream();
					// The bytes stay in the writer until StoreAsync completes, so it must finish
					// before the lock screen reads the stream.
					var writer = new DataWriter(inMemoryStream);
					writer.WriteBytes(fileBytes);

					// write stream to memory
					WaitForOperation(writer.StoreAsync());

					// set the lock screen to the memory stream
					WaitForOperation(Windows.System.UserProfile.LockScreen.SetImageStreamAsync(inMemoryStream));

				    Environment.ExitCode = 0;
                    return;
                }

				// unknown command
				Environment.ExitCode = -2;
			}
			catch (Exception ex)
			{
				if (ex.Message != null)
					Console.WriteLine("Error: " + ex.Message);

				Environment.ExitCode = -1;
				return;
			}
		}

		/// <summary>
		/// Blocks until the operation leaves Started; Canceled or Error becomes an exception
		/// carrying ErrorCode as its inner exception.
		/// </summary>
		static void WaitForOperation(Windows.Foundation.IAsyncInfo info)
		{
			// loop until the operation has finished
			while (info.Status == Windows.Foundation.AsyncStatus.Started) { }

			// check if the operation ended with success
			if (info.Status == Windows.Foundation.AsyncStatus.Completed)
				return;

			// it did not, so throw an error
			throw new Exception("Error waiting for operation.", info.ErrorCode);
		}
	}
}
