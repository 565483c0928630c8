/*
 * Stand-in for Mindscape.Raygun4Net's RaygunClient, an outside error-reporting service: instead of
 * sending a report it writes the exception and its tags to standard error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public Task SendInBackground(Exception exception, IList<string> tags)
        {
            Console.Error.WriteLine($"[{string.Join(", ", tags)}] {exception}");
            return Task.CompletedTask;
        }
    }
}
