/*
 * Checks several small utilities: the default values of damage sources and the sharing of their
 * static instances, a Timer that writes its elapsed microseconds to PerformanceMonitor.Counters
 * when disposed, ThreadMaster's registry of thread names, and StreamUtils reading and copying.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SmallPartsTests : GameTest
{
	[Fact]
	public void DamageSourcesKeepTheirDefaultsAndTheSharedOnesAreShared()
	{
		Assert.Equal(0, DamageSource.FallDamage.GetEntityId());
		Assert.Equal(-1, new DamageSource(EnumDamageSourceType.Fall, Vector3.up).GetEntityId());
		Assert.Equal(1f, new DamageSource(EnumDamageSourceType.Starve).DamageMultiplier);
		Assert.Null(DamageSource.drowning.GetDeathMessage());
		// RadiationDamage is a static shared instance, so the flag is set back to false to keep it
		// from reaching later tests.
		DamageSource.RadiationDamage.SetSuppressed(true);
		Assert.True(DamageSource.RadiationDamage.IsSuppressed());
		DamageSource.RadiationDamage.SetSuppressed(false);
	}

	[Fact]
	public void TimerReportsItsMicrosecondsWhenDisposed()
	{
		using (new Timer("test.timer"))
		{
			System.Threading.Thread.Sleep(5);
		}
		// Sleeping 5 ms against a threshold of 4000 microseconds leaves a margin below the 5000
		// the sleep should take.
		Assert.True(PerformanceMonitor.Counters["test.timer"] >= 4000);
	}

	[Fact]
	public void ThreadMasterKeepsTheNamesOfItsThreadsUntilRemoved()
	{
		System.Threading.Thread thread = ThreadMaster.Create("test thread", new System.Threading.ThreadStart(delegate
		{
		}));
		Assert.Contains("test thread", ThreadMaster.ThreadNames);
		ThreadMaster.Remove(thread.Name);
		Assert.DoesNotContain("test thread", ThreadMaster.ThreadNames);
	}

	[Fact]
	public void StreamUtilsReadFullyOrFailAndCopyALength()
	{
		byte[] buffer = new byte[4];
		StreamUtils.ReadFully(new MemoryStream(new byte[] { 1, 2, 3, 4, 5 }), buffer);
		Assert.Equal(new byte[] { 1, 2, 3, 4 }, buffer);
		// Three bytes cannot fill the four-byte buffer, so ReadFully throws rather than returning
		// a short read.
		Assert.Throws<EndOfStreamException>(() => StreamUtils.ReadFully(new MemoryStream(new byte[3]), buffer));
		// An offset of 2 plus a count of 3 runs past the end of the four-byte buffer.
		Assert.Throws<ArgumentOutOfRangeException>(() => StreamUtils.ReadFully(new MemoryStream(), buffer, 2, 3));
		MemoryStream destination = new MemoryStream();
		// Only the requested 200 of the 300 source bytes are copied, through a buffer smaller than
		// that length.
		StreamUtils.Copy(new MemoryStream(new byte[300]), destination, 200, new byte[128]);
		Assert.Equal(200, destination.Length);
		Assert.Throws<ArgumentException>(() => StreamUtils.Copy(new MemoryStream(), destination, new byte[16]));
	}
}
