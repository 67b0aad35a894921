using System;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Multi-line score columns are compared against the platform line break, so expected strings
    /// are built with Environment.NewLine rather than a fixed "\n".
    /// </summary>
    static readonly string NewLine = Environment.NewLine;

    static Rewired.Player Buttons
    {
        get { return ReInput.players.GetPlayer(0); }
    }

    // Holds the button for a tenth of a second.
    static void Tap(string button)
    {
        // The button is held for round(0.1 / 0.02) = 5 frames, then released without running a
        // frame, so the release is only seen by the next Engine.Run.
        Buttons.Press(button);
        Engine.Run(0.1f);
        Buttons.Release(button);
    }

    [Fact]
    public void MatchStartReadsTheRoomSpawnsThePlayerAndPublishesTheLayout()
    {
        // The asserts expect the first argument, 1, to give GameMode.OneShot and the second, 120,
        // to become MatchDuration. Five frames must be enough to publish one room property per
        // randomizer, keyed "box" + ID, and Turn 0.
        CGameManager game = BoxesScene.Build(1, 120);
        Engine.Run(0.1f);

        Assert.Equal(GameMode.OneShot, CGameManager.gameMode);
        Assert.Equal(120f, CGameManager.MatchDuration);
        Assert.Equal("One bullet", game.modeExplainTitle.text);
        Assert.Equal(1f, game.ModeExplain.alpha);
        Assert.Single(CPlayerManager.playersList);
        Assert.Same(CPlayerManager.myPlayer.gameObject, CPlayerManager.LocalPlayerInstance);
        Assert.All(BoxRandomizer.randomizers, r => Assert.Equal(r.chosenOption, PhotonNetwork.room.customProperties["box" + r.ID]));
        Assert.Equal(0, PhotonNetwork.room.customProperties["Turn"]);
        Assert.Equal("Boxes", SceneManagerHelper.ActiveSceneName);

        // Rebuilding and dropping the connection must send the game back to the Loader scene and
        // empty the player list within 5 frames.
        BoxesScene.Build(0, 60);
        PhotonNetwork.connected = false;
        Engine.Run(0.1f);

        Assert.Equal("Loader", SceneManagerHelper.ActiveSceneName);
        Assert.Empty(CPlayerManager.playersList);
    }

    [Fact]
    public void ClientAppliesTheRoomLayoutAfterATenthAndOnThePoll()
    {
        BoxesScene.Build(0, 60);
        // Making another player the master means the local client must read the layout from the
        // room rather than publish it.
        PhotonNetwork.masterClient = new PhotonPlayer { name = "Host", ID = 99 };
        PhotonNetwork.room.customProperties["box1"] = 1;
        PhotonNetwork.room.customProperties["box2"] = 2;
        // Run(0.06f) is 3 frames, ending at time 0.06. Before a tenth of a second has passed, the
        // properties are not applied yet, so the first randomizer still holds -1.
        Engine.Run(0.06f);
        Assert.Equal(-1, BoxRandomizer.randomizers[0].chosenOption);

        // Five more frames bring time to 0.16. The expected 1, 2, -1 shows the first two
        // randomizers taking box1 and box2, and the third, with no key, keeping -1. Only the
        // chosen option object is active.
        Engine.Run(0.1f);
        Assert.Equal(new[] { 1, 2, -1 }, BoxRandomizer.randomizers.Select(r => r.chosenOption));
        Assert.True(BoxRandomizer.randomizers[0].Options[1].activeSelf);
        Assert.False(BoxRandomizer.randomizers[0].Options[0].activeSelf);

        // A change to box1 after the first read must be picked up within 3 seconds (150 frames).
        // The same span lets the mesh batcher combine and the pathfinder update a 40 by 10 by 40
        // area.
        PhotonNetwork.room.customProperties["box1"] = 0;
        Engine.Run(3f);
        Assert.Equal(0, BoxRandomizer.randomizers[0].chosenOption);
        Assert.True(RuntimeMeshBatcherController.instance.initCombined);
        Assert.Equal(new Vector3(40f, 10f, 40f), Pathfinder.Instance.updatedBounds.size);
    }

    [Fact]
    public void ClockHoldsWhileAloneThenRunsOutAndTheMasterReloads()
    {
        CGameManager game = BoxesScene.Build(0, 20);
        // With no other client, 100 frames pass but the clock stays between 19.5 and 20, and the
        // waiting text shows instead of the timer.
        Engine.Run(2f);
        Assert.True(game.waitingForPlayersT.gameObject.activeInHierarchy);
        Assert.False(game.timerUI.enabled);
        Assert.InRange(CGameManager.RemainingSeconds, 19.5f, 20f);

        PhotonNetwork.OtherClientJoins("Bob", "Player");
        // Once Bob joins, about 15 of the 20 seconds remain 5 seconds later. Truncated, that is
        // "0:14" or "0:15", hence the "0:1" prefix.
        Engine.Run(5f);
        Assert.False(game.waitingForPlayersT.gameObject.activeInHierarchy);
        Assert.InRange(CGameManager.RemainingSeconds, 14.5f, 15.5f);
        Assert.StartsWith("0:1", game.timerUI.text);

        // Firing and moving are set on all players so the end of the match can be seen to clear
        // them.
        CPlayerManager.playersList.ForEach(p => p.IsFiring = p.isMoving = true);
        // Sixteen more seconds exceed the remaining 15, so the match ends. The stats panel shows
        // "Game over!" with one line of the puns file, while the scene is still Boxes.
        Engine.Run(16f);
        Assert.StartsWith("Time's up! Restarting in", game.timerUI.text);
        Assert.Equal("Game over!", game.modeExplainTitleInStats.text);
        Assert.Contains(game.modeExplainDescriptionInStats.text, game.boxPunsFile.text.Split('\n'));
        Assert.Equal(1f, game.StatsPanel.alpha);
        Assert.All(CPlayerManager.playersList, p => Assert.False(p.IsFiring || p.isMoving));
        Assert.Equal("Boxes", SceneManagerHelper.ActiveSceneName);

        // Another 15 seconds of the restart countdown must pass before the Reload scene is loaded.
        Engine.Run(15f);
        Assert.Equal("Reload", SceneManagerHelper.ActiveSceneName);
    }

    [Fact]
    public void TabEscEnterAndAnyButtonDriveThePanels()
    {
        CGameManager game = BoxesScene.Build(0, 60);
        Engine.Run(0.1f);

        // Holding Tab shows the stats panel and makes the mode explanation non-interactable.
        // Releasing it hides both, with alpha checked after half a second of frames each time.
        Buttons.Press("Tab");
        Engine.Run(0.5f);
        Assert.Equal(1f, game.StatsPanel.alpha);
        Assert.False(game.ModeExplain.interactable);
        Buttons.Release("Tab");
        Engine.Run(0.5f);
        Assert.Equal(0f, game.StatsPanel.alpha);
        Assert.Equal(0f, game.ModeExplain.alpha);

        // Esc opens the menu, and a second Esc closes it at once, since interactable is checked
        // right after the Tap. Esc followed by Enter must also leave it closed and faded out.
        Tap("Esc");
        Engine.Run(0.5f);
        Assert.True(game.InGameMenu.interactable);
        Assert.Equal(1f, game.InGameMenu.alpha);
        Tap("Esc");
        Assert.False(game.InGameMenu.interactable);
        Tap("Esc");
        Tap("Enter");
        Engine.Run(0.5f);
        Assert.False(game.InGameMenu.interactable);
        Assert.Equal(0f, game.InGameMenu.alpha);
    }

    [Fact]
    public void ScoreListIsSortedByScoreAndTheChatTellsWhoCameAndWent()
    {
        CGameManager game = BoxesScene.Build(0, 60);
        Engine.Run(0.1f);
        // Bob becomes the second entry of playersList. Scores 5, 1 and 0 must order every column
        // as Bob, Player, Carl.
        PhotonNetwork.OtherClientJoins("Bob", "Player");
        CPlayerManager bob = CPlayerManager.playersList[1];
        bob.Score = 5;
        bob.Deaths = 2;
        bob.ping = 40;
        CPlayerManager.myPlayer.Score = 1;
        PhotonPlayer carl = PhotonNetwork.OtherClientJoins("Carl", "Player");

        // Each name line is wrapped in markup, so the text after the first '>' and before the next
        // '<' is the name, e.g. "<tag>Bob</tag>" gives Bob.
        Assert.Equal(new[] { "Bob", "Player", "Carl" }, game.ScoreListNames[0].text.Split(NewLine).Select(n => n.Split('>')[1].Split('<')[0]));
        Assert.Equal("5" + NewLine + "1" + NewLine + "0", game.ScoreListScores[0].text);
        Assert.Equal("2" + NewLine + "0" + NewLine + "0", game.ScoreListDeaths.text);
        // Pings take the colour derived from the player's name, so Bob's 40 comes first, in Bob's
        // colour.
        Assert.StartsWith(Get.Colored("40", CChat.ColorFromUsername("Bob")), game.ScoreListPings.text);
        Assert.EndsWith("Carl" + Get.ColorString(" joined the game", Color.yellow), CChat.messages);

        // Leaving must add the yellow "left the game" line to the chat and drop Carl from the
        // names column.
        PhotonNetwork.OtherClientLeaves(carl);
        Assert.EndsWith("Carl" + Get.ColorString(" left the game", Color.yellow), CChat.messages);
        Assert.DoesNotContain("Carl", game.ScoreListNames[0].text);
    }

    [Fact]
    public void MasterDropsACrateEveryTenSeconds()
    {
        BoxesScene.Build(0, 60);
        // 9.9 seconds is 495 frames, with no crate yet. Ten more frames pass time 10, and exactly
        // one crate appears, with no PhotonView owner, at height 1. By time 20.1 there are two.
        Engine.Run(9.9f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnvFallingBox>());
        Engine.Run(0.2f);
        EnvFallingBox crate = Assert.Single(UnityEngine.Object.FindObjectsOfType<EnvFallingBox>());
        Assert.Null(crate.GetComponent<PhotonView>().owner);
        Assert.Equal(1f, crate.transform.position.y);
        Engine.Run(10f);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<EnvFallingBox>().Length);
    }

    [Fact]
    public void AmbientMixIsCalmAngryAfterActionAndScoreboardWhileRestarting()
    {
        // A 1-second match: while alone the clock holds, so the mix can be checked before the
        // match runs out.
        BoxesScene.Build(0, 1);
        Engine.Run(0.1f);
        Assert.Equal("Calm", MixerManager.instance.currentSnapshot);
        // Marking action at the current time must switch the mix to Angry within 5 frames, and 10
        // seconds without action must return it to Calm.
        CGameManager.lastTimeFoundAction = Time.time;
        Engine.Run(0.1f);
        Assert.Equal("Angry", MixerManager.instance.currentSnapshot);
        Engine.Run(10f);
        Assert.Equal("Calm", MixerManager.instance.currentSnapshot);

        // With a second player, the 1-second clock runs out within 1.5 seconds, and the restart
        // phase must use the Scoreboard snapshot.
        PhotonNetwork.OtherClientJoins("Bob", "Player");
        Engine.Run(1.5f);
        Assert.Equal("Scoreboard", MixerManager.instance.currentSnapshot);
    }

    [Fact]
    public void AloneABoxBotChasesAndExplodesOnThePlayer()
    {
        CGameManager game = BoxesScene.Build(0, 60);
        // After 5.1 seconds alone exactly one bot exists, and 3 more seconds must bring it more
        // than 5 units closer to the player.
        Engine.Run(5.1f);
        BoxBot bot = Assert.Single(BoxBot.bots);
        float distance = Get.DistanceTo(bot.transform, CPlayerManager.myPlayer.transform);
        Engine.Run(3f);
        Assert.True(Get.DistanceTo(bot.transform, CPlayerManager.myPlayer.transform) < distance - 5f);

        // Fifteen more seconds let the bot kill the player. The death is counted once in
        // DiedToBoxBots and shown in the waiting text, and KillTheBot(true) adds the killed count
        // there.
        Engine.Run(15f);
        Assert.True(CPlayerManager.myPlayer.Dead);
        Assert.Equal(1, game.DiedToBoxBots);
        Assert.Contains(Get.Colored(" Died: ", Color.yellow) + Get.ColorString(1, Color.red), game.waitingForPlayersT.text);

        BoxBot.bots[0].KillTheBot(true);
        Assert.Contains(Get.Colored("Killed: ", Color.green) + Get.ColorString(1, Color.cyan), game.waitingForPlayersT.text);

        // A second player ends the solo phase, and within 5 frames every bot must be gone.
        PhotonNetwork.OtherClientJoins("Bob", "Player");
        Engine.Run(0.1f);
        Assert.Empty(BoxBot.bots);
    }

    [Fact]
    public void FireTagSetsALivingPlayerOnFire()
    {
        // Mode 2 with Bob present: at 9.9 seconds nobody burns. After the local player dies,
        // passing time 10 must set exactly the living player, Bob, on fire.
        BoxesScene.Build(2, 60);
        PhotonNetwork.OtherClientJoins("Bob", "Player");
        Engine.Run(9.9f);
        Assert.DoesNotContain(CPlayerManager.playersList, p => p.IsOnFire);
        CPlayerManager.myPlayer.Die();
        Engine.Run(0.2f);
        CPlayerManager burning = Assert.Single(CPlayerManager.playersList, p => p.IsOnFire);
        Assert.Equal("Bob", burning.photonView.owner.name);
    }

    [Fact]
    public void CheatingFeedbackShowsTheMastersChangedValues()
    {
        CGameManager game = BoxesScene.Build(0, 60);
        // The cheating text stays empty while nothing changed. After a flagged change of
        // MasterMaxHealth to 250, it must list that value in cyan within half a second.
        Engine.Run(0.6f);
        Assert.Empty(game.cheatingText.text);
        CPlayerManager.myPlayer.changedVariables = true;
        CPlayerManager.myPlayer.MasterMaxHealth = 250;
        Engine.Run(0.5f);
        Assert.StartsWith(Get.Colored("MaxHealth ", Color.cyan) + ": 250 - ", game.cheatingText.text);
    }

    [Fact]
    public void QuitToMenuAnsweredYesLeavesTheRoom()
    {
        CGameManager game = BoxesScene.Build(0, 60);
        Engine.Run(0.1f);
        PhotonNetwork.OtherClientJoins("Bob", "Player");
        // Answering no keeps the room. Answering yes leaves it, clears the chat and returns to the
        // Loader scene without any frame being run.
        game.AreYouSureQuit();
        DialogManager.Answer(false);
        Assert.NotNull(PhotonNetwork.room);

        game.AreYouSureQuit();
        DialogManager.Answer(true);
        Assert.Null(PhotonNetwork.room);
        Assert.Empty(CChat.messages);
        Assert.Equal("Loader", SceneManagerHelper.ActiveSceneName);
    }

    [Fact]
    public void AmmoCounterShowsAmountBarAndRedZero()
    {
        BoxesScene.Build(0, 60);
        Engine.Run(0.1f);
        AmmoUI ammo = AmmoUI.instance;
        // Full ammo shows the amount and a smaller maximum, 6 of 6. At 3, the bar must fill to 3 /
        // 6 = 0.5 after 15 frames, checked to 3 decimals.
        Assert.Equal("6<size=7>/6</size>", ammo.tmpText.text);

        AmmoUI.SetAmmoText(3);
        Assert.Equal("3<size=7>/6</size>", ammo.tmpText.text);
        Engine.Run(0.3f);
        Assert.Equal(0.5f, ammo.imageIndicator.fillAmount, 3);

        // Zero is shown in red. A second zero leaves the text alone ("old" stays), and only the
        // extra true argument forces a rewrite.
        AmmoUI.SetAmmoText(0);
        Assert.Equal("<color=red>0</color><size=7>/6</size>", ammo.tmpText.text);
        ammo.tmpText.text = "old";
        AmmoUI.SetAmmoText(0);
        Assert.Equal("old", ammo.tmpText.text);
        AmmoUI.SetAmmoText(0, true);
        Assert.Equal("<color=red>0</color><size=7>/6</size>", ammo.tmpText.text);
    }

    [Fact]
    public void ExplosionParticlesStopOnEnableAndPlayAFrameLater()
    {
        CGameManager game = BoxesScene.Build(0, 60);
        // A spawned explosion's particles are stopped at first and must be playing after exactly
        // one frame, since Run(deltaTime) rounds to 1.
        ParticleSystem particles = game.boxBotPrefab.explodeBox.Spawn().GetComponent<ParticleSystem>();
        Assert.False(particles.isPlaying);
        Engine.Run(Time.deltaTime);
        Assert.True(particles.isPlaying);
    }

    /// <summary>
    /// This method exists only to carry the Command attribute. Its body is empty, and it is found
    /// by reflection as a private instance method.
    /// </summary>
    [Command("give", "Gives ammo")]
    void Give(int amount, int times = 2)
    {
    }

    [Fact]
    public void CommandCountsTheCompulsoryParameters()
    {
        MethodInfo method = typeof(GameTests).GetMethod("Give", BindingFlags.Instance | BindingFlags.NonPublic);
        Command command = method.GetCustomAttribute<Command>();
        // The method and its parameters are filled in by hand. Only amount lacks a default, so the
        // compulsory count is 1.
        command.method = method;
        command.Params.AddRange(method.GetParameters());
        Assert.Equal("give", command.InputName);
        Assert.False(command.hostOnly);
        Assert.Equal(1, command.compulsoryParamCount);
    }

    [Fact]
    public void BoxOptionsWrapWhenTooHighAndIgnoreNegativesAndRepeats()
    {
        BoxesScene.Build(0, 60);
        BoxRandomizer randomizer = BoxRandomizer.randomizers[1];
        // Option 5 on the second randomizer must wrap to 0 and count as a change. A repeat of 0, a
        // negative option and the unknown ID 42 all return false and leave the randomizer at 0.
        Assert.True(BoxRandomizer.SetOptionByID(randomizer.ID, 5));
        Assert.Equal(0, randomizer.chosenOption);
        Assert.False(randomizer.SetOption(0));
        Assert.False(randomizer.SetOption(-1));
        Assert.Equal(0, randomizer.chosenOption);
        Assert.False(BoxRandomizer.SetOptionByID(42, 1));
    }

    [Fact]
    public void TimerTextIsMinutesAndTwoDigitSeconds()
    {
        // 300 seconds is 5:00. 8.6 gives 0:08, so fractions are dropped rather than rounded up to
        // 0:09.
        Assert.Equal("5:00", Get.timerToString(300f));
        Assert.Equal("0:08", Get.timerToString(8.6f));
    }
}
