/*
 * Window that presents one incoming call from a PopupInfo and reports the user's choice through
 * the IPopup events. The constructor first applies the known or unknown brushes, styles and phone
 * icon template from the window's resources. It then decides what the single primary button does:
 * open the known client, refresh a digitail token or copy the number. The close button is wired in
 * every case and raises CloseButtonClicked. Each handler raises its event before it closes the
 * window.
 */
using System.Windows;
using System.Windows.Media;
using GarvaRia.Core;
using GarvaRia.Core.DatabaseModels;
using Clipboard = System.Windows.Clipboard;
using Control = System.Windows.Controls.Control;

namespace BrilaVio.ViewModels.Popups.EzyVetPopup;

public partial class EzyVetPopupWindow : Window, IPopup
{
    /// <summary>
    /// All shown state is read from this PopupInfo; the window does not copy its values.
    /// </summary>
    private readonly PopupInfo _popupInfo;
    
    /// <summary>
    /// Reads and writes go straight through to the PopupInfo, so the window and the info always
    /// share one Guid.
    /// </summary>
    public Guid Guid 
    {
        get => _popupInfo.Guid;
        set => _popupInfo.Guid = value;
    }
    
    public string Number
    {
        get => _popupInfo.Number;
        set => _popupInfo.Number = value;
    }

    public void DisposeParent()
    {
        Close();
    }

    public event GarvariaDelegate? GarvariaButtonClicked;
    public event CopyNumberDelegate? CopyButtonClicked;
    public event EventHandler? SkipUpdateButtonClicked;
    public event EventHandler? CloseButtonClicked;
    public event EventHandler? TokenRefreshButtonClicked;
    
    public EzyVetPopupWindow(PopupInfo popupInfo) 
    {
        _popupInfo = popupInfo;
        // This *SHOULD* allow us to access all the properties in this class in
        // the XAML 
        // https://learn.microsoft.com/en-us/previous-versions/windows/silverlight/dotnet-windows-silverlight/cc221439(v=vs.95)#BKMK_ElementParameterPart2
        DataContext = this;
        InitializeComponent();
        // Runs after InitializeComponent because it sets named elements and looks up the window's
        // resources.
        SetPopupState();
    }

    private void SetPopupState()
    {
        var isKnown = _popupInfo.IsKnown;
        SetColors(isKnown);
        
        // Keeps the popup off the taskbar.
        ShowInTaskbar = false;
        PhoneNumberText.Text = _popupInfo.Number;
        // Wired before the branches below, so the close button behaves the same in all three
        // states.
        CloseButton.Click += OnCloseButtonPressed;
        if (!string.IsNullOrEmpty(_popupInfo.Line))
        {
            LineLabelText.Visibility = Visibility.Visible;
            LineLabelText.Content = "Line: " + _popupInfo.Line; 
        }
        // Known callers take the first client; the Garvaria handler later reads Clients[0], the
        // same entry, so the name shown matches the record opened.
        if (isKnown)
        {
            // first() should be fine as we are already checking for IsKnown parameter and
            // if we know the caller we should have at least 1 entry in the list.
            var firstClient = _popupInfo.Clients.First();
            CallerNameText.Text = firstClient.FirstName + " " + firstClient.LastName;
            PrimaryButton.Content = "Garvaria!";
            PrimaryButton.Click += OnGarvariaButtonPressed;
        }
        else
        {
            // Same digitail test as the classic popup: an empty or null Number and a caller ID of
            // digitail in any letter case; a null CallerID never matches.
            if (!isKnown && string.IsNullOrEmpty(_popupInfo.Number) && _popupInfo.CallerID?.ToLower() == "digitail")
            {
                PrimaryButton.Content = "Refresh Token";
                PrimaryButton.Click += OnTokenRefreshButtonPressed;
                // A fixed en-US culture keeps title casing the same on every machine, so digitail
                // is shown as Digitail.
                var cultureInfo = new System.Globalization.CultureInfo("en-US", false);
                var textInfo = cultureInfo.TextInfo;
                CallerNameText.Text = textInfo.ToTitleCase(_popupInfo.CallerID);
                // Replaces the empty number set above, which tells the user why the button now
                // refreshes a token.
                PhoneNumberText.Text = "Token Expired";
            }
            else
            {
                // Default to just the caller ID if we don't have one we assume it is invalid 
                // and just say we don't know who it is.
                CallerNameText.Text = string.IsNullOrEmpty(_popupInfo.CallerID) ? "Unknown Caller" : _popupInfo.CallerID;
                PrimaryButton.Content = "Copy Number";
                PrimaryButton.Click += OnCopyButtonPressed;
            }
        }
    }

    /// <summary>
    /// Both BorderBrush and Background of the container take the primary brush, while the clipping
    /// mask takes the surface brush.
    /// </summary>
    private void SetColors(bool isKnown)
    {
        var primaryColor = GetPrimaryBrush(isKnown);
        var borderColor = GetSurfaceBrush(isKnown);
        var callerNameStyle = GetCallerNameTextStyle(isKnown);
        var phoneNumberStyle = GetPhoneNumberTextStyle(isKnown);
        var primaryButtonStyle = GetPrimaryButtonStyle(isKnown);
        var phoneIconTemplate = GetPhoneIconTemplate(isKnown);
        
        BorderContainer.BorderBrush = primaryColor;
        BorderContainer.Background = primaryColor;
        ClippingMask.Background = borderColor;
        CallerNameText.Style = callerNameStyle;
        PhoneNumberText.Style = phoneNumberStyle;
        PrimaryButton.Style = primaryButtonStyle;
        PhoneIcon.Template = phoneIconTemplate;
    }
    
    private void OnCloseButtonPressed(object sender, RoutedEventArgs _)
    {
        CloseButtonClicked?.Invoke(this, null);
        Close();
    }
    
    private void OnCopyButtonPressed(object sender, RoutedEventArgs _)
    {
        // Clipboard.SetText throws on a null string, so this path relies on Number being set.
        Clipboard.SetText(_popupInfo.Number);

        var call = new IncomingCallMQTT
        {
            CallerID = _popupInfo.CallerID, Number = _popupInfo.Number
        };
        
        CopyButtonClicked?.Invoke(this, call);
        Close();
    }

    private void OnGarvariaButtonPressed(object sender, RoutedEventArgs _)
    {
        GarvariaButtonClicked?.Invoke(this, _popupInfo.Clients[0]);
        Close();
    }
    
    private void OnTokenRefreshButtonPressed(object sender, RoutedEventArgs _)
    {
        TokenRefreshButtonClicked?.Invoke(this, null);
        Close();
    }

    /// <summary>
    /// Each getter maps a state to one of two resource keys. A key that is missing or holds another
    /// type yields null, which clears the target property.
    /// </summary>
    private Brush? GetPrimaryBrush(bool isKnown)
    {
        return (isKnown ? Resources["KnownPrimary"] : Resources["UnknownPrimary"]) as Brush;
    }

    private Brush? GetSurfaceBrush(bool isKnown)
    {
        return (isKnown ? Resources["KnownSurface"] : Resources["UnknownSurface"]) as Brush;
    }

    private Style? GetCallerNameTextStyle(bool isKnown)
    {
        return (isKnown ? Resources["KnownCallerNameTextStyle"] : Resources["UnknownCallerNameTextStyle"]) as Style;
    }
    
    private Style? GetPhoneNumberTextStyle(bool isKnown)
    {
        return (isKnown ? Resources["KnownPhoneNumberTextStyle"] : Resources["UnknownPhoneNumberTextStyle"]) as Style;
    }
    
    private Style? GetPrimaryButtonStyle(bool isKnown)
    {
        return (isKnown ? Resources["KnownPrimaryButtonStyle"] : Resources["UnknownPrimaryButtonStyle"]) as Style;
    }

    private System.Windows.Controls.ControlTemplate? GetPhoneIconTemplate(bool isKnown)
    {
        return (isKnown ? Resources["KnownPhoneIcon"] : Resources["UnknownPhoneIcon"]) as System.Windows.Controls.ControlTemplate;
    }
}
