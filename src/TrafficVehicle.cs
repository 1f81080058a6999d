using UnityEngine;

/// <summary>
/// A car, long vehicle or barricade on the road. TrackManager sets its Speed when spawning it.
/// </summary>
public class TrafficVehicle : MonoBehaviour
{
	// World units a second.
	[HideInInspector]
	public Vector3 Speed;
	[HideInInspector]
	public bool IsOnRightSideTrack;
	[HideInInspector]
	public bool IsCloseCallAlreadyForPlayer;

	private bool IsPaused;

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
		if (!IsPaused)
			transform.position = transform.position + Speed * Time.deltaTime;
	}

	public void PauseVehicle()
	{
		IsPaused = true;
	}

	public void ResumeVehicle()
	{
		IsPaused = false;
	}
}
