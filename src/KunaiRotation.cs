/*
 * Spins the object every frame around its local axes at the set degrees-per-second rates.
 */
using UnityEngine;

public class KunaiRotation : MonoBehaviour 
{
	public float xSpeed;
	public float ySpeed;
	public float zSpeed;
	
	void Start () 
	{
	}
	
	void Update ()
	{
		transform.Rotate(xSpeed * Time.deltaTime, ySpeed * Time.deltaTime, zSpeed * Time.deltaTime);
	}
}
