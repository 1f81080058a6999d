// Replacement for Vatio.Filters (an outside filter library): a low-pass filter, and the device tilt
// that its accelerometer helper gives.
using UnityEngine;

namespace Vatio.Filters
{
	public class LowPassFilter<T>
	{
		readonly float Alpha;
		T Value;

		public LowPassFilter(float Alpha, T Initial)
		{
			this.Alpha = Alpha;
			Value = Initial;
		}

		// Each sample moves the value Alpha of the way toward it.
		public void Append(T Sample) => Value = (T)((dynamic)Value + ((dynamic)Sample - (dynamic)Value) * Alpha);
		public T Get() => Value;
	}

	public static class AccelerometerWithOffset
	{
		public static Vector3 GetOffsetAccelerometerData() => Input.acceleration;
	}
}
