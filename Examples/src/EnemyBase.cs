/*
 * Declares a component with an empty Start method and no state.
 */
using UnityEngine;



public class EnemyBase : MonoBehaviour 
{
	void Start () {
	
	}
}
