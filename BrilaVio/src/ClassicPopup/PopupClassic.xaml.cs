/*
 * Window that shows one incoming call from a PopupInfo and reports the user's choice through the
 * IPopup events. The constructor picks the known or unknown layout from IsKnown. Each layout sets
 * its colors, fills the name and number text and wires its own click handlers, so only the buttons
 * of the chosen layout raise events. Every handler raises its event first and then closes the
 * window. An unknown caller with no number and a caller ID of digitail instead gets a single
 * button that raises TokenRefreshButtonClicked.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GarvaRia.Core;
using Clipboard = System.Windows.Clipboard;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace BrilaVio.ClassicPopup;

public partial class PopUpClassic : Window, IPopup
{
    
    public Guid Guid { get; set; }
    public PopupInfo _popupInfo;
    public Color BackgroundColor;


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
    
    public PopUpClassic(PopupInfo popupInfo)
    {
        // Guid is copied from the PopupInfo here, so a later change to either one is not seen by
        // the other.
        Guid = popupInfo.Guid;
        _popupInfo = popupInfo;
        InitializeComponent();

        // Without a line the label keeps whatever visibility the XAML gives it.
        if (!string.IsNullOrEmpty(_popupInfo.Line))
        {
            LineLabelText.Visibility = Visibility.Visible;
            LineLabelText.Content = "Line: " + _popupInfo.Line; 
        }
        
        // Runs after InitializeComponent because both layouts set named elements that
        // InitializeComponent creates.
        if (_popupInfo.IsKnown)
        {
            SetColorToKnown();
        }
        else
        {
            SetColorToUnknown();
        }

        DataContext = this;
    }

    /// <summary>
    /// Known layout hides the Left and Right buttons and shows the single Garvaria button. Clients
    /// must hold at least one entry, because Clients[0] is read here and again on click.
    /// </summary>
    private void SetColorToKnown()
    {
        UIPath.Fill = new SolidColorBrush(Color.FromRgb(34, 84, 207)); //#2254cf
        UIPath.Stroke = new SolidColorBrush(Color.FromRgb(32, 78, 190)); //#204ebE
        UIPath.Fill = new SolidColorBrush(Color.FromRgb(0, 0, 254));
        LeftButton.Visibility = Visibility.Hidden;
        RightButton.Visibility = Visibility.Hidden;
        GarvaRiaButton.Visibility = Visibility.Visible;
        GarvaRiaButton.HoverColor = new SolidColorBrush(Color.FromRgb(34, 70, 190));
        GarvaRiaButton.Background = new SolidColorBrush(Color.FromRgb(4, 19, 83));
        GarvaRiaButton.StrokeColor = new SolidColorBrush(Color.FromRgb(130, 174, 249));
        CloseButton.BackgroundOvalFill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 128));

        // Last name comes first, so LastName "Smith" and FirstName "Anna" show as "Smith Anna".
        KnownCallerNameTXT.Text = _popupInfo.Clients[0].LastName + " " + _popupInfo.Clients[0].FirstName;
        KnownCallerNameTXT.Visibility = Visibility.Visible;   
        KnownCallerNameTXT.TextAlignment = TextAlignment.Center;

        PhoneNumberTXT.Text = _popupInfo.Number;
        GarvaRiaButton.Title = "Garvaria!";

        GarvaRiaButton.Click += OnGarvaRiaButtonOnMouseUp;
        // In this layout the close button raises SkipUpdateButtonClicked, not CloseButtonClicked.
        CloseButton.MouseUp += OnKnownCallerCloseButtonOnMouseUp;
    }


    private void OnKnownCallerCloseButtonOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        SkipUpdateButtonClicked?.Invoke(this, null);
        this.Close();
    }

    /// <summary>
    /// Passes the same Clients[0] whose name the layout displays.
    /// </summary>
    private void OnGarvaRiaButtonOnMouseUp(object sender, RoutedEventArgs routedEventArgs)
    {
        GarvariaButtonClicked?.Invoke(this, _popupInfo.Clients[0]);
        Close();
    }

    /// <summary>
    /// Setup the appropriate colors for the unknown state 
    /// </summary>
    private void SetColorToUnknown()
    {
        // Unknown layout shows the Copy Number and Skip buttons and uses the caller ID in the name
        // slot.
        UIPath.Fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        UIPath.Stroke = new SolidColorBrush(Color.FromRgb(255, 15, 0));
        
        LeftButton.Visibility = Visibility.Visible;
        RightButton.Visibility = Visibility.Visible;
        GarvaRiaButton.Visibility = Visibility.Hidden;

        this.PhoneNumberTXT.Text = _popupInfo.Number;

        // No fallback text is used, so an empty caller ID leaves the name blank.
        KnownCallerNameTXT.Text = _popupInfo.CallerID;
        KnownCallerNameTXT.Visibility = Visibility.Visible;   
        KnownCallerNameTXT.TextAlignment = TextAlignment.Center;
        

        RightButton.Title = "Skip";
        LeftButton.Title = "Copy Number";

        LeftButton.HoverColor = new SolidColorBrush(Color.FromRgb(255, 51, 51));
        RightButton.HoverColor = new SolidColorBrush(Color.FromRgb(255, 51, 51));
        
        CloseButton.BackgroundOvalFill = new SolidColorBrush(Color.FromArgb(255, 128, 0, 0));
        
        // These are wired before the digitail check, so they stay attached even when that branch
        // hides the Left and Right buttons, and the close button still raises CloseButtonClicked.
        this.RightButton.Click += OnRightButtonOnMouseUp;
        this.LeftButton.Click += OnLeftButtonOnMouseUp;
        this.CloseButton.MouseUp += OnCloseButtonOnMouseUp;

        // Needs an empty or null Number and a caller ID equal to digitail in any letter case; a
        // null CallerID makes the ?. yield null, so the test is false.
        if (string.IsNullOrEmpty(_popupInfo.Number) && _popupInfo.CallerID?.ToLower() == "digitail") 
        {
            // Digitail Integration
            this.LeftButton.Visibility = Visibility.Hidden;
            this.RightButton.Visibility = Visibility.Hidden;
            this.GarvaRiaButton.Visibility = Visibility.Visible;
            this.GarvaRiaButton.Title = "Connect to Digitail";
            this.GarvaRiaButton.Click += OnDigitailButtonOnMouseUp;
            // If LeftButton.Width is 120 the button becomes 150; if Width is unset it is NaN, and
            // NaN plus 30 stays NaN, which leaves the width automatic.
            this.GarvaRiaButton.Width = this.LeftButton.Width + 30;
        }
    }

    private void OnRightButtonOnMouseUp(object sender, RoutedEventArgs routedEventArgs)
    {
        SkipUpdateButtonClicked?.Invoke(this, null);
        Close();
    }

    private void OnLeftButtonOnMouseUp(object sender, RoutedEventArgs routedEventArgs)
    {
        // Clipboard.SetText throws on a null string, so this handler relies on Number being set.
        Clipboard.SetText(_popupInfo.Number);

        // Only CallerID and Number are carried into the event argument.
        var call = new IncomingCallMQTT
        {
            CallerID = _popupInfo.CallerID, 
            Number = _popupInfo.Number
        };
        
        CopyButtonClicked?.Invoke(this, call);
        Close();
    }

    /// <summary>
    /// Reached only in the digitail case, where the Garvaria button is relabelled.
    /// </summary>
    private void OnDigitailButtonOnMouseUp(object sender, RoutedEventArgs routedEventArgs)
    {
        TokenRefreshButtonClicked?.Invoke(this, null);
        Close();
    }

    private void OnCloseButtonOnMouseUp(object sender, MouseButtonEventArgs e)
    {
        CloseButtonClicked?.Invoke(this, null);
        Close();
    }
 
    public delegate void CloseMe();

    private void CloseForm(object? sender, MouseButtonEventArgs e)
    {
    }

    private void ClosePopupBubble_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void FormLoaded(object? sender, RoutedEventArgs args)
    {
    }
}
