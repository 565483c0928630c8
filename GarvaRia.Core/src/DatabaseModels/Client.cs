/*
 * Defines the stored shapes of clients and their surroundings: a Client with its licences and CRM
 * credentials, locations that each hold one phone-system instance carrying the PhoneWorker
 * settings tree, contacts, phone systems, and PhoneClient, the caller record that PopupInfo and
 * RequestData carry in lists. The types hold data only, and the Guid values that link them are not
 * checked here.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GarvaRia.Core.DatabaseModels
{
    /// <summary>
    /// Nests its CRMSettings and licence list directly rather than referring to them by key.
    /// </summary>
    public class Client
    {

        public Guid ClientGUID { get; set; }

        public string CompanyName { get; set; }

        public string InternalIdentifier { get; set; }

        public List<Licensing> Licensings { get; set; }

        public string QuickBooksCustomerID { get; set; }

        public string Email { get; set; }

        public CRMSettings CRMSettings { get; set; }

        public List<string> ClientExtras { get; set; }
    }

    public class ClientLocation
    {
        public Guid LocationGuid { get; set; }

        public Guid ClientGuid { get; set; }

        public string LocationName { get; set; }

        public string LocationIdentifier { get; set; }

        public ClientPhoneSystemInstance Instance { get; set; }
    }

    public class ClientPhoneSystemInstance
    {
        public Guid ClientPhoneSystemInstanceGUID { get; set; }

        public string PhoneSystem { get; set; }

        public bool Active { get; set; }

        public Guid ClientGuid { get; set; }

        /// <summary>
        /// The name settings.PhoneWorker resolves relative to GarvaRia.Core, so this is the Root
        /// mapped with JsonPropertyName, not a type from GarvaRia.Core.Settings.
        /// </summary>
        public settings.PhoneWorker.Root Settings { get; set; }
    }

    public class Contact
    {

        public Guid ClientContactGUID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
        

        public string Email { get; set; }

    }

    /// <summary>
    /// All credential and endpoint values are plain strings; nothing here requires or checks any of
    /// them.
    /// </summary>
    public class CRMSettings
    {
        public string CRM { get; set; }

        public string ClientID { get; set; }

        public string ClientSecret { get; set; }

        public string PartnerID { get; set; }

        public string GrantType { get; set; }

        public string Scope { get; set; }

        public string PrivateKey { get; set; }

        public string PublicKey { get; set; }

        public string url { get; set; }

        public string ApiKey { get; set; }

        public string ClinicID { get; set; }
    }

    /// <summary>
    /// Uses public fields, not properties; System.Text.Json skips fields unless IncludeFields is
    /// set.
    /// </summary>
    public class Licensing
    {

        public Guid LicensePrimaryKey;

        public Guid Client;

        public string LicenseKey;

        public string ProductID;

    }

    /// <summary>
    /// Keeps seven separate number fields and five USERDEF strings, each independent and
    /// unformatted here.
    /// </summary>
    public class PhoneClient
    {

        /// <summary>
        /// Instance-scoped unique identifier for the client.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// First Name of the client.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last Name of the client.
        /// </summary>
        public string LastName { get; set; }


        public string HomePhone { get; set; }

        public string WorkPhone { get; set; }

        public string Phone { get; set; }

        public string CellPhone { get; set; }

        public string CellPhone2 { get; set; }

        public string FaxNo { get; set; }

        public string SpouseCell { get; set; }

        public string USERDEF1 { get; set; }

        public string USERDEF2 { get; set; }

        public string USERDEF3 { get; set; }

        public string USERDEF4 { get; set; }

        public string USERDEF5 { get; set; }

        /// <summary>
        /// Non-nullable, so a record that is never given a value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastModified { get; set; }

    }

    public class PhoneSystem
    {
        public Guid PhoneSystemGUID { get; set; }

        public string InternalName { get; set; }

        public string FriendlyName { get; set; }
    }
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class SyncAgent
    {
    }
}
