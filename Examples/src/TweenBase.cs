/*
 * Common base type for the tween components; it adds no members.
 */
using UnityEngine;

public class TweenBase : MonoBehaviour
{
}
