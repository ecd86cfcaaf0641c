using UnityEngine;

/// <summary>
/// How much the device can take; traffic, ragdolls and summoning scale down on weaker grades.
/// </summary>
public static class DeviceInfo
{
	public enum Performance
	{
		Auto,
		VeryLow,
		Low,
		Medium,
		High
	}

	public static Performance PerformanceGrade { get; private set; }

	/// <summary>
	/// Sets the grade; Auto grades the device by its memory and processor count.
	/// </summary>
	public static void Initialize(Performance performance)
	{
		if (performance != Performance.Auto)
		{
			PerformanceGrade = performance;
			return;
		}

		int memoryMB = SystemInfo.systemMemorySize;
		int processors = SystemInfo.processorCount;
		if (memoryMB < 1024 || processors < 2)
		{
			PerformanceGrade = Performance.VeryLow;
		}
		else if (memoryMB < 2048)
		{
			PerformanceGrade = Performance.Low;
		}
		else if (memoryMB < 4096 || processors < 4)
		{
			PerformanceGrade = Performance.Medium;
		}
		else
		{
			PerformanceGrade = Performance.High;
		}
	}
}
