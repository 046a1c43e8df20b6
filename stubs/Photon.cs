// Stand-in for Photon's client and its game server (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon):
// an in-process server that holds rooms. As in Photon, a callback is queued and dispatched on a later
// frame to every live MonoBehaviourPunCallbacks. Room.Open, Room.Join, Room.Leave and PhotonNetwork.Reset
// are the stand-in's own, for the host and tests: other players open, join and leave rooms.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Photon.Realtime
{
    public enum DisconnectCause { None, DisconnectByClientLogic }
    public class TypedLobby { }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public int MaxPlayers;
    }

    public class Player
    {
        public string NickName;
        public int ActorNumber;
        public bool IsLocal;
        internal Room room;
        public bool IsMasterClient => room != null && room.Master == this;
    }

    public class Room
    {
        public string Name;
        public int MaxPlayers;
        public bool IsOpen = true, IsVisible = true;
        public int PlayerTtl, EmptyRoomTtl;
        public Hashtable CustomProperties = new Hashtable();
        internal readonly List<Player> Players = new List<Player>();
        public int PlayerCount => Players.Count;
        // The player who has been in the room longest is the master client.
        internal Player Master => Players.FirstOrDefault();

        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var p in propertiesToSet) CustomProperties[p.Key] = p.Value;
            PhotonNetwork.Queue(c => c.OnRoomPropertiesUpdate(propertiesToSet));
        }

        public static Room Open(string masterName)
        {
            var room = new Room { Name = masterName + "'s room", MaxPlayers = 5 };
            PhotonNetwork.rooms.Add(room);
            room.Join(masterName);
            return room;
        }

        public Player Join(string nickName) => Add(new Player { NickName = nickName });

        public void Leave(string nickName) => Remove(Players.First(p => p.NickName == nickName && !p.IsLocal));

        internal Player Add(Player player)
        {
            player.room = this;
            player.ActorNumber = ++PhotonNetwork.actors;
            Players.Add(player);
            return player;
        }

        internal void Remove(Player player)
        {
            bool wasMaster = player == Master;
            Players.Remove(player);
            player.room = null;
            if (Players.Count == 0) PhotonNetwork.rooms.Remove(this);
            else if (wasMaster && PhotonNetwork.CurrentRoom == this) PhotonNetwork.Queue(c => c.OnMasterClientSwitched(Master));
        }
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient }
    [AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }
    public struct PhotonMessageInfo { }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    /// <summary>Values are read in the order that they were written.</summary>
    public class PhotonStream
    {
        readonly Queue<object> data;
        public PhotonStream(bool write, object[] incomingData) { IsWriting = write; data = new Queue<object>(incomingData ?? new object[0]); }
        public bool IsWriting { get; }
        public bool IsReading => !IsWriting;
        public void SendNext(object obj) => data.Enqueue(obj);
        public object ReceiveNext() => data.Dequeue();
        public object[] ToArray() => data.ToArray();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }

    public class PhotonView : MonoBehaviour
    {
        // Null for an object of the room's, which the master client controls.
        public Player Owner;
        public bool IsMine => Owner == null ? PhotonNetwork.IsMasterClient : Owner.IsLocal;
        public static PhotonView Get(Component component) => component.GetComponent<PhotonView>();

        // Runs at once where the target takes in this client; a call meant for other clients only is not run here.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient) return;
            foreach (var b in gameObject.comps.OfType<MonoBehaviour>().ToArray())
            {
                var m = Engine.Method(b.GetType(), methodName);
                if (m != null && m.IsDefined(typeof(PunRPC), false)) Engine.Run(() => m.Invoke(b, parameters));
            }
        }
    }

    /// <summary>Dispatches the queued callbacks; kept across scene loads.</summary>
    class PhotonHandler : MonoBehaviour
    {
        void Update() => PhotonNetwork.Dispatch();
    }

    public static class PhotonNetwork
    {
        public static string NickName;
        public static bool AutomaticallySyncScene;
        public static bool IsConnected { get; private set; }
        /// <summary>
        /// The same as IsConnected in this stub, while in Photon it is true only once the client
        /// can send operations.
        /// </summary>
        public static bool IsConnectedAndReady => IsConnected;
        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; private set; }
        public static bool IsMasterClient => CurrentRoom != null && CurrentRoom.Master == LocalPlayer;
        internal static readonly List<Room> rooms = new List<Room>();
        internal static int actors;
        static readonly List<(int frame, Action<MonoBehaviourPunCallbacks> callback)> queue = new List<(int, Action<MonoBehaviourPunCallbacks>)>();
        static PhotonHandler handler;

        public static void Reset()
        {
            rooms.Clear();
            queue.Clear();
            CurrentRoom = null;
            LocalPlayer = null;
            IsConnected = false;
            NickName = null;
        }

        /// <summary>
        /// Connects at once in this stub and returns nothing; Photon's call returns a bool and
        /// connects asynchronously.
        /// </summary>
        public static void ConnectUsingSettings()
        {
            IsConnected = true;
            LocalPlayer = new Player { NickName = NickName, IsLocal = true };
            Queue(c => c.OnConnectedToMaster());
        }

        // Joins an open, visible room with space, else OnJoinRandomFailed.
        public static void JoinRandomRoom()
        {
            var room = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers));
            if (room == null) Queue(c => c.OnJoinRandomFailed(32760, "No match found"));
            else Enter(room);
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            var room = new Room { Name = roomName ?? Guid.NewGuid().ToString("N"), MaxPlayers = roomOptions.MaxPlayers, IsVisible = roomOptions.IsVisible };
            rooms.Add(room);
            Enter(room);
            // Always true in this stub; Photon returns false when the operation can't be sent, for
            // example while not connected.
            return true;
        }

        static void Enter(Room room)
        {
            CurrentRoom = room;
            room.Add(LocalPlayer);
            Queue(c => c.OnJoinedRoom());
        }

        public static void Disconnect()
        {
            // The player leaves the room at once in this stub, while Photon disconnects
            // asynchronously.
            CurrentRoom?.Remove(LocalPlayer);
            CurrentRoom = null;
            IsConnected = false;
            Queue(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        /// <summary>
        /// Loads only locally in this stub; Photon's LoadLevel also makes other clients follow when
        /// AutomaticallySyncScene is set.
        /// </summary>
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        /// <summary>
        /// The rotation and group arguments are ignored in this stub and every copy gets
        /// Quaternion.identity, unlike Photon, which uses the rotation given.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) => Spawn(prefabName, position, LocalPlayer);
        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation) => Spawn(prefabName, position, null);

        static GameObject Spawn(string prefabName, Vector3 position, Player owner)
        {
            var go = UnityEngine.Object.Instantiate(Engine.Prefabs[prefabName], position, Quaternion.identity);
            go.GetComponent<PhotonView>().Owner = owner;
            return go;
        }

        internal static void Queue(Action<MonoBehaviourPunCallbacks> callback)
        {
            if (handler == null)
            {
                var go = new GameObject("PhotonMono");
                UnityEngine.Object.DontDestroyOnLoad(go);
                handler = go.AddComponent<PhotonHandler>();
            }
            queue.Add((Time.frameCount, callback));
        }

        internal static void Dispatch()
        {
            while (queue.Count > 0 && queue[0].frame < Time.frameCount)
            {
                var callback = queue[0].callback;
                queue.RemoveAt(0);
                foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>().Where(c => c.enabled))
                    Engine.Run(() => callback(c));
            }
        }
    }
}
