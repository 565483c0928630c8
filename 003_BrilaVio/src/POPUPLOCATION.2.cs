namespace BrilaVio;

/// <summary>
/// Screen corner where popups are placed.
/// </summary>
public enum POPUPLOCATION
{
    Topleft,
    Topright,
    Bottomleft,
    Bottomright

}
