/*
 * Value type holding one call's line, caller name and caller number.
 */
namespace BrilaVio;

public struct PhoneCall
{
    public string line;
    public string CallerName;
    public string CallerPhoneNumber;
}
