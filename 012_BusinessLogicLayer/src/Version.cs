/*
 * Holds the business logic layer version string, which callers can overwrite at runtime.
 */
namespace BusinessLogicLayer { 
    public static class Version { 
        public static string BusinessLogicLayerVersion { get; set; } = "00.01.00.01"; 
    } 
}
