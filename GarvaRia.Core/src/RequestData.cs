/*
 * Pairs one client id with a list of PhoneClient records.
 */
using GarvaRia.Core.DatabaseModels;
using System.Collections.Generic;

namespace GarvaRia.Core
{
    public class RequestData
    {

        public string ClientId { get; set; }

        public List<PhoneClient> Data { get; set; }
    }
}
