/*
 * Runs one networked match scene over Photon. Start sends the client back to the "Loader" scene
 * when it is not connected; otherwise it reads the game mode and duration from the room's custom
 * properties and spawns the local player. The master client picks an option for each box
 * randomizer and publishes it under "box"+ID; other clients read those keys after 0.1 s and then
 * every 3 s. Match time comes from the room's turn start, and ElapsedTimeInTurn, RemainingSeconds
 * and Restarting all derive from it. Update drives the UI fades, spawning, music, FireTag
 * hand-offs and the timer text. The static UpdateScoreList writes through Instance, so Start must
 * have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Photon;
using TMPro;
using DG.Tweening;
using Rewired;

public class CGameManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Start. Static members such as UpdateScoreList reach the scene's UI through it, and
	/// while it is null they only log.
	/// </summary>
	public static CGameManager Instance;
	
	[Tooltip("The prefab to use for representing the player")]
	public GameObject playerPrefab;
	
	/// <summary>
	/// Start sets this from the "gamemode" room property. When the property is absent, it keeps
	/// whatever value it last held.
	/// </summary>
	public static GameMode gameMode;
	
	public TextMeshProUGUI[] ScoreListNames;
	
	public TextMeshProUGUI[] ScoreListScores;
	
	public TextMeshProUGUI ScoreListDeaths;
	
	public TextMeshProUGUI ScoreListPings;
	
	public TextMeshProUGUI timerUI;
	
	public TextMeshProUGUI cheatingText;
	
	public TextMeshProUGUI debugText;
	
	
	public TextMeshProUGUI waitingForPlayersT;
	
	/// <summary>
	/// Read by RemainingSeconds. Start copies matchDuration into it and then replaces it with the
	/// room's "duration" when that property exists. For example, a duration of 180 gives 180 s of
	/// play before the timer goes negative.
	/// </summary>
	public static float MatchDuration = 300f;
	
	public float matchDuration;
	
	public CanvasGroup StatsPanel;
	
	public CanvasGroup ModeExplain;
	
	public CanvasGroup InGameMenu;
	
	public static bool stickerPenalties = true;
	
	public TextMeshProUGUI modeExplainTitle;
	public TextMeshProUGUI modeExplainDescription;
	public TextMeshProUGUI modeExplainTitleInStats;
	public TextMeshProUGUI modeExplainDescriptionInStats;
	
	public Renderer wholeMap;
	
	public LayerMask envMask;
	
	public TextAsset boxPunsFile;
	
	/// <summary>
	/// One entry per line of boxPunsFile. It stays null when no file is assigned.
	/// </summary>
	string[] boxPuns;
	
	public BoxBot boxBotPrefab;
	
	public EnvFallingBox fallingBoxPrefab;
	
	/// <summary>
	/// Gates spawning of box bots while the local player is the only one listed. Start clears it in
	/// the editor.
	/// </summary>
	public bool AloneMinigame = true;
	
	
	void Start()
	{
		if (Application.isEditor)
		{
			AloneMinigame = false;
		}
		
		// Back-dating by 15 s means Update's 10 s action check has already elapsed, so the mixer
		// starts on "Calm" instead of "Angry".
		lastTimeFoundAction = Time.time - 15f;
		lastTimeCheckedRandomBoxChange = Time.time;
		
		StatsPanel.alpha = 0f;
		matchStarted = Time.time;
		Instance = this;
		MatchDuration = matchDuration;
		
		lastTimeSetOnFire = Time.time;
		
		// Creates the pool before Update spawns or recycles any bots.
		ObjectPoolExtensions.CreatePool(boxBotPrefab);
		
		lastTimeSpawnedRandomFallingBox = Time.time;
		
		ObjectPoolExtensions.CreatePool(fallingBoxPrefab);
		
		// in case we started this demo with the wrong scene being active, simply load the menu scene
		if(!PhotonNetwork.connected)
		{
			// Returning here skips everything below, all of which reads PhotonNetwork.room.
			SceneManager.LoadScene("Loader");
			return;
		}
		
		if (boxPunsFile != null)
		{
			boxPuns = boxPunsFile.text.Split('\n');
			Debug.Log(GetBoxPun());
		}

		if(MixerManager.instance)
			MixerManager.doTransition("Calm", 1f);
			 
		// The master chooses and publishes the options itself. Other clients wait 0.1 s before
		// reading them from the room, and non-master clients also re-read them every 3 s in
		// Update.
		if(PhotonNetwork.isMasterClient)
		{
			SetRandomBoxNumbers();
		}
		else
		{
			Invoke("DelayGetBoxNumbers", 0.1f);
		}
		
		if(PhotonNetwork.room.customProperties.ContainsKey("gamemode"))
		{
			// The property is unboxed as int before the enum cast. A value stored as another type
			// would throw InvalidCastException.
			gameMode = (GameMode)(int)PhotonNetwork.room.customProperties["gamemode"];
			
			Debug.Log("Game mode is " + gameMode);
			
			ChangeModeExplain();
			SetGameModeInfo();
			
			
			
			// Shows the mode explanation fully opaque and clickable. Update fades it out on the
			// first listed input once alpha exceeds 0.99.
			ModeExplain.blocksRaycasts = true;
			ModeExplain.interactable = true;
			ModeExplain.alpha = 1f;
			
		}
		
		if (PhotonNetwork.room.customProperties.ContainsKey("duration"))
		{
			// Also unboxed as int, so the duration is a whole number of seconds.
			matchDuration = (int)PhotonNetwork.room.customProperties["duration"];
			MatchDuration = matchDuration;
		}
		
		if (playerPrefab == null)
		{
			// #Tip Never assume public properties of Components are filled up properly, always check and inform the developer of it.
			Debug.LogError("<Color=Red><b>Missing</b></Color> playerPrefab Reference. Please set it up in GameObject 'Game Manager'", this);
		}
		else
		{
			// A non-null instance means the local player already exists, so a second one is not
			// network-instantiated.
			if (CPlayerManager.LocalPlayerInstance==null)
			{
				Debug.Log("We are Instantiating LocalPlayer from " + SceneManagerHelper.ActiveSceneName);
				// we're in a room. spawn a character for the local player. it gets synced by using PhotonNetwork.Instantiate
				PhotonNetwork.Instantiate(this.playerPrefab.name, LivePlayers >= 1 ? SpawnPoint.GetIsolatedSpawnPoint().GetGroundPosition(2.5f) : SpawnPoint.points[UnityEngine.Random.Range(0, SpawnPoint.points.Count)].GetGroundPosition(2.5f), Quaternion.identity, 0);
			}
			else
			{                
				Debug.Log("Ignoring scene load for " + SceneManagerHelper.ActiveSceneName);
			}
		}
		
		
		if (PhotonNetwork.isMasterClient)
        {
            // SetTurn with true records a new turn start, which ElapsedTimeInTurn measures from,
            // so the match clock restarts at zero.
            PhotonNetwork.room.SetTurn(0, true);
        }
	}
	
	/// <summary>
	/// These builders are reused by every UpdateScoreList call rather than reallocated.
	/// </summary>
	private StringBuilder scorePingsBuilder = new StringBuilder();
	
	#region Score list
	private StringBuilder scoreNamesBuilder = new StringBuilder();

	private StringBuilder scoreScoresBuilder = new StringBuilder();

	private StringBuilder scoreDeathsBuilder = new StringBuilder();
	
	/// <summary>
	/// Each line of the file is one entry. Without a boxPunsFile there are no puns, and this gives
	/// an empty text.
	/// </summary>
	public string GetBoxPun()
	{
		// Integer Random.Range excludes its upper bound, so the index stays in 0..Length-1. A file
		// without newlines still yields one entry, since Split always returns at least one
		// element.
		return boxPuns == null ? string.Empty : boxPuns[UnityEngine.Random.Range(0, boxPuns.Length)];
	}
	
	public void SetGameModeInfo()
	{
		
	}
	
	public void DelayGetBoxNumbers()
	{
		GetRandomBoxNumbers();
	}
	
	/// <summary>
	/// Picks an index in [0, Options.Length) for each randomizer, applies it locally and sends all
	/// of them in one room-property update. If meshes are already combined, they are uncombined,
	/// and they are recombined 0.5 s later so the batch contains the new options.
	/// </summary>
	public void SetRandomBoxNumbers()
	{
		Hashtable sendBoxes = new Hashtable();
		
		for (int i = 0; i < BoxRandomizer.randomizers.Count; i++)
		{
			int randomizedOption = UnityEngine.Random.Range(0, BoxRandomizer.randomizers[i].Options.Length);
			
			
			
			sendBoxes["box" + BoxRandomizer.randomizers[i].ID] = randomizedOption;
			
			BoxRandomizer.randomizers[i].SetOption(randomizedOption);
		}
		
		PhotonNetwork.room.SetCustomProperties(sendBoxes, null, false);
		
		
		if (RuntimeMeshBatcherController.instance.initCombined)
		{
			RuntimeMeshBatcherController.instance.UncombineMeshes(null);
		}
		
		Invoke("DelayedCombineMeshes", 0.5f);
	}
	
	/// <summary>
	/// Reads the "box"+ID property of each randomizer that has one. Meshes are uncombined and
	/// recombined after 0.025 s only when SetOptionByID returned true for at least one box. Nothing
	/// happens without a room or its properties.
	/// </summary>
	public void GetRandomBoxNumbers()
	{
		bool combine = false;
		
		if (PhotonNetwork.room == null || PhotonNetwork.room.customProperties == null)
		{
			return;
		}
		
		for (int i = 0; i < BoxRandomizer.randomizers.Count; i++)
		{
			if (PhotonNetwork.room.customProperties.ContainsKey("box" + BoxRandomizer.randomizers[i].ID))
			{
				int boxNum = (int)PhotonNetwork.room.customProperties["box" + BoxRandomizer.randomizers[i].ID];
				
				
				if (BoxRandomizer.SetOptionByID(BoxRandomizer.randomizers[i].ID, boxNum))
				{
					combine = true;
				}
				
			}	
		}
		
		if (combine)
		{
			
			if(RuntimeMeshBatcherController.instance.initCombined){
				RuntimeMeshBatcherController.instance.UncombineMeshes(null);
			}
			
			Invoke("DelayedCombineMeshes", 0.025f);
		}
		
	}
	
	/// <summary>
	/// Rebuilds the mesh batch. When a Pathfinder exists, it also refreshes that data over the
	/// whole map's bounds.
	/// </summary>
	public void DelayedCombineMeshes()
	{
		RuntimeMeshBatcherController.instance.CombineMeshes();
		
		if (Pathfinder.Instance != null)
		{
			UpdateMapOnce();
		}
	}
	
	/// <summary>
	/// Rewired player 0 is fetched on the first Update after ReInput reports ready, not in Start.
	/// </summary>
	private void Initialize() {
		player = ReInput.players.GetPlayer(0);
		initialized = true;
	}
	
	private Player player;
	
	private GameObject instance;
	
	[NonSerialized]
	bool initialized = false;
	
	// Update is called once per frame
	void Update()
	{
		// Until Rewired is ready, all of Update is skipped, including timers, spawning and
		// restarts.
		if (!ReInput.isReady)
		{
			return;
		}
		if (!initialized) Initialize();
		
		// The stats panel shows while Tab is held or after time runs out. The alpha thresholds
		// start a fade only from a settled hidden or shown state, so a running fade isn't
		// restarted every frame.
		if (player.GetButton("Tab") || RemainingSeconds < 0f) {
			if (StatsPanel.alpha < 0.005f)
			{
				StatsPanel.DOKill();
				StatsPanel.DOFade(1f, 0.35f);
			}
		}
		else {
			if (StatsPanel.alpha > 0.999f)
			{
				StatsPanel.DOKill();
				StatsPanel.DOFade(0f, 0.35f);
			}
		}
		
		// Enter only closes the menu; Esc below toggles it.
		if (player.GetButtonDown("Enter") && InGameMenu.interactable)
		{
			CloseInGameMenu();
		}
		
		if (player.GetButtonDown("Esc")) {
			
			if (InGameMenu.interactable)
			{
				CloseInGameMenu();
			}
			else
			{
				OpenInGameMenu();
			}
		}
		
		// Any of these inputs dismisses the explanation, but only after it is fully visible.
		if (ModeExplain.alpha > 0.99)
		{
			if (UnityEngine.Input.GetMouseButtonDown(0) || player.GetButtonDown("Jump") || player.GetButtonDown("Enter") || 
				player.GetButtonDown("Esc") || player.GetButtonDown("Reload") || player.GetButtonDown("Fire") ||
				player.GetButtonDown("Tab") || player.GetButtonDown("ZoomSwitch") || player.GetButtonDown("Reload") || player.GetButtonDown("ChangeWeapons"))
			{
				ModeExplain.DOKill();
				ModeExplain.DOFade(0f, 0.5f);
				ModeExplain.blocksRaycasts = false;
				ModeExplain.interactable = false;
			}
		}
		
		// Only non-master clients poll, since the master wrote the values itself.
		if (Get.IntervalElapsedSince(lastTimeCheckedRandomBoxChange, 3f) && !PhotonNetwork.isMasterClient)
		{
			GetRandomBoxNumbers();
			lastTimeCheckedRandomBoxChange = Time.time;
		}
		
		// Box bots belong to the solo minigame, so once a second player is listed they are all
		// recycled. Iterating from the end keeps the loop valid if Recycle removes the bot from
		// BoxBot.bots.
		if (BoxBot.bots.Count > 0 && CPlayerManager.playersList.Count > 1)
		{
			for (int i = BoxBot.bots.Count - 1; i >= 0; i--)
			{
				BoxBot.bots[i].Recycle();
			}
		}
		
		if (!Restarting)
		{
			//Spawn falling box
			if (PhotonNetwork.isMasterClient && Get.IntervalElapsedSince(lastTimeSpawnedRandomFallingBox, 10f) && CPlayerManager.playersList.Count > 0)
			{
				// Every 10 s, the master spawns one falling box as a scene object, facing a random
				// yaw in [0, 355.5).
				PhotonNetwork.InstantiateSceneObject(this.fallingBoxPrefab.name, SpawnPoint.GetRealRandomIsolatedFloorPos().Above(1f), Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 355.5f), 0f), 0, null);
				lastTimeSpawnedRandomFallingBox = Time.time;
			}
			
			//Set ambient mixer
			if (Get.IntervalElapsedSince(lastTimeFoundAction, 10f))
			{
				MixerManager.doTransition("Calm", 0.25f);
			}
			else
			{
				MixerManager.doTransition("Angry", 1f);
			}
			
			//Spawn box bot if alone
			if (CPlayerManager.playersList.Count == 1 && Get.IntervalElapsedSince(lastTimeSpawnedBoxBot, 5f) && AloneMinigame)
			{
				boxBotPrefab.Spawn(SpawnPoint.GetIsolatedSpawnPoint().GetGroundPosition(2.5f));
				lastTimeSpawnedBoxBot = Time.time;
			}
		}
		else
		{
			//Set ambient mixer
			MixerManager.doTransition("Scoreboard", 1f);
			
			//Make all players stop moving and shooting
			for (int i = 0; i < CPlayerManager.playersList.Count; i++)
			{
				if (CPlayerManager.playersList[i].IsFiring)
				{
					CPlayerManager.playersList[i].IsFiring = false;
				}
				
				if (CPlayerManager.playersList[i].isMoving)
				{
					CPlayerManager.playersList[i].isMoving = false;
				}
			}
		}
		
		// The timer text and the checks below run at most once every 0.5 s.
		if (Get.IntervalElapsedSince(lastUpdatedTimer, 0.5f)) {
			if (RemainingSeconds <= 0f)
			{
				float restartDelay = 15f;
				
				// Example: at RemainingSeconds -4, the text reads "Restarting in" 11 s. Below -15
				// it reads "Restarting!" and the master loads "Reload".
				if (RemainingSeconds < -restartDelay) {
					timerUI.text = "Restarting!";
					if (PhotonNetwork.isMasterClient) {
						PhotonNetwork.LoadLevel("Reload");
					}
				} else {
					timerUI.text = "Time's up! Restarting in " + Get.timerToString(restartDelay - Mathf.Abs(RemainingSeconds));
					
					// "Game over!" itself starts with "Game", so a pun is chosen once per game
					// over, not every half second.
					if (!modeExplainTitleInStats.text.StartsWith("Game"))
					{
						modeExplainTitleInStats.text = "Game over!";
						modeExplainDescriptionInStats.text = GetBoxPun();
					}
				}
			}
			else
			{
				timerUI.text = Get.timerToString(RemainingSeconds);
				
				// While time is positive, a hidden stats description is re-activated and refilled
				// from the current mode.
				if (!modeExplainDescriptionInStats.gameObject.activeInHierarchy)
				{
					modeExplainDescriptionInStats.gameObject.SetActive(true);
					ChangeModeExplain();
				}
			}
			
			// More than 5 s above the duration means ElapsedTimeInTurn is below -5, i.e. the turn
			// start lies ahead of server time, so the master restarts the turn.
			if (RemainingSeconds > matchDuration + 5f && PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.room.SetTurn(0, true);
			}
			
			// The cheat readout is rebuilt only when the master player has flagged changed values.
			if (CPlayerManager.masterPlayer != null && CPlayerManager.masterPlayer.changedVariables)
			{
				UpdateCheatingFeedback();
			}
		
		
			if (CPlayerManager.playersList.Count > 1)
			{
				if (waitingForPlayersT.gameObject.activeInHierarchy)
					waitingForPlayersT.gameObject.SetActive(false);
				
				if (!timerUI.enabled)
					timerUI.enabled = true;
			}
			else
			{
				// With one player or none, any client keeps resetting the turn every half second.
				// The clock therefore starts only once two players are listed, and until then the
				// waiting text replaces the timer.
				if (PhotonNetwork.room != null)
				{
					PhotonNetwork.room.SetTurn(0, true);
				}
				
				if (!waitingForPlayersT.gameObject.activeInHierarchy)
					waitingForPlayersT.gameObject.SetActive(true);
				
				if (timerUI.enabled)
					timerUI.enabled = false;
			}
		
			
			lastUpdatedTimer = Time.time;
		}
		
		// In FireTag, when nobody has been set on fire for 10 s, the master gives fire to a random
		// living player by sending that player's owner id through its own player's TransferFire.
		if (PhotonNetwork.isMasterClient && gameMode == GameMode.FireTag && Get.IntervalElapsedSince(lastTimeSetOnFire, 10f) && !isAnyPlayerOnFire) {
			List<CPlayerManager> validPlayers = new List<CPlayerManager>();
			for (int i = 0; i < CPlayerManager.playersList.Count; i++)
			{
				if (!CPlayerManager.playersList[i].Dead)
				{
					validPlayers.Add(CPlayerManager.playersList[i]);
				}
			}
				
			if (validPlayers.Count > 0)
			{
				CPlayerManager.myPlayer.TransferFire(validPlayers[UnityEngine.Random.Range(0, validPlayers.Count)].photonView.ownerId);
				
				lastTimeSetOnFire = Time.time;
			}
		}
		
	}
	
	/// <summary>
	/// Fills the explanation panel and copies it to the stats panel. A mode with no case here keeps
	/// the previous texts, and those are still copied.
	/// </summary>
	public void ChangeModeExplain()
	{
		switch (gameMode)
		{
			case GameMode.Deathmatch:
				
				modeExplainTitle.text = "Deathmatch";
				modeExplainDescription.text = "You have 5 minutes to get most kills." + Environment.NewLine + "By the end the box with most kills wins!";
				break;
				
			case GameMode.OneShot:
				
				modeExplainTitle.text = "One bullet";
				modeExplainDescription.text = "You only have one bullet and your weapon won't reload." + Environment.NewLine +
											  "The only way to get more bullets is to kill other players!" + Environment.NewLine +
											  "You can use your knife (1) but be careful because others can see it." + Environment.NewLine +
											  "The player with most kills by the end wins.";
											  
				break;
				
			case GameMode.FireTag:
				
				modeExplainTitle.text = "Fire tag";
				modeExplainDescription.text = "You can only shoot if you're on fire." + Environment.NewLine +
				                              "All the players that aren't on fire get points every 5 seconds." + Environment.NewLine +
				                              "If you're on fire you should shoot another player as fast as you can to get rid of it!" + Environment.NewLine +
				                              "The player with most points by the end wins.";
				break;
		}
		
		modeExplainTitleInStats.text = modeExplainTitle.text;
		modeExplainDescriptionInStats.text = modeExplainDescription.text;
	}
	
	/// <summary>
	/// True as soon as any listed player is on fire; false for an empty list.
	/// </summary>
	public static bool isAnyPlayerOnFire
	{
		get
		{
			for (int i = 0; i < CPlayerManager.playersList.Count; i++)
			{
				if (CPlayerManager.playersList[i].IsOnFire)
				{
					return true;
				}
			}
			
			return false;
		}
		
	}
	
	/// <summary>
	/// Counts listed players that are not dead; zero when the list is empty.
	/// </summary>
	public static int LivePlayers {
		get
		{
			int count = 0;
			for (int i = 0; i < CPlayerManager.playersList.Count; i++)
			{
				if (!CPlayerManager.playersList[i].Dead)
				{
					count++;
				}
			}
			return count;
		}
	}
	
	
	/// <summary>
	/// Shows the master player's tuning values as one line with cyan labels.
	/// </summary>
	public void UpdateCheatingFeedback()
	{
		cheatingText.text = Get.Colored("MaxHealth ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterMaxHealth + 
							" - " + Get.Colored("MaxAmmo ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterMaxAmmo +
							" - " + Get.Colored("PlayerSpeed ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterPlayerSpeed + 
							" - " + Get.Colored("ReloadTime ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterReloadTime + 
							" - " + Get.Colored("JumpForce ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterJumpForce + 
							" - " + Get.Colored("Gravity ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterGravity +
							" - " + Get.Colored("ShootCooldown ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterShootCooldown +
							" - " + Get.Colored("BulletSpeed ", Color.cyan) + ": " + CPlayerManager.masterPlayer.MasterBulletSpeed;
	}
	#endregion
	#region Photon Messages
	
	// we have to implement these callbacks
	public void OnPhotonPlayerConnected(PhotonPlayer other)
	{
		Debug.Log("OnPhotonPlayerConnected() " + other.name); // not seen if you're the player connecting
		
		UpdateScoreList();
		
		if (PhotonNetwork.isMasterClient)
		{
			Debug.Log("OnPhotonPlayerConnected isMasterClient " + PhotonNetwork.isMasterClient); // called before OnPhotonPlayerDisconnected
		}
		
		CChat.ReceiveServerMessage(other.name + Get.ColorString(" joined the game", Color.yellow));
	}
	
	public void OnPhotonPlayerDisconnected(PhotonPlayer other)
	{
		Debug.Log("OnPhotonPlayerDisconnected() " + other.name); // seen when other disconnects
		
		UpdateScoreList();
		
		if (PhotonNetwork.isMasterClient)
		{
			Debug.Log("OnPhotonPlayerConnected isMasterClient " + PhotonNetwork.isMasterClient); // called before OnPhotonPlayerDisconnected
		}
		
		CChat.ReceiveServerMessage(other.name + Get.ColorString(" left the game", Color.yellow));
	}
	
	
	/// <summary>
	/// Called when the local player left the room. We need to load the launcher scene.
	/// </summary>
	public virtual void OnLeftRoom()
	{
		SceneManager.LoadScene("Loader");
	}
	
	#endregion
	#region Public Methods
	
	
	public void LeaveRoom()
	{
		PhotonNetwork.LeaveRoom();
		
		// Clearing the chat text keeps messages from this match out of the next room.
		CChat.messages = string.Empty;
	}
	
	public void QuitApplication()
	{
		Application.Quit();
	}
	
	public static float ElapsedTimeInTurn {
        	get
			{
			    // Server timestamp and turn start are both in milliseconds, so dividing by 1000
			    // gives seconds. For example, 90 500 ms after the start gives 90.5.
			    return (PhotonNetwork.ServerTimestamp - PhotonNetwork.room.GetTurnStart())/1000f;
			}
    	}
	
	public static float RemainingSeconds {
        get
		{
		    // Example: MatchDuration 300 with 290.5 s elapsed gives 9.5. The value goes negative
		    // once the match ends, which is what Restarting checks.
		    return MatchDuration - ElapsedTimeInTurn;
		}
    }
	
	public static bool Restarting {
		get
		{
			return RemainingSeconds < 0f;
		}
	}
	
	float lastTimeSetOnFire;
	
	/// <summary>
	/// Copies the player list, sorts it by descending score and builds four newline-separated
	/// columns in the same order, so names, scores, deaths and pings line up row by row. Names and
	/// pings are coloured by username. Every label in ScoreListNames and ScoreListScores receives
	/// the same text.
	/// </summary>
	public static void UpdateScoreList()
	{
		if(Instance != null && Instance.ScoreListNames != null)
		{
			List<CPlayerManager> sortedPlayers = new List<CPlayerManager>( CPlayerManager.playersList );
			
			// Negating CompareTo sorts highest score first. List.Sort is not stable, so players
			// with equal scores may appear in any order.
			sortedPlayers.Sort((s1, s2) => -s1.Score.CompareTo(s2.Score));
			
			Get.Clear(Instance.scorePingsBuilder, false);
		
			for (int i = 0; i < sortedPlayers.Count; i++)
			{
				if (i > 0)
				{
					Instance.scorePingsBuilder.Append(Environment.NewLine);
				}
				
				Instance.scorePingsBuilder.Append(Get.Colored(sortedPlayers[i].ping.ToString(), CChat.ColorFromUsername(sortedPlayers[i].photonView.owner.name.Trim())));
			}
				
			Get.Clear(Instance.scoreNamesBuilder, false);
		
			for (int i = 0; i < sortedPlayers.Count; i++)
			{
				if (i > 0)
				{
					Instance.scoreNamesBuilder.Append(Environment.NewLine);
				}
				
				Instance.scoreNamesBuilder.Append(Get.Colored(sortedPlayers[i].photonView.owner.name, CChat.ColorFromUsername(sortedPlayers[i].photonView.owner.name.Trim())));
			}
				
			Get.Clear(Instance.scoreScoresBuilder, false);
		
			for (int i = 0; i < sortedPlayers.Count; i++)
			{
				if (i > 0)
				{
					Instance.scoreScoresBuilder.Append(Environment.NewLine);
				}
				
				Instance.scoreScoresBuilder.Append(sortedPlayers[i].Score.ToString());
			}
				
			Get.Clear(Instance.scoreDeathsBuilder, false);
		
			for (int i = 0; i < sortedPlayers.Count; i++)
			{
				if (i > 0)
				{
					Instance.scoreDeathsBuilder.Append(Environment.NewLine);
				}
				Instance.scoreDeathsBuilder.Append(sortedPlayers[i].Deaths.ToString());
			}
				
			for (int i = 0; i < Instance.ScoreListNames.Length; i++)
			{
				Instance.ScoreListNames[i].text = Instance.scoreNamesBuilder.ToString();
			}
			
			for (int i = 0; i < Instance.ScoreListScores.Length; i++)
			{
				Instance.ScoreListScores[i].text = Instance.scoreScoresBuilder.ToString();
			}
				
			Instance.ScoreListDeaths.text = Instance.scoreDeathsBuilder.ToString();
			
			Instance.ScoreListPings.text = Instance.scorePingsBuilder.ToString();
			
		}
		else
		{
			Debug.Log(Get.Colored("Scorelists is null", Color.red));
		}
		
	}
	
	#endregion
	
	void OpenInGameMenu()
	{
		// Killing the running tween first keeps an earlier fade from overriding this one.
		InGameMenu.DOKill();
		InGameMenu.DOFade(1f, 0.5f);
		InGameMenu.interactable = true;
		InGameMenu.blocksRaycasts = true;
	}
	
	public void CloseInGameMenu()
	{
		InGameMenu.DOKill();
		InGameMenu.DOFade(0f, 0.5f);
		InGameMenu.interactable = false;
		InGameMenu.blocksRaycasts = false;
	}
	
	public static float lastTimeLockedCursor = 0f;
	
	//Update map
	
	void UpdateMapOnce()
	{
		// The renderer's world-space bounds cover the whole map, so the pathfinder refresh spans
		// all of it.
		Bounds mapBounds = wholeMap.bounds;
		
		Pathfinder.Instance.DynamicRaycastUpdate(mapBounds);
	}
	
	
	float matchStarted;

	
	float lastTimeSpawnedRandomFallingBox;
	//BoxBot spawn if alone
	float lastTimeSpawnedBoxBot;
	
	public static float lastTimeFoundAction = 0f;
	
	int _boxBotsKilled;
	
	int _diedToBoxBots;
	
	float lastUpdatedTimer;
	
	float lastTimeCheckedRandomBoxChange;
	
	/// <summary>
	/// Setting this through the property also refreshes the waiting text, so its counter stays
	/// current.
	/// </summary>
	public int BoxBotsKilled
	{
		get {
			return _boxBotsKilled;
		}
		set
		{
			_boxBotsKilled = value;
			UpdateWaitingMinigameScore();
		}
	}
	
	public int DiedToBoxBots
	{
		get {
			return _diedToBoxBots;
		}
		set
		{
			_diedToBoxBots = value;
			UpdateWaitingMinigameScore();
		}
	}
	
	/// <summary>
	/// Rich-text sizes and colours are embedded in the string for TextMeshPro to render.
	/// </summary>
	void UpdateWaitingMinigameScore()
	{
		waitingForPlayersT.text = "Waiting for other players..." + Environment.NewLine + 
								  "<size=25>But that doesn't mean you're all alone, so watch out!!</size>" + Environment.NewLine + 
								  "<size=20>" + Get.Colored("Killed: ", Color.green) + Get.ColorString(BoxBotsKilled, Color.cyan) + 
								  Get.Colored(" Died: ", Color.yellow) + Get.ColorString(DiedToBoxBots, Color.red)
								  + "</size>";
	}
	
	#region Private Methods
	
	void LoadArena()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			Debug.LogError("PhotonNetwork : Trying to Load a level but we are not the master Client");
		}
		Debug.Log("PhotonNetwork : Loading Level : " + PhotonNetwork.room.playerCount);
		// Loads the "Boxes" scene through Photon.
		PhotonNetwork.LoadLevel("Boxes");
	}
	
	
	public void AreYouSureQuit()
	{
		// Choosing yes calls LeaveRoom, and the OnLeftRoom callback then loads "Loader".
		DialogManager.PopUpDialog("Quit to menu", "Are you sure you want to quit this match?", 
									DialogManager.DialogType.YesNoDialog, LeaveRoom, null);
	}
	#endregion
}
