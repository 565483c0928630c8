/*
 * Carries one incoming call's identifiers and times; start may be null while end is non-nullable,
 * the same pairing PopupInfo uses.
 */
using System;

namespace GarvaRia.Core
{
    public class IncomingCallMQTT
    {
        public DateTime? _startTime { get; set; }

        public DateTime _endTime { get; set; }

        public Guid Guid { get; set; }

        public string ClientID { get; set; }

        public string Number { get; set; }

        public string CallerID { get; set; }

        public string Line { get; set; }

        public string AtlasId { get; set; }
}
}
