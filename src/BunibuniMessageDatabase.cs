/*
 * Loads message entries from a JSON text asset under Resources and returns the texts whose
 * conditions fit a given context dictionary. Each entry holds a text and an array of key/value
 * conditions that must all pass. A missing asset or a failed parse yields a database with an empty
 * array instead of null, so FindMessages can be called on any result. A condition value may list
 * several alternatives separated by commas, and "ALL" acts as a wildcard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BunibuniMessageDatabase
{
    public BunibuniMessageEntry[] messages;

    /// <summary>
    /// The path is given without extension, as Resources.Load expects; a missing asset is logged as
    /// a warning and an empty database is returned.
    /// </summary>
    public static BunibuniMessageDatabase LoadFromResources(string resourcePath)
    {
        TextAsset jsonFile = Resources.Load<TextAsset>(resourcePath);
        if (jsonFile == null)
        {
            Debug.LogWarning($"[BunibuniMessageDatabase] Resources/{resourcePath}.json が見つかりません。");
            return new BunibuniMessageDatabase { messages = Array.Empty<BunibuniMessageEntry>() };
        }

        // JsonUtility fills the public "messages" field, so the JSON root must be an object
        // holding a "messages" array.
        BunibuniMessageDatabase result = JsonUtility.FromJson<BunibuniMessageDatabase>(jsonFile.text);
        if (result == null || result.messages == null)
        {
            return new BunibuniMessageDatabase { messages = Array.Empty<BunibuniMessageEntry>() };
        }

        return result;
    }

    /// <summary>
    /// Returns matching texts in array order, keeping duplicates; entries that are null or have
    /// blank text are skipped even when their conditions would match, and no match gives an empty
    /// list.
    /// </summary>
    public List<string> FindMessages(IReadOnlyDictionary<string, string> context)
    {
        var found = new List<string>();

        if (messages == null)
        {
            return found;
        }

        foreach (BunibuniMessageEntry entry in messages)
        {
            if (entry == null || string.IsNullOrWhiteSpace(entry.text))
            {
                continue;
            }

            if (entry.Matches(context))
            {
                found.Add(entry.text);
            }
        }

        return found;
    }
}

[Serializable]
public class BunibuniMessageEntry
{
    public BunibuniMessageCondition[] conditions;
    public string text;

    /// <summary>
    /// All conditions must pass (AND). Null conditions, null entries, blank keys, blank values and
    /// "ALL" values always pass, so an entry with none of these limits matches any context.
    /// </summary>
    public bool Matches(IReadOnlyDictionary<string, string> context)
    {
        if (conditions == null)
        {
            return true;
        }

        foreach (BunibuniMessageCondition condition in conditions)
        {
            if (condition == null || string.IsNullOrWhiteSpace(condition.key))
            {
                continue;
            }

            if (string.IsNullOrWhiteSpace(condition.value) || IsAll(condition.value))
            {
                continue;
            }

            // A key that the entry really restricts but the context lacks fails the whole entry;
            // it is not treated as a pass.
            if (!context.TryGetValue(condition.key, out string actual))
            {
                return false;
            }

            if (!ValueMatches(condition.value, actual))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Example: value "朝、昼" becomes "朝,昼" and splits into two alternatives, each trimmed; an actual
    /// " 昼 " trims to "昼" and matches. The comparison is ordinal and case-sensitive, except for
    /// "ALL". An empty piece from "a,,b" normalizes to "" and matches only a blank actual.
    /// </summary>
    private static bool ValueMatches(string expectedList, string actual)
    {
        if (string.IsNullOrWhiteSpace(expectedList))
        {
            return true;
        }

        string normalizedActual = Normalize(actual);
        string[] expectedValues = expectedList.Replace('、', ',').Split(',');

        foreach (string expectedValue in expectedValues)
        {
            string normalizedExpected = Normalize(expectedValue);
            if (IsAll(normalizedExpected) || normalizedExpected == normalizedActual)
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsAll(string value)
    {
        return Normalize(value).Equals("ALL", StringComparison.OrdinalIgnoreCase);
    }

    private static string Normalize(string value)
    {
        // Null and whitespace-only both become "", so a blank actual equals a blank alternative.
        return string.IsNullOrWhiteSpace(value) ? "" : value.Trim();
    }
}

[Serializable]
public class BunibuniMessageCondition
{
    public string key;
    public string value;
}
