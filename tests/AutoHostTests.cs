using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace AutoHost.Tests
{
    public class LoadTests : Host
    {
        [Fact]
        public void LoadWritesDefaultsAndAddsAHiddenPersistentBehaviour()
        {
            Load();

            string config = File.ReadAllText(ConfigPath);
            Assert.Contains("[AutoHost]", config);
            Assert.Contains("Enabled = True", config);
            Assert.Contains("MenuDelay = 5", config);
            Assert.Contains("StartDelay = 5", config);
            // Single means loading adds exactly one AutoHostBehavior, on an object of its own
            // named AutoHost rather than on BepInEx_Manager.
            GameObject carrier = Object.FindObjectsOfType<AutoHostBehavior>().Single().gameObject;
            Assert.Equal("AutoHost", carrier.name);
            Assert.Equal(HideFlags.HideAndDontSave, carrier.hideFlags);
            Assert.Equal("DontDestroyOnLoad", carrier.scene.name);
            Assert.Contains("loaded | Enabled=True", output.ToString());
        }
    }

    public class SettingsTests : Host
    {
        [Fact]
        public void EditedDelaysTakeEffectHeldToTheirRange()
        {
            // 500 is past StartDelay's range, so it is held to 120, and 10 is kept, so hosting
            // comes at 10.25: the delay plus 0.25 s, as 5.25 is with the default.
            Load("MenuDelay = 10\nStartDelay = 500");

            Assert.Equal(10.25f, RunUntil("hosting fresh"));
            float ready = RunUntil("lobby ready");
            Assert.Equal(ready + 120f, RunUntil("Start pressed"));
        }

        [Fact]
        public void DisabledLeavesTheMenuAlone()
        {
            Load("Enabled = false");
            // 120 s is well past MenuDelay and the 60 s cooldown, so an enabled plugin would have
            // hosted by then.
            RunFor(120f);

            Assert.Contains("loaded | Enabled=False", output.ToString());
            Assert.DoesNotContain("hosting", output.ToString());
            Assert.True(SemiFunc.IsMainMenu());
        }
    }

    public class AutoHostTests : Host
    {
        [Fact]
        public void HostsAfterMenuDelayWithoutPasswordUnderAFreshName()
        {
            Load();

            Assert.Equal(5.25f, RunUntil("hosting fresh"));
            Assert.Equal("", DataDirector.instance.networkPassword);
            RunUntil("run started");
            // Putting the game back in its menu lets hosting happen again: 5.25 plus the 60 s
            // cooldown is 65.25, plus MenuDelay 5 gives 70.25.
            RunManager.instance.levelCurrent = "Main Menu";
            // At most one hosting in 60 s, then MenuDelay again.
            Assert.Equal(70.25f, RunUntil("hosting fresh"));
            // Each hosting prints multiplayer set, one more line, then the fresh line naming the
            // room, and the two room names must differ.
            MatchCollection rooms = Regex.Matches(output.ToString(),
                @"multiplayer set\n.*\n.*hosting fresh private lobby \(password=''\), room (autohost-[0-9a-f]{12})\n");
            Assert.Equal(2, rooms.Count);
            Assert.NotEqual(rooms[0].Groups[1].Value, rooms[1].Groups[1].Value);
        }

        [Fact]
        public void LeavingTheMenuRestartsTheTimerAndAMissingInstanceStillCostsTheCooldown()
        {
            Load(dataDirector: false);
            RunFor(3f);
            // One frame outside the menu restarts the MenuDelay count, so the 3 s spent before it
            // do not count.
            RunManager.instance.levelCurrent = "Lobby";
            Engine.Frame(0.25f);
            RunManager.instance.levelCurrent = "Main Menu";
            RunFor(6f);
            new GameObject("DataDirector").AddComponent<DataDirector>();

            // Back at 3.5, tried at 8.5 without DataDirector, so not again before 68.5 + 5.
            Assert.Equal(73.5f, RunUntil("hosting fresh"));
        }
    }

    public class LobbyTests : Host
    {
        [Fact]
        public void LobbyOpensUnderTheForcedNameWithoutPasswordAndStartsAfterStartDelay()
        {
            Load();

            float ready = RunUntil("lobby ready");
            Assert.Equal(ready + 5f, RunUntil("Start pressed"));
            string log = output.ToString();
            string room = Regex.Match(log, "room (autohost-[0-9a-f]{12})").Groups[1].Value;
            Assert.Contains("password page skipped", log);
            // The earlier password set in Load must be gone, so the room is created with an empty
            // one under the forced name.
            Assert.Contains("room '" + room + "' created with password ''", log);
            Assert.Contains("run started", log);
        }

        [Fact]
        public void NoStartWhileNotMasterOrPlayerJoiningAndStandsDownOnAManualStart()
        {
            Load();
            RunUntil("lobby ready");
            // Not master for 10 s, twice StartDelay, so Start must not be pressed in that time.
            PhotonNetwork.IsMasterClient = false;
            RunFor(10f);
            PhotonNetwork.IsMasterClient = true;
            // Lobby ready is printed again once master returns, and joiningPlayer then holds Start
            // off for another 10 s.
            RunUntil("lobby ready");
            MenuPageLobby lobby = Object.FindObjectsOfType<MenuPageLobby>().Single();
            lobby.joiningPlayer = true;
            RunFor(10f);

            Assert.DoesNotContain("Start pressed", output.ToString());
            // A Start pressed by hand rather than by the plugin makes it stop acting.
            lobby.ButtonStart();
            RunUntil("run started manually, standing down");
        }

        [Fact]
        public void RoomNameForcedFor60sAndStartWindowExpiresAfter180s()
        {
            Load();
            RunUntil("password page skipped");
            NetworkConnect connect = Object.FindObjectsOfType<NetworkConnect>().Single();
            // With NetworkConnect disabled the room is never joined, so the plugin keeps waiting
            // while its name and start windows run out.
            connect.enabled = false;
            RunFor(1f);
            // Within the first 60 s a name set by hand is overwritten with an autohost- name
            // within a second.
            connect.RoomName = "own";
            RunFor(1f);
            Assert.StartsWith("autohost-", connect.RoomName);
            RunFor(60f);
            connect.RoomName = "own";
            RunFor(1f);

            Assert.Equal("own", connect.RoomName);
            // 185.5 less 180 puts the start of the window at 5.5, one frame after hosting at 5.25.
            Assert.Equal(185.5f, RunUntil("start window expired"));
        }
    }
}
