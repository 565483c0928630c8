/*
 * Pairs a POPUPLOCATION corner with a display name; the enum's four values name the screen corners
 * that PopupManager stacks popups from.
 */
namespace BrilaVio;
public class PopupLocation
{
    private POPUPLOCATION _popuplocation;
    private string _name;

    public POPUPLOCATION Popuplocation
    {
        get { return _popuplocation; }
        set { _popuplocation = value; }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

}


public enum POPUPLOCATION
{
    Topleft,
    Topright,
    Bottomleft,
    Bottomright

}
