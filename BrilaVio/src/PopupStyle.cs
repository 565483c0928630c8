/*
 * Pairs a POPUPSTYLE with a display name; the enum's two values choose which popup window class
 * PopupManager creates.
 */
namespace BrilaVio;
public class PopupStyle
{
    private POPUPSTYLE _popupstyle;
    private string _name;

    public POPUPSTYLE Popupstyle
    {
        get { return _popupstyle; }
        set { _popupstyle = value; }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

}


public enum POPUPSTYLE
{
    Classic,
    EzyVet
}
