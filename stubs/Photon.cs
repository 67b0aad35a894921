// Stand-in for the network engine (Photon) and its game server: one room held in this process.
// Server time is game time. The server's part is only what the example and tests need: another
// client joins (with an avatar owned by it) and leaves.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // A missing key reads null.
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }
}

public class PhotonPlayer
{
    public string name;
    public int ID;
}

public class PhotonView : MonoBehaviour
{
    // Null for scene objects, which belong to the room.
    public PhotonPlayer owner;

    public int ownerId
    {
        get { return owner == null ? 0 : owner.ID; }
    }

    public bool isMine
    {
        // Scene objects, whose owner is null, are never mine in this stub; in Photon the master
        // client controls them, so isMine is true there.
        get { return owner != null && owner == PhotonNetwork.player; }
    }
}

public class Room
{
    public Hashtable customProperties = new Hashtable();
    public int playerCount = 1;

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues, bool webForward)
    {
        // expectedValues and webForward are ignored, so every change is applied at once; in Photon
        // a non-null expectedValues makes the server apply it only when the current values match.
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
        {
            customProperties[pair.Key] = pair.Value;
        }
    }
}

public static class TurnExtensions
{
    public static void SetTurn(this Room room, int turn, bool setStartTime)
    {
        Hashtable turnProperties = new Hashtable { ["Turn"] = turn };
        if (setStartTime)
        {
            turnProperties["TStart"] = PhotonNetwork.ServerTimestamp;
        }
        room.SetCustomProperties(turnProperties, null, false);
    }

    public static int GetTurnStart(this Room room)
    {
        return room.customProperties["TStart"] is int start ? start : 0;
    }
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return SceneManager.activeScene; }
    }
}

public static class PhotonNetwork
{
    public static bool connected;
    public static Room room;
    public static PhotonPlayer player;
    public static PhotonPlayer masterClient;
    public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

    public static bool isMasterClient
    {
        get { return player != null && player == masterClient; }
    }

    public static int ServerTimestamp
    {
        get { return (int)(Time.time * 1000f); }
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner)
    {
        GameObject instance = Object.Instantiate(PrefabCache[prefabName]);
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.GetComponent<PhotonView>().owner = owner;
        instance.SetActive(true);
        return instance;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return Spawn(prefabName, position, rotation, player);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        // Any client can create scene objects here; in Photon only the master client can, and
        // other clients get null.
        return Spawn(prefabName, position, rotation, null);
    }

    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    public static void LeaveRoom()
    {
        room = null;
        Send("OnLeftRoom");
    }

    static void Send(string message, params object[] args)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            behaviour.Call(message, args);
        }
    }

    /// <summary>
    /// The server's part: another client joins the room, and its avatar comes from the named
    /// prefab, owned by it.
    /// </summary>
    public static PhotonPlayer OtherClientJoins(string playerName, string avatarPrefab)
    {
        PhotonPlayer other = new PhotonPlayer { name = playerName, ID = ++lastID };
        room.playerCount++;
        Spawn(avatarPrefab, PrefabCache[avatarPrefab].transform.position, Quaternion.identity, other);
        Send("OnPhotonPlayerConnected", other);
        return other;
    }

    /// <summary>
    /// The server's part: that client leaves, and its objects go with it.
    /// </summary>
    public static void OtherClientLeaves(PhotonPlayer other)
    {
        room.playerCount--;
        foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>().Where(v => v.owner == other))
        {
            Object.Destroy(view.gameObject);
        }
        Send("OnPhotonPlayerDisconnected", other);
    }

    static int lastID = 1;
}
