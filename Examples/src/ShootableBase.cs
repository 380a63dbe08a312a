/*
 * Declares an empty component; it holds no state and no methods.
 */
using UnityEngine;



public class ShootableBase : MonoBehaviour {
}
