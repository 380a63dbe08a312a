using UnityEngine;

public class Pendulum : MonoBehaviour
{
	[SerializeField]
	private float amp = 180f;
	[SerializeField]
	private float frequency = 10f;
	
	// Update is called once per frame
	void Update ()
	{
		// Swings ±amp degrees about local Z. The period is 2π/frequency seconds, which is about
		// 0.63 s at 10.
		transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(Time.time * frequency) * amp);
	}
}
