/*
 * Pulls objects tagged Coin that enter its trigger toward its own position. An entering coin is
 * skipped if it is on the ignore list or is already being pulled. Otherwise its Rigidbody becomes
 * kinematic and it joins the attract list, which Update eases toward the magnet each frame while
 * removing destroyed entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinMagnet : MonoBehaviour
{
	private List<Transform> attractList = new List<Transform>();
	private List<GameObject> ignoreList = new List<GameObject>();
	// Update is called once per frame
	void Update ()
	{
		for(int i = 0; i < attractList.Count; i++)
		{
			if(!attractList[i])
			{
				// Destroyed coins are dropped here; i-- keeps the shifted next entry from being
				// skipped.
				attractList.RemoveAt(i);
				i--;
				continue;
			}
			
			// Lerp by deltaTime times 10 covers a fixed share of the remaining gap each frame,
			// about one sixth at 60 fps, so coins slow down as they arrive.
			attractList[i].position = Vector3.Lerp(attractList[i].position, transform.position, Time.deltaTime * 10f);
		}
	}
	
	public void Ignore(GameObject g)
	{
		ignoreList.Add(g);
	}
	
	private bool IsIgnored(GameObject g)
	{
		for(int i = 0; i < ignoreList.Count; i++)
		{
			if(ignoreList[i] == null)
			{
				ignoreList.RemoveAt(i);
				i--;
				continue;
			}
			
			if(ignoreList[i] == g)
			{
				return true;
			}
		}
		
		return false;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Coin")
		{
			if(IsIgnored(other.gameObject))
			{
				return;
			}
			
			if(attractList.Contains(other.transform))
			{
				return;
			}
			
			other.GetComponent<Rigidbody>().isKinematic = true;
			attractList.Add(other.transform);
		}
	}
}
