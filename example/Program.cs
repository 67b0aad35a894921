/*
 * Builds the scene from the command-line mode and duration, 0 and 60 by default, then advances
 * game time in chunks with Engine.Run and prints what the UI shows. The local player holds Jump
 * for one second of game time, and eight snapshots follow 2.5 s apart. Then a second client named
 * Bob joins with the player prefab's name. After that the game runs in half-second ticks until the
 * active scene becomes Reload or a tick cap is reached.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;

/// <summary>
/// Runs a match of the given game mode (0 Deathmatch, 1 OneShot, 2 FireTag) and duration in
/// seconds: alone first, so the box bots come, then with a second client until the master reloads.
/// Prints what the screen shows every few seconds of game time.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int gameMode = args.Length > 0 ? int.Parse(args[0]) : 0;
        int duration = args.Length > 1 ? int.Parse(args[1]) : 60;
        CGameManager game = BoxesScene.Build(gameMode, duration);
        Engine.Run(0.6f);
        Console.WriteLine("Mode explanation: " + game.modeExplainTitle.text + " | " + OneLine(game.modeExplainDescription.text));
        Console.WriteLine("Box layout: " + string.Join(", ", BoxRandomizer.randomizers.Select(r => "box" + r.ID + " = " + PhotonNetwork.room.customProperties["box" + r.ID])));
        ReInput.players.GetPlayer(0).Press("Jump");
        Engine.Run(1f);
        ReInput.players.GetPlayer(0).Release("Jump");
        for (int i = 0; i < 8; i++)
        {
            Engine.Run(2.5f);
            Show(game);
        }
        PhotonNetwork.OtherClientJoins("Bob", game.playerPrefab.name);
        Console.WriteLine("Chat: " + OneLine(CChat.messages));
        // The cap is 2 × duration + 60 half-second ticks: with a duration of 60 s that is 180
        // ticks, or 90 s of game time.
        for (int tick = 1; SceneManagerHelper.ActiveSceneName != "Reload" && tick <= 2 * duration + 60; tick++)
        {
            Engine.Run(0.5f);
            // Every tenth tick prints a snapshot, one every 5 s of game time, and the tick that
            // reaches Reload is always printed.
            if (tick % 10 == 0 || SceneManagerHelper.ActiveSceneName == "Reload")
            {
                Show(game);
            }
        }
    }

    static string OneLine(string text)
    {
        return text.Replace(Environment.NewLine, " / ");
    }

    static void Show(CGameManager game)
    {
        Console.Write("[" + Time.time.ToString("0.0") + " s] ");
        Console.Write(game.timerUI.enabled ? "Timer: " + game.timerUI.text : string.Empty);
        Console.Write(game.waitingForPlayersT.gameObject.activeInHierarchy ? OneLine(game.waitingForPlayersT.text) : string.Empty);
        Console.WriteLine(game.ModeExplain.alpha > 0f ? " | Mode explanation shown" : string.Empty);
        // Distances are measured to the first listed player, so this needs at least one player in
        // playersList.
        Console.WriteLine("  Box bots: " + string.Join(", ", BoxBot.bots.Select(b => Get.DistanceTo(b.transform, CPlayerManager.playersList[0].transform).ToString("0.0") + " from the player")));
        Console.WriteLine("  Players: " + string.Join(", ", CPlayerManager.playersList.Select(p => p.photonView.owner.name + (p.Dead ? " (dead)" : string.Empty) + (p.IsOnFire ? " (on fire)" : string.Empty))));
        string[] names = game.ScoreListNames[0].text.Split(Environment.NewLine), scores = game.ScoreListScores[0].text.Split(Environment.NewLine);
        string[] deaths = game.ScoreListDeaths.text.Split(Environment.NewLine), pings = game.ScoreListPings.text.Split(Environment.NewLine);
        // The score columns are newline-joined rows; the first empty name ends the rows, since a
        // trailing newline leaves one.
        for (int i = 0; i < names.Length && names[i].Length > 0; i++)
        {
            Console.WriteLine("  Score list: " + names[i] + " score " + scores[i] + " deaths " + deaths[i] + " ping " + pings[i]);
        }
        if (game.StatsPanel.alpha > 0f)
        {
            Console.WriteLine("  Stats panel: " + game.modeExplainTitleInStats.text + " | " + OneLine(game.modeExplainDescriptionInStats.text));
        }
    }
}
