namespace BrilaVio;

/// <summary>
/// Selects which popup window type shows a call.
/// </summary>
public enum POPUPSTYLE
{
    Classic,
    EzyVet
}
