// Stand-in for Photon PUN, the game's networking library: only whether this client is in a room
// and its master. The game stand-in sets both when it joins a room.
namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool InRoom { get; set; }
        public static bool IsMasterClient { get; set; }
    }
}
