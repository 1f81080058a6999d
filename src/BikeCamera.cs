using UnityEngine;

public class BikeCamera : MonoBehaviour {

	//The smooth value of the SmoothDamp method used in Update()
	public float smooth = 0.3f;

	//Store the status of the camera
	private CameraStates Status;

	//Distance of the camera towards the Bike
	//Using a distance of 5f gives a nice looking camera
	public float distance = 5f;

	//Height above the horizon of the camera
	//Using a height of 1f gives a nice looking camera
	public float height = 1f;

	//angle of the deature of the camera from the player
	public float Angle = 20f;

	//The target Bike
	private Transform TargetBike;

	//Used in the SmoothDamp method used in Update()
	private float yVelocity = 0.0F;

	//Bike Control logic to control Camera Field of View && camera wobble when the player has crashed
	private BikeControl BikeControl;

	//Caching the camera
	private Camera Camera;

	//After the player has crashed this caches the Z location of the crash
	private float CrashLocationZ;
	private float LastCrashedTime;

	//The mask to be used in the Raycast for Line of Sight detection
	public LayerMask lineOfSightMask;


	public enum CameraStates
	{
		FOLLOWING_PLAYER,
		PLAYER_CRASHED,
		IDLE
	}

	// Use this for initialization
	void Awake () 
	{
		Camera = this.GetComponent<Camera>();
		// Stay idle until StartFollowing, since the bike and its BikeControl are unset before
		// then.
		Status = CameraStates.IDLE;
	}

	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch (Status)
		{
		case CameraStates.IDLE:
			break;

		case CameraStates.FOLLOWING_PLAYER:
			// Field of view widens with speed. For example, speed 150 gives 75, and speed 300 or
			// more gives the cap of 90.
			Camera.fieldOfView = Mathf.Clamp (BikeControl.BikeSpeed /10f + 60f, 60f, 90f);

			// Once the bike has crashed, the camera holds its place until GameOver switches state,
			// but the field of view keeps updating.
			if(!BikeControl.HasBikeCrashed)
			{
				// Angle of the camera around the player
				float wantedAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, TargetBike.eulerAngles.y, ref yVelocity, smooth);
				// Only the yaw is smoothed. Pitch stays at Angle and roll at zero.
				transform.eulerAngles = new Vector3 (Angle, wantedAngle, 0);

				// Line of sight detection
				Vector3 direction = transform.rotation * -Vector3.forward;
				// Cast back from the point above the bike. A hit places the camera at the
				// obstacle, never farther than distance.
				float targetDistance = AdjustLineOfSight(TargetBike.position+new Vector3(0, height, 0), direction);
				transform.position = TargetBike.position+new Vector3(0, height, 0) + direction * targetDistance;
			}
			break;

		case CameraStates.PLAYER_CRASHED:
			transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, CrashLocationZ + 60f, LastCrashedTime));
			// Advance rate scales with speed. At speed 100 it gains 0.01 per second, so reaching 1
			// takes about 100 seconds.
			LastCrashedTime += Time.deltaTime * (0.0001f * BikeControl.Settings.CurrentSpeed);

			if(LastCrashedTime > 1f)
			{
				LastCrashedTime = 0f;
				Status = CameraStates.IDLE;
			}
			break;
		}

	}

	float AdjustLineOfSight(Vector3 target, Vector3 direction)
	{
		RaycastHit hit;
		if (Physics.Raycast(target, direction, out hit, distance, lineOfSightMask.value))
			return hit.distance;
		else
			return distance;
	}

	//Method to start camera following
	public void StartFollowing(Transform Bike, Transform BikerMan)
	{
		//Set target to the Bike
		TargetBike = Bike;

		//Store the Bike Control logic
		BikeControl = TargetBike.GetComponent<BikeControl> ();

		//Set start for following player
		Status = CameraStates.FOLLOWING_PLAYER;
	}

	//Game over method when the player crashes
	public void GameOver()
	{
		Status = CameraStates.PLAYER_CRASHED;

		//Cache the time of arrival and locaiton
		CrashLocationZ  = transform.position.z;
		LastCrashedTime = 0f;
	}
}
