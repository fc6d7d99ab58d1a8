using UnityEngine;

/// <summary>
/// Tells when a number of seconds of the engine's time has passed since its last restart.
/// </summary>
public class CountdownTimer
{
	private float seconds;

	private float start;

	public CountdownTimer(float _seconds)
	{
		this.seconds = _seconds;
		this.start = Time.time;
	}

	public bool HasPassed()
	{
		return Time.time - this.start >= this.seconds;
	}

	public void ResetAndRestart()
	{
		this.start = Time.time;
	}
}
