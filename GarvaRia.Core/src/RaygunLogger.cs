/*
 * Reports an exception through a given Raygun client in the background, with a single tag holding
 * the caller-supplied id.
 */
using System.Collections.Generic;
using Mindscape.Raygun4Net;

namespace GarvaRia.Core {
    // helper functions to log errors
    public class RaygunLogger {

        public static void LogErrorWithInternalId(ref RaygunClient client, string id, System.Exception ex) {
            List<string> tags = new List<string>();
            tags.Add(id);
            client.SendInBackground(ex, tags);
        }
    }
}
