/*
 * Lists three run environments with fixed values 0, 1 and 2.
 */
namespace GarvaRia.Core
{
    public static class App
    {
        public enum AppEnv
        {
            PRODUCTION = 0,
            DEVELOPMENT = 1,
            TEST = 2,
        }
    }
}
