/*
 * Bundles one call's times, number, caller ID and line with a known flag and a list of PhoneClient
 * records; start time is nullable, end time is not.
 */
using System;
using System.Collections.Generic;
using GarvaRia.Core;
using GarvaRia.Core.DatabaseModels;

namespace GarvaRia.Core
{
    public class PopupInfo
    {
        public DateTime? _startTime { get; set; }

        public DateTime _endTime { get; set; }
        public Guid Guid { get; set; }

        public bool IsKnown { get; set; }

        public string Number { get; set; }

        public string CallerID { get; set; }

        public string Line { get; set; }

        public List<PhoneClient> Clients { get; set; }
    }

}
