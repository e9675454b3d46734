/*
 * Marks the current thread as a COM thread by prefixing its name with COM_THREAD_NAME and a
 * sequence number, so AmOnComThread can later recognise it by that prefix. A static counter,
 * starting at 1 and guarded by one lock, hands out the numbers.
 */
using System;
using System.Threading;

namespace CalvaNor.FaçadeHelper
{
	public static class ComThreadHelper
	{
		public static void NameCurrentThread_AsCOMThread()
		{
			try
			{
				string threadName = Thread.CurrentThread.Name;

				// unnamed thread
				if (string.IsNullOrEmpty(threadName))
				{
					int number;
					// The read and increment happen under the lock so that two threads naming
					// themselves at once never get the same number; the first gets 1, the next 2.
					lock (_lock)
					{
						number = _nextThreadNumber;
						_nextThreadNumber++;
					}
					Thread.CurrentThread.Name = COM_THREAD_NAME + number;
				}

				// renames named thread that is not com thread already
				else if (!threadName.StartsWith(COM_THREAD_NAME))
				{
					int number;
					lock (_lock)
					{
						number = _nextThreadNumber;
						_nextThreadNumber++;
					}
					// The existing name is kept after the prefix, so a thread named "Worker" that
					// draws number 3 becomes "COM-Thread-3 Worker".
					Thread.CurrentThread.Name = COM_THREAD_NAME + number + " " + threadName;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("ComThreadHelper.NameCurrentThread_AsCOMThread error: ", ex);
			}
		}

		public static bool AmOnComThread()
		{
			try
			{
				string threadName = Thread.CurrentThread.Name;

				if (string.IsNullOrWhiteSpace(threadName)) return false;
				// This match ignores case, so a thread named "com-thread-1" also counts.
				if (threadName.StartsWith(COM_THREAD_NAME, StringComparison.InvariantCultureIgnoreCase)) return true;

				return false;
			}
			catch (Exception ex)
			{
				throw new Exception("ComThreadHelper.AmOnComThread error: ", ex);
			}
		}


		public static readonly string COM_THREAD_NAME = "COM-Thread-";


		private static readonly object _lock = new object();
		private static int _nextThreadNumber = 1;
	}
}
