/*
 * Defines the settings contract for a phone system; GarvaRia.Core.Settings.PhoneSystemSettings
 * implements it, and the PhoneWorker variant does not.
 */
namespace GarvaRia.Core.Settings
{
    public interface IPhoneSystemSettings
    {
          string Username { get; set; }

        string Password { get; set; }

        string PhoneSystem {get; set; }
        string CallbackURL { get; set; }

        string SIPServer { get; set; }
    }
}
