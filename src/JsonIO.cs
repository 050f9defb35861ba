/*
 * Loads and saves per-application OpenXR action and binding profiles, stored as JSON files under a
 * per-user config root. Both public methods first call GetPaths. It resolves the root from an
 * environment variable or the ApplicationData special folder, requires the actions directory to
 * exist, and creates the profiles directory if it is missing. Loading scans each directory through
 * EnumerateJson, which reads every .json file with ReadJsonFile and skips any file that cannot be
 * read or parsed. Saving writes the bindings to a file whose name comes from the sanitized
 * application name and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class JsonIO
{
    // Max and supported JSON schema version
    private const ulong SupportedSchemaVersion = 0;

    /// <summary>
    /// Limits only the sanitized name part of a saved filename; the version suffix and extension
    /// come on top of this.
    /// </summary>
    private const int MaxJsonFilenameLength = 32;

    private readonly string _actionsSubdirectory;

    private readonly string _profilesSubdirectory;

    public JsonIO(string actionsSubdirectory, string profilesSubdirectory)
    {
        _actionsSubdirectory = actionsSubdirectory;
        _profilesSubdirectory = profilesSubdirectory;
    }

    /// <summary>
    /// Throws FileNotFoundException on every failure, and the out paths are set only as far as it
    /// got. On a platform other than Windows or Linux, rootPath stays empty, so the existence check
    /// fails and the method throws.
    /// </summary>
    private void GetPaths(out string actionsPath, out string profilesPath)
    {
        var rootPath = "";

        actionsPath = "";
        profilesPath = "";

        try
        {
            var appDataFolder = System.Environment.GetEnvironmentVariable("BELVOVIA_OXR_UCONFIG") ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                rootPath = Path.Combine(appDataFolder, "BelvoVia", "OXR", "Config");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                rootPath = Path.Combine(appDataFolder, "belvovia", "oxr");
            }

            if (!Directory.Exists(rootPath))
            {
                throw new FileNotFoundException($"T5 OXR config directory ({rootPath}) doesn't exist");
            }
        }
        catch (Exception exc)
        {
            throw new FileNotFoundException($"Failed to check T5 OXR config " + $"directory ({rootPath}) exists : {exc}");
        }

        try
        {
            actionsPath = Path.Combine(rootPath, _actionsSubdirectory);

            if (!Directory.Exists(actionsPath))
            {
                throw new FileNotFoundException($"T5 OXR actions directory ({actionsPath}) doesn't exist");
            }
        }
        catch (Exception exc) when (exc is not FileNotFoundException)
        {
            throw new FileNotFoundException($"Failed to check T5 OpenXR actions directory " + $"({actionsPath}) exists : {exc}");
        }

        try
        {
            profilesPath = Path.Combine(rootPath, _profilesSubdirectory);

            if (!Directory.Exists(profilesPath))
            {
                // CreateDirectory returns a DirectoryInfo, and its Exists flag confirms that the
                // directory was actually created.
                if (!Directory.CreateDirectory(profilesPath).Exists)
                {
                    throw new FileNotFoundException($"T5 OXR profiles directory ({profilesPath}) doesn't exist, and couldn't be created");
                }
            }
        }
        catch (Exception exc)
        {
            throw new FileNotFoundException($"Failed to check or create T5 OXR profiles " + $"directory ({profilesPath}) exists : {exc}");
        }
    }

    /// <summary>
    /// Returns true whenever matching actions are found, even if foundBindings stays null. Among
    /// candidates with the same name, it picks the highest version that does not exceed
    /// applicationVersion.
    /// </summary>
    public bool TryLoadProfile(string applicationName, ulong? applicationVersion, [NotNullWhen(true)] out OpenXrActions? foundActions, out OpenXrBindings? foundBindings, [NotNullWhen(false)] out LoadProfileError? error, out string? errorDetail)
    {   
        foundActions = null;
        foundBindings = null;
        error = null;
        errorDetail = null;

        string actionsPath;
        string profilesPath;

        try
        {
            GetPaths(out actionsPath, out profilesPath);
        }
        catch (Exception exc)
        {
            error = LoadProfileError.FailedToGetT5Paths;
            errorDetail = $"{exc}";
            Debug.LogError($"Failed to get T5 OXR paths for load : {exc}");
            return false;
        }

        // Find actions and bindings in the directory
        var availableActions = EnumerateJson<OpenXrActions>(actionsPath, OpenXrActions.CreateFromJson);

        foreach (var candidate in availableActions.Where((OpenXrActions candidate) => candidate.application.name == applicationName))
        {
            // When applicationVersion is null, this lifted comparison is false, so every actions
            // version is accepted.
            if (candidate.application.version > applicationVersion)
            {
                Debug.LogWarning($"Ignoring profile with version exceeding target ({candidate.application.version} > {applicationVersion})");
                continue;
            }

            // Because the test is <=, a later candidate with an equal version replaces the earlier
            // one. For example, with versions 1, 3, 2 and a target of 2: 1 is taken, 3 is skipped,
            // and 2 replaces 1.
            if (foundActions == null || (foundActions.application.version <= candidate.application.version))
            {
                foundActions = candidate;
            }
        }

        var availableBindings = EnumerateJson<OpenXrBindings>(profilesPath, OpenXrBindings.CreateFromJson);

        foreach (var candidate in availableBindings.Where((OpenXrBindings candidate) => candidate.application.name == applicationName))
        {
            if (applicationVersion != null && candidate.application.version > applicationVersion)
            {
                Debug.LogWarning($"Ignoring profile with version exceeding target ({candidate.application.version} > {applicationVersion})");
                continue;
            }

            if (foundBindings == null || (foundBindings.application.version <= candidate.application.version))
            {
                foundBindings = candidate;
            }
        }

        // Success depends only on actions, so missing bindings leave both foundBindings and error
        // null.
        if (foundActions != null)
        {
            return true;
        }
        else
        {
            error = LoadProfileError.NotFound;
            return false;
        }
    }   

    /// <summary>
    /// Only files directly in searchRoot are listed, and the suffix test is case-sensitive, so a
    /// file ending in ".JSON" is ignored. A bad file is logged and skipped, so the result may be
    /// empty but is never null.
    /// </summary>
    private static List<T> EnumerateJson<T>(string searchRoot, Func<string, T> createFn) where T : OpenXrJsonBase
    {
        var jsonFiles = new List<T>();

        foreach (var jsonCandidate in Directory.GetFiles(searchRoot))
        {
            if (jsonCandidate.EndsWith(".json"))
            {
                T json;

                try
                {
                    json = ReadJsonFile<T>(jsonCandidate, createFn);
                }
                catch (Exception exc)
                {
                    Debug.LogWarning($"Failed to load/parse JSON candidate ({jsonCandidate}) : {exc}");
                    continue;
                }

                jsonFiles.Add(json);
            }
        }

        return jsonFiles;
    }

    /// <summary>
    /// Works in three stages, and each wraps its failure: a read error becomes FileLoadException,
    /// while a schema or parse error becomes FormatException. The schema check runs before
    /// createFn, so a too-new file is never handed to the type-specific parser.
    /// </summary>
    private static T ReadJsonFile<T>(string file, Func<string, T> createFn)
    {
        string data;

        try
        {
            data = File.ReadAllText(file);
        }
        catch (Exception exc)
        {
            throw new FileLoadException($"Failed to load T5 OXR actions ({file}) : {exc}");
        }

        try
        {
            var schemaVersion = JsonSchema.ReadVersion(data);

            // The FormatException thrown here is caught by the catch below and wrapped a second
            // time.
            if (schemaVersion > SupportedSchemaVersion)
            {
                throw new FormatException($"Schema version in T5 OXR actions ({file}) is " + $"unsupported ({schemaVersion} > {SupportedSchemaVersion})");
            }
        }
        catch (Exception exc)
        {
            throw new FormatException($"Failed to parse T5 OXR actions schema ({file}) : {exc}");
        }

        try
        {
            // Hand of to specific initializer
            return createFn(data);
        }
        catch (Exception exc)
        {
            throw new FormatException($"Failed to parse T5 OXR actions ({file}) : {exc}");
        }
    }

    /// <summary>
    /// Keeps only ASCII letters and digits, lowercases them, and cuts the result to 32 characters.
    /// For example, "My App!" with version 3 gives "myapp_3.json". A name with no such characters
    /// gives "_3.json", and names that sanitize to the same text share one file.
    /// </summary>
    private static string MakeJsonFilename(string applicationName, ulong applicationVersion)
    {
        var safeApplicationName = Regex.Replace(applicationName, "[^a-zA-Z0-9]", "").ToLower();
        safeApplicationName = safeApplicationName[..Math.Min(MaxJsonFilenameLength, safeApplicationName.Length)];

        return $"{safeApplicationName}_{applicationVersion}.json";
    }

    public bool TrySaveProfile(string applicationName, ulong applicationVersion, OpenXrBindings bindings, [NotNullWhen(false)] out SaveProfileError? error, out string? errorDetail)
    {
        error = null;
        errorDetail = null;

        string profilesPath;

        try
        {
            GetPaths(out _, out profilesPath);
        }
        catch (Exception exc)
        {
            error = SaveProfileError.FailedToGetT5Paths;
            errorDetail = $"{exc}";
            Debug.LogError($"Failed to get T5 OXR paths for save : {exc}");
            return false;
        }

        var profileFile = Path.Combine(profilesPath, MakeJsonFilename(applicationName, applicationVersion));
        // This changes the caller's bindings object before the write, so it carries the new name
        // and version even if saving fails.
        bindings.application = new ApplicationInfo { name = applicationName, version = applicationVersion };

        try
        {
            // WriteAllText replaces any existing profile with the same name and version.
            File.WriteAllText(profileFile, bindings.ToJsonString(), Encoding.UTF8);
        }
        catch (Exception exc)
        {
            error = SaveProfileError.FailedToSave;
            errorDetail = $"{exc}";
            Debug.LogError($"Failed to get save profile : {exc}");
            return false;
        }

        return true;
    }
}
