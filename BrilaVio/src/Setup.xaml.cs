/*
 * Shows the app's settings for editing and saves them. The constructor copies the current values
 * from static App settings into bindable properties and fills the option lists before DataContext
 * is set. SubmitData validates the filter mask first, then writes the values back to App and
 * persists them through RegistryStuff. The stored connection secret is never shown: the password
 * box holds one asterisk per secret character, and only a changed value is saved. SetupValidator
 * accepts an empty mask or exactly ten digits. Two test handlers show sample popups through the
 * app's popup manager.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using GarvaRia.Core;

namespace BrilaVio;

public partial class Setup : Window
{
    public Setup()
    {
        // The option lists are plain lists, so they are filled before DataContext is set, and
        // bindings see the full contents on first read.
        PopupLocations.Add(new()
        {
            Name = "Top Left",
            Popuplocation = POPUPLOCATION.Topleft
        });

        PopupLocations.Add(new()
        {
            Name = "Top Right",
            Popuplocation = POPUPLOCATION.Topright
        });

        PopupLocations.Add(new()
        {
            Name = "Bottom Left",
            Popuplocation = POPUPLOCATION.Bottomleft
        });

        PopupLocations.Add(new()
        {
            Name = "Bottom Right",
            Popuplocation = POPUPLOCATION.Bottomright
        });


        Popupstyles.Add(new()
        {
            Name = "Classic",
            Popupstyle = POPUPSTYLE.Classic
        });

        Popupstyles.Add(new()
        {
            Name = "ezyVet",
            Popupstyle = POPUPSTYLE.EzyVet
        });


        // Edits change only these copies. App is updated only when SubmitData passes validation.
        PopupLocation = App.PopupLocation;
        PopupStyle = App.PopupStyle;

        PluginName = App.CRM;
        UpdateChannel = App.UpdateChannel;
        ChromeExtention = App.ChromeExtension;
        CRMDelay = App.CRMDelay.ToString();
        FilterMask = App.FilterMask;
        ShouldHidePopups = App.ShouldHidePopups;

        // Only the secret's length is used, to build an asterisk mask of the same length.
        var connectionSecretLength = RegistryStuff.GetConnectionSecret().Length;
        var passwordMask = new string('*', connectionSecretLength);
        InitializeComponent();
        ConnectionSecretTxt.Password = passwordMask;
        DataContext = this;
        this.Closed += Setup_Closed;
    }

    private void Setup_Closed(object sender, EventArgs e)
    {
        try
        {
            // Closing forces a garbage collection. The finally block detaches this handler and
            // runs collect, wait for finalizers, collect, so objects freed by finalizers are
            // reclaimed in the second pass.
            GC.Collect();
        }
        catch (Exception ex)
        {
            RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(),
                ex);
        }
        finally
        {
            this.Closed -= Setup_Closed;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }

    private void showpupup(object sender, RoutedEventArgs e)
    {
        // An unknown caller with no linked clients, used to preview the popup.
        var pi = new GarvaRia.Core.PopupInfo()
        {
            Guid = Guid.NewGuid(),
            CallerID = "test",
            Number = "444444",
            IsKnown = false,
            Clients = new List<GarvaRia.Core.DatabaseModels.PhoneClient>()
        };

        // Queues the popup on the UI thread without blocking the click handler.
        Application.Current.Dispatcher.InvokeAsync(() => (Application.Current as App).PopupManager.ShowPopup(ref pi));
    }

    private void showpupup2(object sender, RoutedEventArgs e)
    {
        // A known caller with one linked client, used to preview that popup layout.
        var pi = new GarvaRia.Core.PopupInfo()
        {
            Guid = Guid.NewGuid(),
            CallerID = "Sample Caller",
            Number = "5555550100",
            IsKnown = true,
            Clients = new List<GarvaRia.Core.DatabaseModels.PhoneClient>()
                { new() { ClientId = "666", FirstName = "first", LastName = "last" } }
        };

        Application.Current.Dispatcher.InvokeAsync(() => (Application.Current as App).PopupManager.ShowPopup(ref pi));
    }


    public POPUPLOCATION PopupLocation { get; set; }
    public POPUPSTYLE PopupStyle { get; set; }
    public string PluginName { get; set; }
    public string FilterMask { get; set; }
    public string ConnectionSecret { get; set; }
    public string UpdateChannel { get; set; }
    public bool ChromeExtention { get; set; }
    public bool ShouldHidePopups { get; set; }
    public string CRMDelay { get; set; }
    public IList<PopupLocation> PopupLocations { get; set; } = new List<PopupLocation>();
    public IList<PopupStyle> Popupstyles { get; set; } = new List<PopupStyle>();

    /// <summary>
    /// The plugin list is read once, when the window is constructed.
    /// </summary>
    public IList<PluginListItem> Plugins { get; set; } = CRMPluginManager.ListPlugins();

    private void CloseBtn(object sender, RoutedEventArgs e)
    {
        this.Close();
    }


    private void SubmitData(object sender, RoutedEventArgs e)
    {
        // An invalid mask stops the submit before any setting is changed.
        if (!ValidateFormFields())
        {
            return;
        }

        App.PopupStyle = PopupStyle;
        App.PopupLocation = PopupLocation;
        // The update channel and the CRM delay are read from their text boxes directly, not from
        // the bound properties.
        App.UpdateChannel = UpdateChannelTXT.Text;
        App.ChromeExtension = ChromeExtention;
        App.FilterMask = FilterMask;
        App.ShouldHidePopups = ShouldHidePopups;

        try
        {
            // Empty or non-numeric text falls back to 100. For example, "250" gives 250 and "abc"
            // gives 100.
            if (CRMTDelay.Text.Length > 0 && int.TryParse(CRMTDelay.Text, out _))
            {
                App.CRMDelay = Convert.ToInt32(CRMTDelay.Text.Trim());
            }
            else
            {
                App.CRMDelay = 100;
            }
        }
        catch (Exception ex)
        {
            RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(), ex);
            Console.WriteLine(ex);
            App.CRMDelay = 100;
        }

        // PluginName is saved to the registry but App.CRM is not changed, so the plugin change
        // needs a restart.
        RegistryStuff.SaveSettings(PopupLocation, PopupStyle, PluginName, UpdateChannelTXT.Text, ChromeExtention,
            FilterMask, ShouldHidePopups);

        // Only set the secret if it's been updated from the default dummy
        if (!ConnectionSecretTxt.Password.All(x => x == '*'))
        {
            // The new secret is both stored and handed to the message client straight away.
            RegistryStuff.SetConnectionSecret(ConnectionSecretTxt.Password);
            App.MQClient.SetData(ConnectionSecretTxt.Password);
        }

        // App.CRM still holds the plugin loaded at startup, so any different selection triggers
        // the restart notice.
        if (App.CRM != PluginName)
        {
            MessageBox.Show("Please restart Garvaria to apply settings");
        }
    }

    private bool ValidateFormFields()
    {
        var res = true;

        SetupValidator sv = new();
        var validMask = sv.IsFilterMaskValid(FilterMask);
        if (!validMask)
        {
            MessageBox.Show("Please enter an 10-digit number (without any special characters or whitespace)",
                "Invalid Filter Mask", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        res &= validMask;

        return res;
    }

    private void Setup_OnLoaded(object sender, RoutedEventArgs e)
    {
    }
}

public class SetupValidator
{
    /// <summary>
    /// A null or empty mask means no filter and is accepted. Otherwise the mask must be exactly ten
    /// ASCII digits. The match has a 5-second timeout, and a timeout counts as invalid.
    /// </summary>
    public bool IsFilterMaskValid(string filterMask)
    {
        if (string.IsNullOrEmpty(filterMask))
        {
            return true;
        }

        try
        {
            return Regex.Match(filterMask, "^[0-9]{10}$", RegexOptions.None, TimeSpan.FromSeconds(5)).Success;
        }
        catch (RegexMatchTimeoutException)
        {
            Console.Error.WriteLine("Regex timed out while matching filter mask!");
            return false;
        }
    }
}
