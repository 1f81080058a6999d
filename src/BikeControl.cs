using UnityEngine;

/// <summary>
/// Rides the player's bike: TrackManager's pedal, brake, steer and shift buttons set its input, and
/// each frame it changes its speed and moves forward speed / 3.6 units a second (1 unit = 1 m).
/// </summary>
public class BikeControl : MonoBehaviour
{
	public enum BikeAccelerationStates
	{
		ACCELERATING, DECCELLARATING, NONE
	}

	[System.Serializable]
	public class BikeSettings
	{
		// Speeds are in km/h and their changes in km/h per second.
		public float TopSpeed = 90.0f;
		public float ShiftedTopSpeedFactor = 1.25f;
		public float Acceleration = 20.0f;
		public float Deceleration = 30.0f;
		public float Braking = 60.0f;
		public float EaseOff = 5.0f;
		// Sideways units a second for each unit of steering.
		public float SteerRate = 1.5f;
		[HideInInspector]
		public float CurrentSpeed;
	}

	[System.Serializable]
	public class BikeSounds
	{
		public AudioSource lowCrash;
		public AudioSource nitro;
		public AudioSource switchGear;
	}

	public BikeSettings Settings;
	public BikeSounds bikeSounds;
	// The engine sound.
	public AudioSource AudioSource;
	public Transform BikeRacer;

	[HideInInspector]
	public BikeAccelerationStates AccelStatus = BikeAccelerationStates.NONE;
	[HideInInspector]
	public bool HasBikeCrashed;

	private bool IsPaused;
	private bool IsBraking;
	private bool IsShifting;
	private float Steering;

	public float BikeSpeed
	{
		get { return Settings.CurrentSpeed; }
	}

	public float LengthInWorldSize
	{
		get { return GetComponent<BoxCollider>().size.z; }
	}

	public float WidthInWorldSize
	{
		get { return GetComponent<BoxCollider>().size.x; }
	}

	void Update()
	{
		if (IsPaused || HasBikeCrashed)
			return;

		float Change = -Settings.EaseOff;
		if (IsBraking)
			Change = -Settings.Braking;
		else if (AccelStatus == BikeAccelerationStates.ACCELERATING)
			Change = Settings.Acceleration;
		else if (AccelStatus == BikeAccelerationStates.DECCELLARATING)
			Change = -Settings.Deceleration;

		float TopSpeed = IsShifting ? Settings.TopSpeed * Settings.ShiftedTopSpeedFactor : Settings.TopSpeed;
		Settings.CurrentSpeed = Mathf.Clamp(Settings.CurrentSpeed + Change * Time.deltaTime, 0.0f, TopSpeed);

		// A standing bike doesn't turn.
		float Sideways = Settings.CurrentSpeed > 0 ? Steering * Settings.SteerRate : 0.0f;
		transform.position = transform.position + new Vector3(Sideways, 0, Settings.CurrentSpeed / 3.6f) * Time.deltaTime;
	}

	public void BrakeTheBike(bool Braking)
	{
		IsBraking = Braking;
	}

	public void SteerTheBike(float Amount)
	{
		Steering = Amount;
	}

	/// <summary>
	/// Held while true: the gear's top speed rises and the nitro plays; each change of gear sounds.
	/// </summary>
	public void ShiftTheBike(bool Shifting)
	{
		if (Shifting == IsShifting)
			return;
		IsShifting = Shifting;
		bikeSounds.switchGear.Play();
		if (Shifting)
			bikeSounds.nitro.Play();
		else
			bikeSounds.nitro.Stop();
	}

	public void Pause()
	{
		IsPaused = true;
		AudioSource.Stop();
	}

	public void Resume()
	{
		IsPaused = false;
		AudioSource.Play();
	}

	/// <summary>
	/// Hitting traffic ends the round once. CurrentSpeed keeps the speed of the impact, which times the
	/// crash camera.
	/// </summary>
	void OnCollisionEnter(Collision Hit)
	{
		if (HasBikeCrashed || Hit.gameObject.GetComponent<TrafficVehicle>() == null)
			return;

		HasBikeCrashed = true;
		AudioSource.Stop();
		bikeSounds.lowCrash.Play();
		Camera.main.GetComponent<BikeCamera>().GameOver();
		FindObjectOfType<TrackManager>().PlayerCollided();
	}
}
