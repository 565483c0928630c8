/*
 * Nested classes form a settings object graph rooted at Root, which groups MQTT broker
 * credentials, global client settings, phone and caller-ID settings, and CRM connection details.
 * Most string properties trim whitespace when read but store the value exactly as it was set.
 * Password properties are returned untouched. Backing fields start as empty strings, while the
 * object-typed and auto-implemented properties start as null until assigned.
 */
namespace frmServiceConfigurator {
    class Settings {

        public class MQTTConfig {
            /// <summary>
            /// Starting as "" gives the Trim calls in the getters a string to work on before any
            /// setter runs; assigning null later would make the getter throw.
            /// </summary>
            private string server = "";
            private string userName = "";
            private string password = "";

            public string Server {
                // Trimming happens only on read, so setting " broker " stores it unchanged and
                // Server returns "broker".
                get { return server.Trim(); }
                set { server = value; }
            }
            public string Username {
                get { return userName.Trim(); }
                set { userName = value; }
            }
            public string Password {
                // The password is returned exactly as stored, so leading or trailing spaces stay
                // part of it.
                get { return password; }
                set { password = value; }
            }
        }

        public class GlobalConfig {
            private string clientId = "";
            private string syncIntervalMinutes = "";
            private string location = "";

            public string ClientId {
                get { return clientId.Trim(); }
                set { clientId = value; }
            }
            public string SyncIntervalMinutes {
                get { return syncIntervalMinutes.Trim(); }
                // The sync interval is kept as text; nothing here parses it or checks its range.
                set { syncIntervalMinutes = value; }
            }
            public string Location {
                get { return location.Trim(); }
                set { location = value; }
            }
        }

        public class CRMSettings {
            /// <summary>
            /// CRM is an auto-property, so unlike the trimmed fields it starts as null and is
            /// returned as set.
            /// </summary>
            public string CRM { get; set; }
            public AVIMark AVIMark { get; set; }
            public Impromed Impromed { get; set; }
        }
        public class AVIMark {
            private string path = "";

            public string Path {
                get { return path.Trim(); }
                set { path = value; }
            }
        }
        public class Impromed {
            private string database = "";
            private string server = "";
            private string userName = "";
            private string password = "";

            public string Database {
                get { return database.Trim(); }
                set { database = value; }
            }
            public string Server {
                get { return server.Trim(); }
                set { server = value; }
            }
            public string Username {
                get { return userName.Trim(); }
                set { userName = value; }
            }
            public string Password {
                get { return password; }
                set { password = value; }
            }
        }

        public class PhoneSettings {
            public string PhoneSystem { get; set; }
            public CallerIdBox CallerIDBox { get; set; }
        }
        public class CallerIdBox {
            private string listeningIP = "";
            private string listeningPort = "";

            public string ListeningIP {
                get { return listeningIP.Trim(); }
                set { listeningIP = value; }
            }
            public string ListeningPort {
                // The port is held as text and trimmed only, without any numeric check.
                get { return listeningPort.Trim(); }
                set { listeningPort = value; }
            }
        }

        /// <summary>
        /// Each of the four groups is null until assigned, so readers must set or check them before
        /// use.
        /// </summary>
        public class Root {
            public MQTTConfig MQTT { get; set; }
            public GlobalConfig Global { get; set; }
            public PhoneSettings PhoneSettings { get; set; }
            public CRMSettings CRMSettings { get; set; }
        }

    }
}
