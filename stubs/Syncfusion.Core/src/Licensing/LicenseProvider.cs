// Stand-in: Syncfusion.Licensing (replaces the vendor's licence check). It ALWAYS refuses: no key
// is made, accepted or skipped here, so every caller keeps its unlicensed behaviour.
namespace Syncfusion.Licensing
{
    /// <summary>The platforms a licence context may name (LicenseContext.PrimaryPlatform).</summary>
    public enum Platform
    {
        Blazor,
    }

    public static class SyncfusionLicenseProvider
    {
        /// <summary>The notice shown beside an unlicensed component.</summary>
        public const string UnlicensedMessage = "This application uses vendor components without a licence. No licence key is available in this build.";

        /// <summary>Always false: this stand-in holds no key and validates none.</summary>
        public static bool ValidateLicense(Platform platform, out string message)
        {
            message = UnlicensedMessage;
            return false;
        }
    }
}
