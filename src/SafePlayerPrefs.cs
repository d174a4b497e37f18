using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Guards some PlayerPrefs keys against editing outside the game: beside them it keeps a hash of a
/// secret and of their values, which Save writes and HasBeenEdited checks.
/// </summary>
public class SafePlayerPrefs
{
    private string secret;
    private string[] keys;
    private string hashKey;

    public SafePlayerPrefs(string secret, string[] keys)
    {
        this.secret = secret;
        this.keys = keys;
        hashKey = "hash_" + string.Join("_", keys);
    }

    private string Hash()
    {
        StringBuilder values = new StringBuilder(secret);
        foreach (string key in keys)
        {
            values.Append('\n').Append(key).Append('=').Append(PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : "\0");
        }
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(values.ToString())));
    }

    public void Save()
    {
        PlayerPrefs.SetString(hashKey, Hash());
    }

    public bool HasBeenEdited()
    {
        return PlayerPrefs.GetString(hashKey) != Hash();
    }
}
