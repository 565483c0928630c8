/*
 * Defines the web settings contract that IPhoneSystem carries beside its phone-system settings;
 * nothing reads a member of it yet.
 */
namespace GarvaRia.Core.Settings
{
    public interface IPhoneWebSettings
    {
    }
}
