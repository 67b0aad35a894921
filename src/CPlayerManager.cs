using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player on the player prefab: one for each client in the room. The static members find the
/// local player and the master client's.
/// </summary>
public class CPlayerManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Holds the enabled players, each at most once, kept by OnEnable and OnDisable.
    /// </summary>
    public static List<CPlayerManager> playersList = new List<CPlayerManager>();

    public static CPlayerManager myPlayer;

    public static GameObject LocalPlayerInstance;

    public int maxAmmo = 6;
    public int Score;
    public int Deaths;
    public int ping;
    public bool Dead;
    public bool IsFiring;
    public bool isMoving;
    public bool IsOnFire;

    // The master's settings, and whether they were changed.
    public bool changedVariables;
    public int MasterMaxHealth = 100;
    public int MasterMaxAmmo = 6;
    public float MasterPlayerSpeed = 6f;
    public float MasterReloadTime = 1.5f;
    public float MasterJumpForce = 8f;
    public float MasterGravity = 20f;
    public float MasterShootCooldown = 0.25f;
    public float MasterBulletSpeed = 40f;

    /// <summary>
    /// The player of the master client, or null while it isn't listed.
    /// </summary>
    public static CPlayerManager masterPlayer
    {
        get
        {
            return playersList.Find(p => p.photonView.owner == PhotonNetwork.masterClient);
        }
    }

    void Awake()
    {
        if (photonView.isMine)
        {
            myPlayer = this;
            LocalPlayerInstance = gameObject;
        }
    }

    void OnEnable()
    {
        if (!playersList.Contains(this))
        {
            playersList.Add(this);
        }
    }

    void OnDisable()
    {
        if (playersList.Contains(this))
        {
            playersList.Remove(this);
        }
    }

    public void Die()
    {
        Dead = true;
        Deaths++;
    }

    /// <summary>
    /// The player with this owner ID is on fire from now on, and every other player is not.
    /// </summary>
    public void TransferFire(int ownerId)
    {
        for (int i = 0; i < playersList.Count; i++)
        {
            playersList[i].IsOnFire = playersList[i].photonView.ownerId == ownerId;
        }
    }
}
