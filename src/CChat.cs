using System;
using UnityEngine;

/// <summary>
/// The chat: its text, the server's messages, and a colour for each user name.
/// </summary>
public static class CChat
{
    public static string messages = string.Empty;

    public static void ReceiveServerMessage(string message)
    {
        messages += (messages.Length > 0 ? Environment.NewLine : string.Empty) + message;
    }

    /// <summary>
    /// The same name gets the same light colour in every run and on every client, so it is made
    /// from the name's characters and not from the runtime's string hash.
    /// </summary>
    public static Color ColorFromUsername(string username)
    {
        uint hash = 2166136261;
        foreach (char c in username)
        {
            hash = (hash ^ c) * 16777619;
        }
        return new Color(0.4f + (hash & 255) / 425f, 0.4f + (hash >> 8 & 255) / 425f, 0.4f + (hash >> 16 & 255) / 425f);
    }
}
