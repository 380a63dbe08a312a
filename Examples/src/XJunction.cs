/*
 * Intersection node that caches whether its traffic light gives its direction right of way. While
 * the way is blocked it returns itself, so a vehicle stays parked on it and asks again each
 * physics step.
 */
using UnityEngine;

public class XJunction : NodeBase
{
    public Direction direction;
    public Transform leftTurn;
    public Transform rightTurn;
    public Transform straight;
    [SerializeField] private TrafficLight trafficLight;
    private bool isGreen;

    private void Start()
    {
        trafficLight.onDirectionSwitched += CheckDirection;
        CheckDirection();
    }

    private void CheckDirection()
    {
        // Read at Start and again each time the light notifies.
        isGreen = trafficLight.IsFree(direction);
    }

    public override Transform GetNextNode()
    {
        if(!isGreen)
        {
            return transform;
        }

        // When all three exits are set: left 20%, right 20% of the remaining 80% (16%), straight
        // 64%. A missing exit skips its roll.
        return leftTurn && Random.Range(0, 1f) < .2f ? leftTurn : rightTurn && Random.Range(0, 1f) < .2f ? rightTurn : straight;
    }
}
