/// <summary>
/// Colour slots of a material used by ChangeColor.
/// </summary>
public enum Col
{
    Main,
    Rim,
    Spec
}
