/*
 * Exposes one string read-only; MyService implements it with a public setter.
 */
using GarvaRia.Core;

namespace GarvaRia.Core
{
    public interface IMyService
    {
        string MyStringData { get;}
    }
}
