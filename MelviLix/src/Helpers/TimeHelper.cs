/*
 * Converts a DateTime to whole milliseconds since the Unix epoch.
 */
using System;

namespace MelviLix.Helpers
{

	public static class TimeHelper
	{

		public static long GetJSTicks(this DateTime time)

		{
			TimeSpan t = time.Subtract(new DateTime(1970, 1, 1));

			return (long)t.TotalMilliseconds;
		}

	}
}
