// Stand-in for the Windows Runtime, which this machine lacks: only what Program.cs calls.
// The lock-screen image is kept in the file LockScreen in the temp folder.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
	public enum AsyncStatus { Started, Completed, Error }

	public interface IAsyncInfo
	{
		AsyncStatus Status { get; }
		Exception ErrorCode { get; }
	}

	/// <summary>
	/// Runs an operation on a task and reports its status.
	/// </summary>
	public class AsyncOperation : IAsyncInfo
	{
		readonly Task task;

		public AsyncOperation(Action action)
		{
			task = Task.Run(action);
		}

		public AsyncStatus Status
		{
			get { return !task.IsCompleted ? AsyncStatus.Started : task.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed; }
		}

		public Exception ErrorCode
		{
			get { return task.Exception == null ? null : task.Exception.InnerException; }
		}
	}
}

namespace Windows.Storage.Streams
{
	public class InMemoryRandomAccessStream : MemoryStream
	{
	}

	public class DataWriter
	{
		readonly Stream stream;
		readonly MemoryStream buffer = new MemoryStream();

		public DataWriter(Stream stream)
		{
			this.stream = stream;
		}

		public void WriteBytes(byte[] value)
		{
			buffer.Write(value, 0, value.Length);
		}

		/// <summary>
		/// Writes the buffered bytes to the stream.
		/// </summary>
		public AsyncOperation StoreAsync()
		{
			// Unlike the Windows Runtime, where StoreAsync yields the number of bytes stored, this
			// operation gives no result.
			return new AsyncOperation(() =>
			{
				buffer.WriteTo(stream);
				buffer.SetLength(0);
			});
		}
	}
}

namespace Windows.System.UserProfile
{
	public static class LockScreen
	{
		// PNG, JPEG and BMP signatures
		static readonly byte[][] ImageSignatures = { new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, new byte[] { 0xFF, 0xD8, 0xFF }, new byte[] { 0x42, 0x4D } };

		public static AsyncOperation SetImageStreamAsync(InMemoryRandomAccessStream stream)
		{
			return new AsyncOperation(() =>
			{
				var bytes = stream.ToArray();
				if (!ImageSignatures.Any(signature => bytes.AsSpan().StartsWith(signature)))
					throw new ArgumentException("The stream is not an image.");

				File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "LockScreen"), bytes);
			});
		}
	}
}
