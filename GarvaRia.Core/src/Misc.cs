/*
 * Declares an empty class, internal by default since it has no access modifier.
 */
namespace GarvaRia.Core
{
    class Misc
    {
    }
}
