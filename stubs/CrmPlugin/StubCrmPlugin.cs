/*
 * Stand-in CRM plugin: a real one opens the client's record in the practice's CRM program; this
 * one writes the client or caller it was asked to open to standard output.
 */
using System;
using GarvaRia.Core;
using GarvaRia.Core.DatabaseModels;

namespace StubCrmPlugin
{
    public class StubCrmPlugin : ICRMPlugin
    {
        public void FetchClient(PhoneClient client)
        {
            Console.WriteLine($"Open client {client.ClientId}: {client.FirstName} {client.LastName}");
        }

        public void FetchUnknownClient(IncomingCallMQTT incomingCall)
        {
            Console.WriteLine($"Look up caller {incomingCall.CallerID}: {incomingCall.Number}");
        }
    }
}
