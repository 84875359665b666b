// Stand-in for the game: its main menu, password page, room join, lobby page and run start, played
// only as far as AutoHostBehavior's comments describe. Each step is printed with the game time.
// Not the game.
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public static class SemiFunc
{
    public static bool IsMainMenu() => RunManager.instance.levelCurrent == "Main Menu";

    public static bool RunIsLevel() => RunManager.instance.levelCurrent == "Level";

    public static bool RunIsShop() => RunManager.instance.levelCurrent == "Shop";

    public static void MainMenuSetMultiplayer() => Say("multiplayer set");

    /// <summary>
    /// Shows the password page.
    /// </summary>
    public static void MenuActionHostGame(string name, List<string> list)
    {
        Say("hosting, password page shown");
        new GameObject("MenuPagePassword").AddComponent<MenuPagePassword>();
    }

    internal static void Say(string what) => Console.WriteLine("[" + Time.time.ToString("F1") + "s] game: " + what);
}

public class RunManager : MonoBehaviour
{
    public static RunManager instance;

    /// <summary>
    /// "Main Menu" at the start, "Lobby" once the password page is confirmed, "Level" once the run starts.
    /// </summary>
    public string levelCurrent = "Main Menu";

    private void Awake() => instance = this;
}

public class MainMenuOpen : MonoBehaviour
{
    public static MainMenuOpen instance;

    private void Awake() => instance = this;
}

public class DataDirector : MonoBehaviour
{
    public static DataDirector instance;
    public string networkPassword = "";

    private void Awake() => instance = this;
}

public class MenuPagePassword : MonoBehaviour
{
    /// <summary>
    /// Closes the page, leaves the main menu and starts connecting.
    /// </summary>
    public void ConfirmButton()
    {
        Destroy(gameObject);
        RunManager.instance.levelCurrent = "Lobby";
        SemiFunc.Say("password page confirmed");
        new GameObject("NetworkConnect").AddComponent<NetworkConnect>();
    }
}

public class NetworkConnect : MonoBehaviour
{
    public bool joinedRoom;
    public string RoomName;

    /// <summary>
    /// From its first frame on: creates and joins the room named RoomName, with DataDirector's
    /// password, as master, and shows the lobby page.
    /// </summary>
    private void Update()
    {
        if (joinedRoom)
            return;
        joinedRoom = true;
        PhotonNetwork.InRoom = true;
        PhotonNetwork.IsMasterClient = true;
        SemiFunc.Say("room '" + RoomName + "' created with password '" + DataDirector.instance.networkPassword + "', joined as master");
        new GameObject("MenuPageLobby").AddComponent<MenuPageLobby>();
    }
}

public class MenuPageLobby : MonoBehaviour
{
    public bool joiningPlayer;

    /// <summary>
    /// Closes the lobby page and starts the run.
    /// </summary>
    public void ButtonStart()
    {
        Destroy(gameObject);
        RunManager.instance.levelCurrent = "Level";
        SemiFunc.Say("run started");
    }
}
