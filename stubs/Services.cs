// Stand-in for the Unity engine's PlayerPrefs (a JSON file) and Social leaderboards (kept for the run): just enough for the game's scripts to run here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine;

// Kept in memory and loaded on first use; Save() writes the file ($PLAYERPREFS_FILE, else in the local app data folder).
public static class PlayerPrefs {
    static Dictionary<string, object> prefs;
    static Dictionary<string, object> P => prefs ??= Load();
    static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is { Length: > 0 } f ? f
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "track-tiles", "playerprefs.json");

    static Dictionary<string, object> Load() {
        var r = new Dictionary<string, object>();
        try {
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                r[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
        } catch (Exception) { r.Clear(); }
        return r;
    }

    public static int GetInt(string key) => GetInt(key, 0);
    public static int GetInt(string key, int defaultValue) => P.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => P[key] = value;
    public static string GetString(string key) => GetString(key, "");
    public static string GetString(string key, string defaultValue) => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    public static void SetString(string key, string value) => P[key] = value;
    public static bool HasKey(string key) => P.ContainsKey(key);
    public static void DeleteKey(string key) => P.Remove(key);
    public static void DeleteAll() => P.Clear();
    public static void Save() {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(P));
    }
}

public static class Social {
    static readonly Dictionary<string, List<long>> boards = new();

    public static void ReportScore(long score, string board, Action<bool> callback) {
        if (!boards.TryGetValue(board, out var l)) boards[board] = l = new();
        l.Add(score);
        callback?.Invoke(true);
    }

    /// <summary>
    /// This stub prints each board's scores to the console, highest first and numbered from 1,
    /// where Unity would open a leaderboard window.
    /// </summary>
    public static void ShowLeaderboardUI() {
        if (boards.Count == 0) Console.WriteLine("Leaderboard: no scores yet");
        foreach (var (id, scores) in boards) {
            Console.WriteLine($"Leaderboard {id}:");
            int i = 0;
            foreach (var s in scores.OrderByDescending(x => x)) Console.WriteLine($"  {++i}. {s}");
        }
    }
}
