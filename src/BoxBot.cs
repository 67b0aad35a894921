/*
 * Drives an enemy that chases the first player in CPlayerManager.playersList and explodes on
 * contact. Update copies that player's position into desiredPos every 0.5 seconds, restarts the
 * PathTimer coroutine every 0.7 seconds so the inherited FindPath is run again, and moves the
 * CharacterController toward the first waypoint of the inherited Path list. KillTheBot spawns
 * explosion effects, kills living players nearby, updates game counters and recycles the bot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoxBot : Pathfinding
{
    public LayerMask groundLayers;
    private Vector3 m_GroundNormal;

    public Transform explodeBox;
    protected MovementEffects.Timing _timing;
    private float lastGotPlayerPos = 0f;
    private float lastGotNewPath = 0f;
    private bool pathMover = true;
    private bool newPath = true;
    public Vector3 desiredPos;
    private CharacterController _charControl;
    /// <summary>
    /// Holds each enabled bot; it is filled in OnEnable and emptied in OnDisable.
    /// </summary>
    public static List<BoxBot> bots = new List<BoxBot>();

    public MovementEffects.Timing timing
    {
        // Looks for an existing Timing component first and adds one only if none is found, so this
        // getter never returns null.
        get
        {
            if (_timing != null)
            {
                return _timing;
            }

            if (_timing == null)
            {
                _timing = gameObject.GetComponent<MovementEffects.Timing>();

                if (_timing != null)
                {
                    return _timing;
                }
            }

            if (_timing == null)
            {
                _timing = gameObject.AddComponent<MovementEffects.Timing>();
            }

            return _timing;
        }
    }

    public CharacterController charControl
    {
        // Caches the result of GetComponent, but can still return null when the object has no
        // CharacterController.
        get
        {
            if (_charControl != null)
            {
                return _charControl;
            }

            _charControl = GetComponent<CharacterController>();

            if (_charControl != null)
            {
                return _charControl;
            }

            return null;
        }
        set
        {
            _charControl = value;
        }
    }

    private void Awake()
    {
        // Sets the target to the bot's own spot, so the distance check in Update (0, not over 2)
        // keeps it still until a player position arrives.
        desiredPos = transform.position;
        lastGotNewPath = Time.time;
        lastGotPlayerPos = Time.time;
    }

    private void OnEnable()
    {
        if (!bots.Contains(this))
        {
            bots.Add(this);
        }
    }

    private void OnDisable()
    {
        if (bots.Contains(this))
        {
            bots.Remove(this);
        }
    }

    void Update()
    {
        if (Get.IntervalElapsedSince(lastGotPlayerPos, 0.5f) && CPlayerManager.playersList.Count > 0)
        {
            lastGotPlayerPos = Time.time;
            desiredPos = CPlayerManager.playersList[0].transform.position;

            if (Get.DistanceTo(CPlayerManager.playersList[0].transform, transform) < 2 && !CPlayerManager.playersList[0].Dead)
            {
                // A contact explosion passes false, so it adds nothing to BoxBotsKilled.
                KillTheBot(false);
            }
        }

        if (Get.IntervalElapsedSince(lastGotNewPath, 0.7f))
        {
            lastGotNewPath = Time.time;
            // Stops the running PathTimer before starting a new one, so only one path search is
            // pending at a time.
            timing.StopAll();
            timing.RunProcess(PathTimer());
        }

        if (Get.DistanceTo(transform, desiredPos) > 2)
        {
            // Starts a search early when the path is used up, unless a PathTimer started in the
            // last half second is still waiting.
            if (Path.Count < 1 && newPath)
            {
                timing.RunProcess(PathTimer());
            }

            Movement();
        }
    }

    IEnumerator<float> PathTimer()
    {
        // newPath stays false for the half second after the search, which limits the early
        // searches in Update.
        newPath = false;
        FindPath(transform.position, desiredPos);
        yield return Time.time + 0.5f;
        newPath = true;
    }

    void Movement()
    {
        if (Path.Count > 0)
        {
            // A waypoint counts as reached once the horizontal gap is under 0.2, because its
            // height is swapped for the bot's own.
            if (Vector3.Distance(transform.position, new Vector3(Path[0].x, transform.position.y, Path[0].z)) < 0.2f)
            {
                Path.RemoveAt(0);
            }

            if (Path.Count > 0)
            {
                // Subtracting 15 from the height while airborne tilts the move downward. For a
                // waypoint 3 units ahead at the same height, (3, -15, 0) normalizes to about
                // (0.196, -0.98, 0).
                Vector3 movement = new Vector3(Path[0].x - transform.position.x, Path[0].y - (IsGrounded() ? 0 : 15) - transform.position.y, Path[0].z - transform.position.z);
                movement = movement.normalized;

                charControl.Move(movement * Time.deltaTime * 4);
                Quaternion rot = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(movement, Vector3.up), 6 * Time.deltaTime);
                // Only the yaw is kept, so the bot turns but never tilts.
                transform.rotation = Quaternion.Euler(0, rot.eulerAngles.y, 0);
            }
        }
    }

    /// <summary>
    /// Returns true when there is no controller. Otherwise it returns true only when the first cast
    /// hits a collider in groundLayers.
    /// </summary>
    public bool IsGrounded()
    {
        if (charControl == null)
        {
            return true;
        }

        bool isGrounded = false;

        Vector3 capsuleBottom = transform.position + charControl.center;

        RaycastHit hit;

        if (Physics.CapsuleCast(capsuleBottom, capsuleBottom, charControl.radius * 0.95f, -transform.up, out hit, 0.33f, groundLayers))
        {
            isGrounded = true;
            m_GroundNormal = hit.normal;
        }
        else if (Physics.CapsuleCast(capsuleBottom, capsuleBottom, charControl.radius * 0.95f, -transform.up, out hit, 0.33f))
        {
            if (hit.collider.gameObject.layer != groundLayers || (hit.collider.gameObject && hit.collider.gameObject != gameObject))
            {
                isGrounded = false;
            }
        }
        else
        {
            isGrounded = false;
        }

        return isGrounded;
    }

    public void KillTheBot(bool awardPoint = true)
    {
        // One effect is spawned where the bot was, and another is spawned on each player it kills.
        Transform explode = explodeBox.Spawn();
        explode.transform.position = transform.position;
        SoundManagerExtensionMethods.PlaySound("BoxExplode", transform.position);

        if (awardPoint)
        {
            CGameManager.Instance.BoxBotsKilled++;
        }

        // The blast radius of 2.75 is larger than the contact range of 2, so the player that set
        // it off is always caught. Players already dead are not killed again.
        for (int i = 0; i < CPlayerManager.playersList.Count; i++)
        {
            if (Get.DistanceTo(transform, CPlayerManager.playersList[i].transform) < 2.75f && !CPlayerManager.playersList[i].Dead)
            {
                Transform explode2 = explodeBox.Spawn();
                explode2.transform.position = CPlayerManager.playersList[i].transform.position;
                CPlayerManager.playersList[i].Die();

                CGameManager.Instance.DiedToBoxBots++;
            }
        }

        // The bot is passed to Recycle instead of being destroyed.
        this.Recycle();
    }

    IEnumerator<float> PathRemoval(float speed)
    {
        pathMover = false;
        yield return Time.time + Pathfinder.Instance.Tilesize / speed;

        if (Path.Count > 0)
        {
            Path.RemoveAt(0);
        }

        pathMover = true;
    }
}
