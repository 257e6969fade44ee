/*
 * Platform-neutral configuration and stored state used by the Android code. REACH_CONFIG resolves
 * the server address from an environment variable and posts JSON bodies to it; device registration
 * and push-viewed reports both go through PostAsync. Preferences keeps one current instance that
 * the static accessors read. Save writes that instance whole as JSON under the key "Preferences",
 * so LoadPreferences must run at startup for an earlier agreement and device record to be seen.
 */
using System.Text;
using ServiceStack;
using Xamarin.Essentials;

namespace TPIXamarin.Shared;

public static class REACH_CONFIG
{
    public enum Customer { CUST_1 }
    public enum RunningEnvironment { Staging }

    public static string ServerUrl;

    // The app server's address is the setting REACH_<CUSTOMER>_<ENVIRONMENT>_URL.
    public static void SetConnectionConfiguration(Customer customer, RunningEnvironment environment) =>
        ServerUrl = Environment.GetEnvironmentVariable($"REACH_{customer}_{environment}_URL".ToUpperInvariant())?.TrimEnd('/');

    /// <summary>
    /// Returns the response body as text. A non-success status throws from EnsureSuccessStatusCode,
    /// and an unset ServerUrl leaves a relative address that HttpClient rejects.
    /// </summary>
    internal static async Task<string> PostAsync(string path, object body)
    {
        using var http = new HttpClient();
        var response = await http.PostAsync(ServerUrl + path, new StringContent(body.ToJson(), Encoding.UTF8, "application/json"));
        return await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
    }
}

public class DeviceRecord
{
    public bool pushEnabled { get; set; }
}

public class AppCommunicationTokens
{
    public DeviceRecord device { get; set; } = new();
}

public class Preferences
{
    static Preferences current = new();
    public bool privacyPolicyAgreed { get; set; }
    public AppCommunicationTokens tokens { get; set; } = new();
    public static bool PrivacyPolicyAgreed => current.privacyPolicyAgreed;
    public static AppCommunicationTokens appCommunicationTokens => current.tokens;
    public static void Save() => Xamarin.Essentials.Preferences.Set(nameof(Preferences), current.ToJson());

    public static void LoadPreferences()
    {
        // Falls back to a new instance when parsing gives null. Device is refilled because stored
        // JSON may carry it as null.
        current = Xamarin.Essentials.Preferences.Get(nameof(Preferences), "").FromJson<Preferences>() ?? new();
        current.tokens.device ??= new();
    }

    public static void AgreeToLatestPrivacyPolicy()
    {
        current.privacyPolicyAgreed = true;
        Save();
    }
}

public static class TPIConnectivity
{
    /// <summary>
    /// Only full internet access counts as connected; every other state is treated as offline.
    /// </summary>
    public static bool IsNetworkConencted() => Connectivity.NetworkAccess == NetworkAccess.Internet;
}

public static class AzurePush
{
    public static async Task UpdatePushViewedAsync(string pushId)
    {
        try
        {
            await REACH_CONFIG.PostAsync("/api/push/viewed", new { pushId });
        }
        catch (Exception e)
        {
            // Failures are only reported, so a push that cannot be marked viewed does not stop the
            // caller.
            Console.Error.WriteLine("Push viewed: " + e.Message);
        }
    }
}
