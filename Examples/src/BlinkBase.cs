/*
 * Runs the subclass's Setup in Awake, then calls OnBlink once every interval seconds. Leftover
 * time carries into the next cycle because interval is subtracted rather than reset.
 */
using UnityEngine;

public abstract class BlinkBase : MonoBehaviour
{
	[SerializeField]
	private float interval = 0.25f;
	protected float activeTime;
	
	protected abstract void Setup();
	protected abstract void OnBlink();
	
	protected virtual void Awake()
	{
		Setup();
	}
	// Update is called once per frame
	protected virtual void Update()
	{
		activeTime += Time.deltaTime;
		if(activeTime >= interval)
		{
			OnBlink();
			activeTime -= interval;
		}
	}
}
