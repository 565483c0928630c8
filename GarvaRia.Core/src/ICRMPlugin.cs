/*
 * Declares the contract a CRM plugin implements: opening a known client, or looking up an unknown
 * caller, in the practice's CRM.
 */
using GarvaRia.Core.DatabaseModels;

namespace GarvaRia.Core
{
    public interface ICRMPlugin
    {
        void FetchClient(PhoneClient client);

        void FetchUnknownClient(IncomingCallMQTT incomingCall);
    }
}
