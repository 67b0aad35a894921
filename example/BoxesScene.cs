/*
 * Clears the engine, loads the Boxes level and makes the local client both player and master of a
 * new room whose custom properties hold the game mode and duration. It then creates each object
 * the scene's scripts look up and wires their references. The player and falling box prefabs get a
 * PhotonView and go into PhotonNetwork.PrefabCache under their object names, while the other
 * prefabs are handed straight to the fields that use them. Build returns the game manager so the
 * caller can read its UI texts.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Does what the engine does with the scene file of "Boxes": creates its objects with every field
/// that the scripts read (cameras and art aside), and puts the local player into a room with the
/// game mode and duration that the lobby would have set.
/// </summary>
public static class BoxesScene
{
    static T Create<T>(string name, bool active = true) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(active);
        return gameObject.AddComponent<T>();
    }

    static TextMeshProUGUI Text(string name)
    {
        return Create<TextMeshProUGUI>(name);
    }

    // Prefabs are inactive objects: the engine never runs them, only their clones.
    static T Prefab<T>(string name) where T : Component
    {
        return Create<T>(name, false);
    }

    public static CGameManager Build(int gameMode, int duration)
    {
        Engine.Clear();
        PhotonNetwork.LoadLevel("Boxes");
        PhotonNetwork.connected = true;
        // The same PhotonPlayer is both local player and master client, so
        // CPlayerManager.masterPlayer finds the local player once it is listed.
        PhotonNetwork.player = PhotonNetwork.masterClient = new PhotonPlayer { name = "Player", ID = 1 };
        PhotonNetwork.room = new Room();
        PhotonNetwork.room.customProperties["gamemode"] = gameMode;
        PhotonNetwork.room.customProperties["duration"] = duration;

        CPlayerManager player = Prefab<CPlayerManager>("Player");
        player.gameObject.AddComponent<PhotonView>();
        EnvFallingBox fallingBox = Prefab<EnvFallingBox>("FallingBox");
        fallingBox.gameObject.AddComponent<PhotonView>();
        // Keys are the object names, Player and FallingBox; Program passes the player prefab's
        // name to OtherClientJoins, so a rename must keep them matching.
        PhotonNetwork.PrefabCache[player.name] = player.gameObject;
        PhotonNetwork.PrefabCache[fallingBox.name] = fallingBox.gameObject;

        ParticleSystem explosion = Prefab<ParticleSystem>("BoxExplosion");
        explosion.gameObject.AddComponent<CFX_ShurikenThreadFix>();
        BoxBot boxBot = Prefab<BoxBot>("BoxBot");
        // With radius 1, the controller's Move keeps the bot's origin at least 1 above the floor
        // at height 0.
        boxBot.gameObject.AddComponent<CharacterController>().radius = 1f;
        boxBot.explodeBox = explosion.transform;
        // Layer mask 1 is the Default layer, the only one on which the Physics raycasts hit the
        // floor; envMask below uses the same value.
        boxBot.groundLayers = 1;

        CGameManager game = Create<CGameManager>("Game Manager");
        game.playerPrefab = player.gameObject;
        game.ScoreListNames = new[] { Text("Score list names") };
        game.ScoreListScores = new[] { Text("Score list scores") };
        game.ScoreListDeaths = Text("Score list deaths");
        game.ScoreListPings = Text("Score list pings");
        game.timerUI = Text("Timer");
        game.cheatingText = Text("Cheating feedback");
        game.debugText = Text("Debug");
        game.waitingForPlayersT = Text("Waiting for players");
        game.waitingForPlayersT.text = "Waiting for other players...";
        game.StatsPanel = Create<CanvasGroup>("Stats panel");
        game.ModeExplain = Create<CanvasGroup>("Mode explanation");
        game.ModeExplain.alpha = 0f;
        game.InGameMenu = Create<CanvasGroup>("In-game menu");
        game.InGameMenu.alpha = 0f;
        game.InGameMenu.interactable = false;
        game.InGameMenu.blocksRaycasts = false;
        game.modeExplainTitle = Text("Mode title");
        game.modeExplainDescription = Text("Mode description");
        game.modeExplainTitleInStats = Text("Stats mode title");
        game.modeExplainDescriptionInStats = Text("Stats mode description");
        game.wholeMap = Create<Renderer>("Map");
        // Centred on the origin, the 40 by 40 map spans -20 to 20 on x and z, so the spawn corners
        // at ±12 lie inside it.
        game.wholeMap.bounds = new Bounds(Vector3.zero, new Vector3(40f, 10f, 40f));
        game.envMask = 1;
        // File.ReadAllText throws if BoxPuns.txt isn't in the program's base directory.
        game.boxPunsFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "BoxPuns.txt")));
        game.boxBotPrefab = boxBot;
        game.fallingBoxPrefab = fallingBox;

        AmmoUI ammo = Create<AmmoUI>("Ammo counter");
        ammo.tmpText = Text("Ammo text");
        ammo.imageIndicator = Create<Image>("Ammo bar");

        // The corners are 24 apart along each edge and 1 above the floor; GetGroundPosition casts
        // down from there to height 0.
        foreach (Vector3 corner in new[] { new Vector3(-12f, 1f, -12f), new Vector3(12f, 1f, -12f), new Vector3(-12f, 1f, 12f), new Vector3(12f, 1f, 12f) })
        {
            Create<SpawnPoint>("Spawn point").transform.position = corner;
        }
        for (int id = 1; id <= 3; id++)
        {
            BoxRandomizer randomizer = Create<BoxRandomizer>("Box randomizer " + id);
            // Program prints the room property "box" plus each randomizer's ID, so IDs 1 to 3 give
            // box1, box2 and box3.
            randomizer.ID = id;
            randomizer.Options = new[] { new GameObject("Boxes A"), new GameObject("Boxes B"), new GameObject("Boxes C") };
        }

        Create<Pathfinder>("Pathfinder");
        Create<RuntimeMeshBatcherController>("Mesh batcher").initCombined = true;
        // doTransition calls FindSnapshot on this mixer whenever the snapshot changes.
        Create<MixerManager>("Mixer").mixer = new AudioMixer();
        return game;
    }
}
