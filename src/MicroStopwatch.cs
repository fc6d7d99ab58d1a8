/*
 * Stopwatch that reports elapsed time in whole microseconds by converting ticks through
 * Stopwatch.Frequency; construction throws without a high-resolution counter. Example: at a
 * frequency of 10,000,000, 25,000 ticks read as 2,500 microseconds.
 */
using System.Diagnostics;
public class MicroStopwatch : Stopwatch
{
	public MicroStopwatch() : this(true)
	{
	}

	private readonly double microsecondsPerTick = 1000000.0 / Stopwatch.Frequency;

		public MicroStopwatch(bool _bStart)
		{
			if (!Stopwatch.IsHighResolution)
			{
				throw new System.Exception("On this system the high-resolution performance counter is not available");
			}
			if (_bStart)
			{
				Start();
			}
		}

		public long ElapsedMicroseconds
		{
			get
			{
				return (long)(ElapsedTicks * microsecondsPerTick);
			}
		}

		public static MicroStopwatch CreateStarted()
		{
			MicroStopwatch microStopwatch = new MicroStopwatch();
			microStopwatch.Start();
			return microStopwatch;
		}

		public void ResetAndRestart()
		{
			Reset();
			Start();
		}
    }
