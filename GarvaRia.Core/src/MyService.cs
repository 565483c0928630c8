/*
 * Implements IMyService with a settable string; the interface only reads it.
 */
namespace GarvaRia.Core
{
    public class MyService : IMyService
    {
        public string MyStringData { get; set; }
    }
    
}
