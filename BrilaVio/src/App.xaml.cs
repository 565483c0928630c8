/*
 * Starts the tray client and keeps its settings in static fields that the rest of the program
 * reads. Application_Startup creates the MQTT client and the popup manager, puts up the tray icon
 * and its menu, and loads the registry settings. Only after those settings are loaded does it
 * build the plugin manager from CRM and load the plugin. The two icon methods change the tray
 * image through the WPF dispatcher, so any thread can call them.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using GarvaRia.Core;
using Mindscape.Raygun4Net;
using Application = System.Windows.Application;

namespace BrilaVio;

/// <summary>
/// Starts the tray client: one MQTT client, one popup manager, the chosen CRM plugin and the
/// settings stored in the registry, with a tray icon whose menu opens Setup and the reports.
/// </summary>
public partial class App : Application
{
    public static POPUPLOCATION PopupLocation;
    public static POPUPSTYLE PopupStyle;
    public static string CRM = "";
    public static string UpdateChannel = "";
    public static bool ChromeExtension;
    public static string FilterMask = "";
    public static bool ShouldHidePopups;
    public static int CRMDelay = 100;
    public static string ClientName = "";
    public static string LocationName = "";
    public static string MqttClientId = "";
    public static RaygunClient _raygunClient = new RaygunClient();
    internal static NetMQClient MQClient;
    public static CRMPluginManager CrmPluginManager;
    private static NotifyIcon _notifyIcon;

    internal PopupManager PopupManager { get; private set; }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
        MQClient = new NetMQClient();
        PopupManager = new PopupManager();

        _notifyIcon = new NotifyIcon { Icon = BrilaVio.Properties.Resources.Connecting, Text = "Garvaria", Visible = true };
        _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
        _notifyIcon.ContextMenuStrip.Items.Add("Setup", null, (_, _) => new Setup().Show());
        _notifyIcon.ContextMenuStrip.Items.Add("Reports", null, (_, _) => new ReportWindow().Show());
        // Disposing the icon before Shutdown takes it out of the notification area at once, rather
        // than leaving it there until the mouse passes over it.
        _notifyIcon.ContextMenuStrip.Items.Add("Exit", null, (_, _) => { _notifyIcon.Dispose(); Shutdown(); });

        RegistryStuff.LoadAllSettings();
        CrmPluginManager = new CRMPluginManager(CRM);
        CrmPluginManager.LoadPlugin();
    }

    /// <summary>
    /// InvokeAsync lets the caller await the change without blocking. SetIconToConnected uses
    /// Invoke instead, which blocks the calling thread until the dispatcher has run the change.
    /// </summary>
    public static async Task SetIconToConnecting()
    {
        await Current.Dispatcher.InvokeAsync(() => _notifyIcon.Icon = BrilaVio.Properties.Resources.Connecting);
    }

    public static void SetIconToConnected()
    {
        Current.Dispatcher.Invoke(() => _notifyIcon.Icon = BrilaVio.Properties.Resources.garvaria_icon);
    }
}
