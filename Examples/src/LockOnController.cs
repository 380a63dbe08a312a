/*
 * Keeps a static registry of targetable transforms. Each frame it locks onto the target whose
 * viewport position is nearest the mouse, or onto none. GetLockOn returns the locked target's
 * viewport point, or the screen centre when nothing is locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class LockOnController : MonoBehaviour
{
	private static LockOnController instance;
	private int target;
	private List<Transform> targets = new List<Transform>();
	[SerializeField]
	private Camera cam;
	
	private void Awake()
	{
		instance = this;
	}
	
	public static void RegisterTargetable(Transform t)
	{
		instance.targets.Add(t);
	}
	
	public static void UnregisterTargetable(Transform t)
	{
		int i = instance.targets.IndexOf(t);
		instance.targets.Remove(t);
		// The locked index follows the list: dropped with its own target, moved down past an earlier one.
		if(i == instance.target)
		{
			instance.target = -1;
		}
		else if(i != -1 && i < instance.target)
		{
			instance.target--;
		}
	}
	
	public static Vector2 GetLockOn()
	{
		if(instance.target != -1)
		{
			return (Vector2)Camera.main.WorldToViewportPoint(instance.targets[instance.target].position);
		}
		
		return Vector2.one / 2f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(targets.Count == 0)
		{
			target = -1;
			return;
		}
		
		Vector2 screenPos = cam.ScreenToViewportPoint(Input.mousePosition);
		
		// The current lock starts as the best candidate at its own distance, so another target
		// wins only by being strictly closer.
		int closest = target;
		float closestDist = float.MaxValue;
		
		if(target != -1)
		{
			closestDist = Vector2.Distance(screenPos, Camera.main.WorldToViewportPoint(targets[target].position));
		}
		
		for(int i = 0; i < targets.Count; i++)
		{
			Vector2 wTs = Camera.main.WorldToViewportPoint(targets[i].position);
			float dist = Vector2.Distance(screenPos, wTs);
			if(dist < closestDist)
			{
				closest = i;
				closestDist = dist;
			}
		}
		
		// Viewport coordinates run from 0 to 1, so a nearest target 0.12 units from the cursor
		// clears the lock, while one at 0.08 keeps it.
		if(closestDist > 0.1f)
		{
			
			target = -1;
		}
		else
		{
			target = closest;
		}
	}
}
