using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SGPDF_UpdateCheck;

/// <summary>
/// The "don't remind me again" memory: when the last check ran and which version the user
/// chose to skip, kept in the app's settings folder.
/// </summary>
internal sealed class CheckState
{
    /// <summary>
    /// The JSON keys are pinned so that renaming a property never orphans existing files.
    /// </summary>
    [JsonPropertyName("LastCheckUtc")]
    public DateTime? LastCheckUtc { get; set; }

    [JsonPropertyName("SkippedVersion")]
    public string? SkippedVersion { get; set; }

    internal static string DirectoryPath
    {
        get
        {
            var test = Environment.GetEnvironmentVariable("SGPDF_SETTINGS_DIR");
            // A blank or whitespace-only override is ignored.
            if (!string.IsNullOrWhiteSpace(test)) return test;

            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "SG PDF Pro");
        }
    }

    private static string FilePath => Path.Combine(DirectoryPath, "update_check.json");

    public static CheckState Load()
    {
        try
        {
            if (File.Exists(FilePath))
                return JsonSerializer.Deserialize<CheckState>(File.ReadAllText(FilePath)) ?? new CheckState();
        }
        catch
        {
            // A corrupt file just starts fresh — never a reason to disturb the user.
        }

        return new CheckState();
    }

    public void Save()
    {
        try
        {
            Directory.CreateDirectory(DirectoryPath);
            // Each save rewrites the whole file, so both fields are always stored together.
            File.WriteAllText(FilePath,
                JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch
        {
            // Best effort: a read-only profile just means the notice returns instead of crashing.
        }
    }
}
