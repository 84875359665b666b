/*
 * Drives the main-menu auto-host cycle from Unity's per-frame Update. TryAutoHost watches how long
 * the player has stayed in the main menu, then switches to multiplayer, hosts, and arms three
 * follow-up jobs through shared flags and deadlines. PumpRoomName forces a unique room name until
 * every NetworkConnect has joined. PumpPassword confirms any active password page. PumpStart
 * presses Start once the player is master of a joined room. Each pump clears its own flag when it
 * finishes, fails or times out, so the cycle ends without outside help.
 */
using HarmonyLib;
using Photon.Pun;
using System;
using UnityEngine;

namespace AutoHost
{
    // Singleplayer -> fresh private lobby.
    //
    // While ConfigSettings.Enabled is true, every stay in the main menu longer
    // than ConfigSettings.MenuDelay hosts a new lobby (at most once per 60s).
    // Each firing picks a new unique room name.
    public class AutoHostBehavior : MonoBehaviour
    {
        /// <summary>
        /// Unique room name chosen at the latest firing; PumpRoomName writes it into each unjoined
        /// NetworkConnect.
        /// </summary>
        private string roomNameWanted = "";
        /// <summary>
        /// True once the current menu stay has been timestamped; cleared on leaving the menu and
        /// after each firing.
        /// </summary>
        private bool wasInMainMenu;
        /// <summary>
        /// Time.time when the current menu stay was first seen outside the cooldown.
        /// </summary>
        private float menuEnterTime;
        /// <summary>
        /// Time.time before which TryAutoHost does nothing, set 60 s after each firing.
        /// </summary>
        private float cooldownUntil;
        /// <summary>
        /// While true, PumpRoomName runs each frame until roomNameDeadline passes or every
        /// connection has joined.
        /// </summary>
        private bool roomNamePending;
        private float roomNameDeadline;
        /// <summary>
        /// While true, PumpStart runs each frame until startTimeout passes, a run begins or Start
        /// is pressed.
        /// </summary>
        private bool startPending;
        /// <summary>
        /// Negative means the lobby is not ready yet; otherwise it holds the Time.time when
        /// readiness was first seen.
        /// </summary>
        private float lobbyReadyTime = -1f;
        private float startTimeout;

        /// <summary>
        /// Order matters: TryAutoHost sets the pending flags first, so the pumps can act in the
        /// same frame. PumpPassword keeps running while either job is pending.
        /// </summary>
        private void Update()
        {
            if (ConfigSettings.Enabled != null && ConfigSettings.Enabled.Value)
                TryAutoHost();

            if (roomNamePending)
                PumpRoomName();

            if (roomNamePending || startPending)
                PumpPassword();

            if (startPending)
                PumpStart();
        }

        private void TryAutoHost()
        {
            bool inMenu;
            // If the menu check throws, the frame is skipped and no state changes.
            try { inMenu = SemiFunc.IsMainMenu(); } catch { return; }
            if (!inMenu)
            {
                wasInMainMenu = false;
                return;
            }

            // During cooldown the menu stay is not timestamped. For example, after a firing at
            // t=100 the cooldown ends at 160, the stay is stamped at 160, and with MenuDelay 5 the
            // next firing comes at about 165.
            if (Time.time < cooldownUntil)
                return;

            if (!wasInMainMenu)
            {
                wasInMainMenu = true;
                menuEnterTime = Time.time;
                return;
            }

            float delay = 5f;
            // Falls back to 5 s if the entry is not bound or reading it throws.
            try { delay = ConfigSettings.MenuDelay != null ? ConfigSettings.MenuDelay.Value : 5f; } catch { }
            if (Time.time - menuEnterTime < delay)
                return;

            wasInMainMenu = false;
            // The cooldown is set before the instance checks below, so if an instance is missing,
            // hosting is skipped until 60 s later.
            cooldownUntil = Time.time + 60f;

            if (AccessTools.Field(typeof(MainMenuOpen), "instance")?.GetValue(null) == null
                || RunManager.instance == null
                || DataDirector.instance == null)
                return;

            // Clear any password left in memory from a prior lobby so the new
            // lobby is hosted without one.
            Traverse.Create(DataDirector.instance).Field("networkPassword").SetValue("");

            // Switches the menu to multiplayer before the host action runs.
            SemiFunc.MainMenuSetMultiplayer();

            SemiFunc.MenuActionHostGame(null, null);

            // The name is the prefix plus the first 12 of the GUID's 32 hex digits, so each firing
            // gives a different room name.
            roomNameWanted = "autohost-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            roomNamePending = true;         // PumpRoomName: force the unique name until joined
            roomNameDeadline = Time.time + 60f;

            startPending = true;            // PumpStart presses Start once the lobby is ready
            lobbyReadyTime = -1f;
            startTimeout = Time.time + 180f;

            string pwAfter;
            try { pwAfter = Traverse.Create(DataDirector.instance).Field("networkPassword").GetValue<string>(); }
            catch { pwAfter = "?"; }
            // An empty or unreadable password is logged as read; any other value is logged as
            // three asterisks.
            string pwShown = string.IsNullOrEmpty(pwAfter) || pwAfter == "?" ? (pwAfter ?? "") : "***";
            Plugin.Log("AutoHost: hosting fresh private lobby (password='" + pwShown + "'), room " + roomNameWanted);
        }

        private void PumpRoomName()
        {
            // After 60 s the override stops, even if some connections never joined.
            if (Time.time > roomNameDeadline)
            {
                roomNamePending = false;  // deadline hit: stop overriding
                return;
            }

            NetworkConnect[] all;
            try { all = UnityEngine.Object.FindObjectsOfType<NetworkConnect>(); }
            catch { return; }

            // No connections yet keeps the job pending, so it retries next frame.
            if (all == null || all.Length == 0)
                return;

            // Until a NetworkConnect has joined its room, forcing RoomName is
            // what makes it create the room under the unique name.
            bool allJoined = true;
            foreach (NetworkConnect nc in all)
            {
                if (nc == null) continue;
                Traverse t = Traverse.Create(nc);
                bool joined;
                // An instance whose joined flag cannot be read is skipped and does not block
                // allJoined.
                try { joined = t.Field("joinedRoom").GetValue<bool>(); } catch { continue; }
                if (joined) continue;

                allJoined = false;
                try
                {
                    // The name is written only when it differs, so a matching name is left alone.
                    if (t.Field("RoomName").GetValue<string>() != roomNameWanted)
                        t.Field("RoomName").SetValue(roomNameWanted);
                }
                catch (Exception ex)
                {
                    Plugin.Log($"AutoHost: RoomName override failed ({ex.Message})");
                    // Any write failure ends the whole override rather than retrying every frame.
                    roomNamePending = false;
                    return;
                }
            }

            // This also clears the job when every entry was null or unreadable.
            if (allJoined)
                roomNamePending = false;
        }

        // Press Start on the lobby page once the room is joined as master and
        // ConfigSettings.StartDelay has passed; stand down if a run already began.
        private void PumpStart()
        {
            if (Time.time > startTimeout)
            {
                startPending = false;
                Plugin.Log("AutoHost: start window expired, leaving lobby up");
                return;
            }

            try
            {
                // If a level or shop is already running, the job stops and never presses Start.
                if (SemiFunc.RunIsLevel() || SemiFunc.RunIsShop())
                {
                    startPending = false;
                    Plugin.Log("AutoHost: run started manually, standing down");
                    return;
                }
            }
            catch { }

            MenuPageLobby lobbyPage = null;
            try
            {
                foreach (var p in UnityEngine.Object.FindObjectsOfType<MenuPageLobby>())
                {
                    if (p != null && p.gameObject.activeInHierarchy && p.enabled)
                    {
                        lobbyPage = p;
                        break;
                    }
                }
            }
            catch { return; }

            // Losing the lobby page resets readiness, so the StartDelay countdown starts over when
            // the page returns.
            if (lobbyPage == null)
            {
                lobbyReadyTime = -1f;
                return;
            }

            try
            {
                // Only the master client of a joined room counts as ready; otherwise the countdown
                // is reset.
                if (!PhotonNetwork.InRoom || !PhotonNetwork.IsMasterClient)
                {
                    lobbyReadyTime = -1f;
                    return;
                }
            }
            catch { return; }

            bool joining;
            try { joining = Traverse.Create(lobbyPage).Field("joiningPlayer").GetValue<bool>(); }
            catch { return; }
            // A player in the middle of joining pauses the countdown without resetting it.
            if (joining)
                return;

            float delay = 5f;
            try { delay = ConfigSettings.StartDelay != null ? ConfigSettings.StartDelay.Value : 5f; } catch { }

            // The first ready frame only stamps the time. For example, with a stamp at t=20 and
            // StartDelay 5, Start is pressed on the first frame at t ≥ 25.
            if (lobbyReadyTime < 0f)
            {
                lobbyReadyTime = Time.time;
                Plugin.Log("AutoHost: lobby ready, pressing Start in " + delay.ToString("F0") + "s");
                return;
            }

            if (delay - (Time.time - lobbyReadyTime) > 0f)
                return;

            // The flag is cleared before the call, so a Start that throws is logged once and not
            // retried.
            startPending = false;
            try
            {
                Traverse.Create(lobbyPage).Method("ButtonStart").GetValue();
                Plugin.Log("AutoHost: Start pressed");
            }
            catch (Exception ex)
            {
                Plugin.Log($"AutoHost: Start failed ({ex.Message})");
            }
        }

        /// <summary>
        /// Looks for the first active, enabled password page and confirms it. This repeats on every
        /// frame such a page exists while a job is pending.
        /// </summary>
        private void PumpPassword()
        {
            MenuPagePassword passwordPage = null;
            try
            {
                foreach (var p in UnityEngine.Object.FindObjectsOfType<MenuPagePassword>())
                {
                    if (p != null && p.gameObject.activeInHierarchy && p.enabled)
                    {
                        passwordPage = p;
                        break;
                    }
                }
            }
            catch { return; }

            if (passwordPage == null)
                return;

            try
            {
                Traverse.Create(passwordPage).Method("ConfirmButton").GetValue();
                Plugin.Log("AutoHost: password page skipped (no password)");
            }
            catch (Exception ex)
            {
                Plugin.Log($"AutoHost: password skip failed ({ex.Message})");
            }
        }
    }
}
