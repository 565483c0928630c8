/*
 * Declares contracts for plugins: IPluginManager holds the current Plugin<T> and loads it, and
 * IPhoneSystem raises IncomingCall and takes its settings and a logger.
 */
using GarvaRia.Core.Settings;
using Microsoft.Extensions.Logging;
using System;

namespace GarvaRia.Core
{
    public interface IPluginManager<T>
    {
        public  Plugin<T> CurrentPlugin { get; set; }

        public  void LoadPlugin();
    }

    public interface IPhoneSystem
    {
        string Name { get; }

        event Calldelegate IncomingCall;

        /// <summary>
        /// The parameters mirror PopupInfo's fields: nullable start, required end, caller name,
        /// number, known flag and line.
        /// </summary>
        public delegate void Calldelegate(DateTime? startTime, DateTime endTime, string callerName, string phoneNumber, bool isKnown, string line);

        Guid Id { get; }

        void initialize();

        public void SetupLogger(ILogger logger);

        IPhoneSystemSettings PhoneSettings { get; set; }

        IPhoneWebSettings PhoneWebSettings { get; set; }

    }
}
