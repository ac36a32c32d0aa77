/*
 * Shared enums, the UIEventArgs payload that SystemControl raises, console logging and a
 * process-wide request counter.
 */
using System;
using System.Threading;

namespace Common
{
	public enum UI_RESPONSE { ChangeVideoSize, VideoNone, Disconnected, VideoOff, VideoOn }
	public enum CodecType { H264, MPEG4, MJPEG }

	public class UIEventArgs : EventArgs
	{
		public object Description;
		public object Data;
	}

	public static class DebugHelper
	{
		public static void WriteLine(string text)
		{
			Console.WriteLine(text);
		}
	}

	/// <summary>요청 번호</summary>
	public static class Seq
	{
		static int seq;
		public static int Increment()
		{
			// The first call returns 1, and Interlocked gives concurrent callers distinct values.
			return Interlocked.Increment(ref seq);
		}
	}
}
