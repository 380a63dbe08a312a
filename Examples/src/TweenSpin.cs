/*
 * Spins the object about axis in phases: accelerate to maxAngularSpeed, coast for time seconds,
 * then decelerate and remove itself once speed falls below zero.
 */
using UnityEngine;

public class TweenSpin : TweenBase
{
	public float maxAngularSpeed;
	public float angularSpeed;
	public float acceleration;
	public float deceleration;
	public float time;

	public Vector3 axis;
	//0 accel, 1 coast, 2 deccel
	private int state = 0;

	void Update () 
	{
		if(state == 0)
		{
			angularSpeed += Time.deltaTime * acceleration;	
			if(angularSpeed > maxAngularSpeed)
			{
				angularSpeed = maxAngularSpeed;
				state = 1;
			}
		}
		else if (state == 1)
		{
			time -= Time.deltaTime;
			if(time < 0)
			{
				state = 2;
			}
		}
		else if (state == 2)
		{
			angularSpeed -= Time.deltaTime * deceleration;
			if(angularSpeed < 0)
			{
				Destroy(this);
			}
		}

		// Also runs on the frame Destroy is called, since removal waits until the frame ends.
		gameObject.transform.localEulerAngles += angularSpeed * axis * Time.deltaTime;
	}
}
