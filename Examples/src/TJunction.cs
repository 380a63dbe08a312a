using UnityEngine;

public class TJunction : NodeBase
{
    [SerializeField] private Transform turn;
    [SerializeField] private Transform straight;

    //Decides where to go. Can go straight or turn.
    public override Transform GetNextNode()
    {
        if (!straight)
        {
            return turn;
        }

        // With both exits set, the car turns 20% of the time.
        return turn && Random.Range(0, 1f) <= .2f ? turn : straight;
    }
}
