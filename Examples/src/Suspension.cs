/*
 * Raycast spring suspension. Each physics step, every child casts down the object's down axis up
 * to length on the Default layer, since mask 1 is layer 0. On a hit less than angleLimit degrees
 * from flat, it pushes attachedRigidbody along that child's up axis. While wheel control is on,
 * the wheel with the same index is moved to the contact point.
 */
using UnityEngine;

public class Suspension : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve springCurve;
	[SerializeField]
	private Rigidbody attachedRigidbody;
	[SerializeField]
	private float length = 1f;
	[SerializeField]
	private float strength;
	[SerializeField]
	private ForceMode forceMode;
	[SerializeField]
	private int angleLimit = 60;
	[SerializeField]
	private SuspensionWheel[] attachedWheels;
	private Transform[] children;
	private bool controlWheels = true;

	private void Awake()
	{
		children = new Transform[transform.childCount];
		
		for(int i = 0; i < children.Length; i++)
		{
			children[i] = transform.GetChild(i);
		}
	}
	
	public void DisableWheels()
	{
		controlWheels = false;
	}
	
	public void EnableWheels()
	{
		controlWheels = true;
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		for(int i = 0; i < children.Length; i++)
		{
			RaycastHit rHit = new RaycastHit();
			if(Physics.Raycast(children[i].position, -transform.up, out rHit, length, 1))
			{
				if(Vector3.Angle(rHit.normal, Vector3.up) < angleLimit)
				{
					// percent measures compression. With length 1, a hit at distance 0.25 gives
					// 0.75, which springCurve maps to a factor multiplied by strength.
					float percent = 1f - rHit.distance / length;
					attachedRigidbody.AddForceAtPosition(children[i].up * springCurve.Evaluate(percent) * strength, children[i].position, forceMode);
					
					if(controlWheels && i < attachedWheels.Length && attachedWheels[i])
					{
						attachedWheels[i].Set(rHit.point);
					}
				}
			}
		}
	}
}
