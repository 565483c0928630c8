/*
 * Contract shared by popup windows: a Guid identity plus five button events, whose delegates carry
 * the client to open or the call to copy.
 */
using GarvaRia.Core;
using GarvaRia.Core.DatabaseModels;

namespace BrilaVio;

public delegate void GarvariaDelegate(IPopup sender, PhoneClient client);
public delegate void CopyNumberDelegate(IPopup sender, IncomingCallMQTT incomingCall);

public partial interface IPopup
{
    Guid Guid { get; set; }
    event GarvariaDelegate? GarvariaButtonClicked;
    event CopyNumberDelegate? CopyButtonClicked;
    event EventHandler? SkipUpdateButtonClicked;
    event EventHandler? CloseButtonClicked;
    event EventHandler? TokenRefreshButtonClicked;
}
