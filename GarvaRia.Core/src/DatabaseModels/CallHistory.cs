/*
 * Stores one call with its start and end times, caller, client and user, plus an Updated flag and
 * the PhoneNumUpdatedBy name; both times are non-nullable.
 */
using System;

namespace GarvaRia.Core.DatabaseModels
{
    public class CallHistory
    {
        public int Id { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string CallerName { get; set; }

        public string CallerNumber { get; set; }

        public string ClientId { get; set; }

        public string UserName { get; set; }

        public string PhoneNumUpdatedBy { get; set; }

        public bool Updated { get; set; }

        public string Extenstion { get; set; }
    }
}
