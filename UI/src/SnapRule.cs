/// <summary>
/// Placements a dragged block can take relative to a snap candidate, or None.
/// </summary>
public enum SnapRule
{
    Left,
    Right,
    Inside,
    Around,
    Below,
    Top,
    None,
}
