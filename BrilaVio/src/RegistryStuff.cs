/*
 * Loads and saves the app's settings in the registry. LoadAllSettings copies each stored value
 * into App's static fields, where the popup code reads them, and hands a stored connection secret
 * to the MQ client. Absent values fall back to defaults set in each getter, and enum settings are
 * stored as their names.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Text;


namespace BrilaVio;
/// <summary>
/// User-level display settings go under HKCU; CRM, channel and flags go under the HKLM Garvaria
/// key.
/// </summary>
internal static class RegistryStuff
{
    /// <summary>
    /// When a secret is stored, App.MQClient must already exist, since SetData is called on it. The
    /// secret is read and decrypted twice, once for the check and once for SetData.
    /// </summary>
    internal static void LoadAllSettings()
    {
        App.PopupLocation = GetPopuplocation();
        App.PopupStyle = GetPopupStyle();
        App.CRM = GetCurrentCRM();
        App.UpdateChannel = GetUpdateChannel();
        App.ChromeExtension = GetChromeExtension();
        App.FilterMask = GetFilterMask();
        App.ShouldHidePopups = GetShouldHidePopups();
        if (!string.IsNullOrEmpty(GetConnectionSecret()))
        {
            App.MQClient.SetData(GetConnectionSecret());
        }
    }

    #region RegistryGetterSetters
    #region Helperfunctions
    private static RegistryKey MachineRegEntry(bool writable = false)
    {
        // OpenSubKey returns null when the key is absent, so every machine getter and setter then
        // throws a NullReferenceException; the key must exist beforehand. Only the setters open
        // it writable, since writing needs access to HKLM.
        return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Garvaria", writable);
    }
    private static RegistryKey MachineRegEntry32bit()
    {
        return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Garvaria", true);
    }
    /// <summary>
    /// CreateSubKey opens the key writable and creates it when absent, so the user settings do not
    /// need the key to exist beforehand.
    /// </summary>
    private static RegistryKey UserRegistryKey()
    {
        return Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Garvaria");
    }
    #endregion

    #region Setters
    /// <summary>
    /// Enum arguments written with kind String are stored as their names, such as Bottomright,
    /// which the getters parse back; bools are stored as DWord 1 or 0.
    /// </summary>
    internal static void SaveSettings(POPUPLOCATION PopupLocation, POPUPSTYLE PopupStyle, string pluginName, string updateChannel, bool ChromeExtension, string filterMask, bool shouldHidePopups)
    {
        UserRegistryKey().SetValue("PopupLocation", PopupLocation, RegistryValueKind.String);
        UserRegistryKey().SetValue("PopupStyle", PopupStyle, RegistryValueKind.String);
        UserRegistryKey().SetValue("FilterMask", filterMask, RegistryValueKind.String);

        MachineRegEntry(true).SetValue("CRMName", pluginName, RegistryValueKind.String);
        MachineRegEntry(true).SetValue("UpdateChannel", updateChannel, RegistryValueKind.String);
        MachineRegEntry(true).SetValue("ChromeExtension", ChromeExtension ? 1 : 0, RegistryValueKind.DWord);
        MachineRegEntry(true).SetValue("HidePopups", shouldHidePopups ? 1 : 0, RegistryValueKind.DWord);

    }

    internal static void SetConnectionSecret(string secret)
    {
        // The encrypted string is stored as UTF-32 bytes, so GetConnectionSecret must decode it
        // with the same encoding before decrypting.
        MachineRegEntry(true).SetValue("WAMPSecret", Encoding.UTF32.GetBytes(DataProtectionApiWrapper.Encrypt(secret)), RegistryValueKind.Binary);
    }
    #endregion

    #region Getters
    internal static POPUPLOCATION GetPopuplocation()
    {
        // Matching ignores case. An absent value parses the default Bottomright, while an
        // unparsable string leaves result at Topleft, the enum's zero value. A non-string value
        // makes the cast throw.
        Enum.TryParse<POPUPLOCATION>((string)UserRegistryKey().GetValue("PopupLocation", "Bottomright"), true, out var result);
        return result;
    }

    internal static POPUPSTYLE GetPopupStyle()
    {
        // An unparsable name leaves style at Classic, the zero value.
        Enum.TryParse<POPUPSTYLE>((string)UserRegistryKey().GetValue("PopupStyle", "Classic"), true, out var style);
        return style;
    }

    internal static string GetFilterMask()
    {
        return UserRegistryKey().GetValue("FilterMask", "").ToString();
    }
    internal static string GetUpdateChannel()
    {
        return (string)MachineRegEntry().GetValue("UpdateChannel", "release");
    }
    internal static string GetCurrentCRM()
    {
        return MachineRegEntry().GetValue("CRMName", "").ToString();
    }
    internal static string GetConnectionSecret()
    {
        byte[] data = (byte[])MachineRegEntry().GetValue("WAMPSecret");

        // No secret stored; this is a fresh install.
        // Return an empty string.
        if (data == null)
            return "";

        return DataProtectionApiWrapper.Decrypt(Encoding.UTF32.GetString(data));
    }

    internal static bool GetChromeExtension()
    {
        // The cast needs a DWord value, and only exactly 1 counts as true, so a stored 2 reads as
        // false.
        int value = (int)MachineRegEntry().GetValue("ChromeExtension", 0);

        if (value == 1)
        {
            return true;
        }

        return false;
    }

    internal static bool GetShouldHidePopups()
    {
        int value = (int)MachineRegEntry().GetValue("HidePopups", 0);

        if (value == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// These three values form the token-refresh URL in PopupManager; an absent value reads as an
    /// empty string.
    /// </summary>
    internal static string GetCrmAPIUrl()
    {
        return MachineRegEntry().GetValue("url", "").ToString();
    }

    internal static string GetCrmClientId()
    {
        return MachineRegEntry().GetValue("ClientID", "").ToString();
    }

    internal static string GetCrmRedirectUrl()
    {
        return MachineRegEntry().GetValue("RedirectURL", "").ToString();
    }
    #endregion
    #endregion
}
