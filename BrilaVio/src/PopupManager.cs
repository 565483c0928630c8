/*
 * Shows incoming-call and token-refresh popups and manages how long they live. Each window is
 * built in the style set by App.PopupStyle, takes a slot from the shared PopupList, is placed by
 * SetPosition from that slot and App.PopupLocation, and is kept topmost. A popup leaves the list
 * when its window closes, when it is dismissed by Guid, or 30 seconds after it loads. When a CRM
 * plugin is selected, the buttons hand the caller to that plugin and broadcast a dismissal through
 * the MQ client.
 */
using System;
using BrilaVio.ClassicPopup;
using GarvaRia.Core;
using BrilaVio.ViewModels.Popups.EzyVetPopup;
using System.Windows;
using System.Threading.Tasks;
using GarvaRia.Core.DatabaseModels;

namespace BrilaVio;
internal class PopupManager
{
    private static readonly object lockname = new object();

    // Limited to 25 simultaneous popups to avoid popup spam causing a memory / faults in clientMain
    public PopupManager()
    {
    }

    /// <summary>
    /// Add returns the slot index that drives placement, or -1 when no slot is free; entries are
    /// found and removed by popup Guid.
    /// </summary>
    private PopupList popupList = new PopupList(25);

    #region Event Handling
    /// <summary>
    /// Nothing is shown when popups are hidden in settings or when the filter rejects the number.
    /// Handlers are attached before Show because Loaded, which starts the 30-second auto-close,
    /// fires only after Show.
    /// </summary>
    internal void ShowPopup(ref PopupInfo info)
    {
        if (App.ShouldHidePopups)
        {
            return;
        }

        // The filter is rebuilt on each call, so it always uses the current App.FilterMask.
        IncomingCallFilter filter = new IncomingCallFilter(App.FilterMask);

        Console.WriteLine("incoming call to Garvaria client is " + info.Number);
        if (!filter.ShouldCallShowPopup(info.Number))
        {
            Console.WriteLine("Masking popup for incoming call " + info.Number);
            return;
        }

        IPopup? popup = null;

        // Both window classes are used as IPopup and also cast to Window below, so any style added
        // here must be both.
        switch (App.PopupStyle)
        {
            case POPUPSTYLE.Classic:
                popup = new PopUpClassic(info);
                break;
            case POPUPSTYLE.EzyVet:
                popup = new EzyVetPopupWindow(info);
                break;
        }

        int position = popupList.Add(popup);
        // With all 25 slots taken the popup could be neither placed nor dismissed, so it is dropped.
        if (position == -1)
        {
            ((Window)popup).Close();
            return;
        }

        ((Window)popup).Loaded += OnLoaded;
        ((Window)popup).Deactivated += OnDeactivated;
        ((Window)popup).Topmost = true;
        // Only incoming-call popups wire the fetch and copy buttons; token popups wire the refresh
        // button instead.
        popup.GarvariaButtonClicked += Popup_GarvariaButtonClicked;
        popup.CopyButtonClicked += Popup_CopyButtonClicked;
        ((Window)popup).Closed += PopupManager_Closed;

        // Placement needs the slot from Add and runs before Show, so the window opens at its final
        // position.
        SetPosition(position, popup);
        ((Window)popup).Show();
    }

    /// <summary>
    /// Unlike ShowPopup, this ignores the hide-popups setting and the number filter, and it wires
    /// only the refresh button.
    /// </summary>
    internal void ShowTokenPopup(ref PopupInfo info)
    {
        IPopup? popup = null;

        switch (App.PopupStyle)
        {
            case POPUPSTYLE.Classic:
                popup = new PopUpClassic(info);
                break;
            case POPUPSTYLE.EzyVet:
                popup = new EzyVetPopupWindow(info);
                break;
        }

        int position = popupList.Add(popup);
        // With all 25 slots taken the popup could be neither placed nor dismissed, so it is dropped.
        if (position == -1)
        {
            ((Window)popup).Close();
            return;
        }

        ((Window)popup).Loaded += OnLoaded;
        ((Window)popup).Deactivated += OnDeactivated;
        ((Window)popup).Topmost = true;
        popup.TokenRefreshButtonClicked += RefreshTokenButtonClicked;
        ((Window)popup).Closed += PopupManager_Closed;
        SetPosition(position, popup);
        ((Window)popup).Show();
    }

    /// <summary>
    /// With a CRM plugin loaded, asks it to fetch an unknown caller from the call details and then
    /// broadcasts a dismissal for this popup's Guid. Without a plugin, only a warning box appears
    /// and the popup stays open.
    /// </summary>
    private async void Popup_CopyButtonClicked(IPopup sender, IncomingCallMQTT incomingCall)
    {
        if (App.CrmPluginManager.CurrentPlugin != null && App.CrmPluginManager.CurrentPlugin.Instance != null)
        {
            App.CrmPluginManager.CurrentPlugin.Instance.FetchUnknownClient(incomingCall);
            await App.MQClient.BroadcastDismiss(sender.Guid);
        }
        else
        {
            MessageBox.Show("Please select a CRM under Settings", "No CRM Selected!", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
        }
    }

    /// <summary>
    /// Builds the OAuth authorization-code URL from the CRM URL, client ID and redirect URL in the
    /// machine registry, opens it in the default browser through the shell, then broadcasts a
    /// dismissal for the popup that raised the event.
    /// </summary>
    private async void RefreshTokenButtonClicked(object? sender, EventArgs e)
    {
        var apiUrl = RegistryStuff.GetCrmAPIUrl();
        var clientId = RegistryStuff.GetCrmClientId();
        var redirectUrl = RegistryStuff.GetCrmRedirectUrl();
        var authCodeEndPoint = $"{apiUrl}/oauth/authorize?response_type=code&client_id={clientId}&redirect_uri={redirectUrl}&grant_type=authorization_code";
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = authCodeEndPoint, UseShellExecute = true });
        await App.MQClient.BroadcastDismiss(((IPopup)sender).Guid);
        
    }

    /// <summary>
    /// Runs on every closing path. It detaches every handler that either Show method may have
    /// attached, so the closed window no longer refers back to this manager, and it frees the
    /// popup's slot.
    /// </summary>
    private void PopupManager_Closed(object? sender, EventArgs e)
    {
        Window window = (Window)sender;
        IPopup popup = (IPopup)sender;
        window.Loaded -= OnLoaded;
        window.Deactivated -= OnDeactivated;
        popup.GarvariaButtonClicked -= Popup_GarvariaButtonClicked;
        popup.CopyButtonClicked -= Popup_CopyButtonClicked;
        popup.TokenRefreshButtonClicked -= RefreshTokenButtonClicked;
        window.Closed -= PopupManager_Closed;
        RemovePopupFromList(popup);
    }

    /// <summary>
    /// Auto-close: 30 seconds after the window loads, the popup is removed from the list and
    /// closed.
    /// </summary>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        await Task.Delay(TimeSpan.FromSeconds(30));
        ClosePopup((IPopup)sender);

    }

    /// <summary>
    /// Another window taking focus can push the popup behind it, so Topmost is set again each time
    /// the popup loses activation.
    /// </summary>
    private void OnDeactivated(object? sender, EventArgs e)
    {
        ((Window)sender).Topmost = true;
    }

    /// <summary>
    /// With a CRM plugin loaded, passes the caller's client record to it and broadcasts a
    /// dismissal; without one, a warning box is shown. In both cases the fetch is then reported for
    /// this popup's Guid.
    /// </summary>
    private async void Popup_GarvariaButtonClicked(IPopup sender, PhoneClient client)
    {
        // If the CRM has been selected, we will attempt to invoke the relevant action in the crm plugin
        if (App.CrmPluginManager.CurrentPlugin != null && App.CrmPluginManager.CurrentPlugin.Instance != null)
        {
            App.CrmPluginManager.CurrentPlugin.Instance.FetchClient(client);
            await App.MQClient.BroadcastDismiss(sender.Guid);
        }
        else
        { // If no Crm has been selected, show a basic message box error.
            MessageBox.Show("Please select a CRM under Settings", "No CRM Selected!", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
        }
        App.MQClient.SendThatPopupWasFetched(sender.Guid);
        
    }
    #endregion

    #region Utility Functions
    /// <summary>
    /// Dispatcher.Invoke runs the close on the window's own thread and waits for it, so callers on
    /// other threads can use this method.
    /// </summary>
    internal void ClosePopup(IPopup popup)
    {
        //Before popup is closed, we must remove it from our stack so it does not automatically shuffle other popups. 
        RemovePopupFromList(popup);
        ((Window)popup)?.Dispatcher.Invoke(() => { ((Window)popup).Close(); });
    }

    /// <summary>
    /// Called from ClosePopup, ClosePopupbyGuid and the Closed handler.
    /// </summary>
    internal void RemovePopupFromList(IPopup popup)
    {
        popupList.RemoveByGUID(popup.Guid);
    }
    /// <summary>
    /// Forces a closure of the window.
    /// </summary>
    public void ClosePopupbyGuid(Guid guid)
    {
        // Only a popup found in the list is removed and closed, and the close runs on the window's
        // thread.
        var popup = popupList.GetPopupByGUID(guid);
        if (popup != null)
        {
            RemovePopupFromList(popup);
            // The as cast gives null for an IPopup that is not a Window, and then only the slot is
            // freed.
            Window window = popup as Window;
            window?.Dispatcher.Invoke(() => { window.Close(); });
        }
    }




    /// <summary>
    /// Stacks popups by slot, each one window height from the corner: at Bottomright with height
    /// 120 and slot 2, Top = work-area bottom − 360.
    /// </summary>
    private static void SetPosition(int pos, IPopup popup)
    {
        // Bottom corners stack upward and top corners stack downward; slot 0 sits flush in the
        // corner.
        Window window = (Window) popup;
        switch (App.PopupLocation)
        {
            // Bottomleft pins Left to 0 and measures from WpfScreenHelper's primary-screen working
            // area, while the other corners use SystemParameters.WorkArea.
            case POPUPLOCATION.Bottomleft:
                // Both branches give the same Top for slot 0, since Height times (0 + 1) is just
                // Height.
                if (pos > 0)
                {
                    window.Left = 0;
                    window.Top = WpfScreenHelper.Screen.PrimaryScreen.WorkingArea.Bottom - (window.Height * (pos + 1));
                }
                else
                {
                    window.Left = 0;
                    window.Top = WpfScreenHelper.Screen.PrimaryScreen.WorkingArea.Bottom - window.Height;
                }
                return;
            case POPUPLOCATION.Bottomright:
                if (pos == 0)
                {
                    // Right corners align the window's right edge with the work area by
                    // subtracting its Width.
                    window.Left = System.Windows.SystemParameters.WorkArea.Right - window.Width;
                    window.Top = System.Windows.SystemParameters.WorkArea.Bottom - window.Height;
                }
                else
                {
                    window.Left = System.Windows.SystemParameters.WorkArea.Right - window.Width;
                    window.Top = System.Windows.SystemParameters.WorkArea.Bottom - (window.Height * (pos + 1));
                }
                return;
            case POPUPLOCATION.Topleft:
                if (pos == 0)
                {
                    window.Left = System.Windows.SystemParameters.WorkArea.Left;
                    window.Top = System.Windows.SystemParameters.WorkArea.Top;
                }
                else
                {
                    window.Left = System.Windows.SystemParameters.WorkArea.Left;
                    // Top corners offset by Height times the slot: with height 120, slot 2 sits
                    // 240 below the work-area top.
                    window.Top = System.Windows.SystemParameters.WorkArea.Top + (window.Height * pos);
                }
                return;
            case POPUPLOCATION.Topright:
                if (pos == 0)
                {
                    window.Left = System.Windows.SystemParameters.WorkArea.Right - window.Width;
                    window.Top = System.Windows.SystemParameters.WorkArea.Top;
                }
                else
                {
                    window.Left = System.Windows.SystemParameters.WorkArea.Right - window.Width;
                    window.Top = System.Windows.SystemParameters.WorkArea.Top + (window.Height * pos);
                }
                return;
        }
    }
    #endregion

}
