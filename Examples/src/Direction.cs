/// <summary>
/// The four ways into a junction; the value is the index of its traffic light (0..3).
/// </summary>
public enum Direction
{
    North,
    East,
    South,
    West
}
