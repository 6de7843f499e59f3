// Stand-in for the game's networking (global namespace): ZNet with its peers, routed RPCs, network
// views with their ZDOs, and ZNetScene's prefab table. A multiplayer client's server is a peer in the
// same process that runs the same mod: a routed call reaches the handler registered under its name on
// the next frame, with ZNet.instance standing for the target peer while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZNetPeer
{
    public long m_uid;
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;

    internal long m_uid;
    internal bool m_isServer;
    internal ZNetPeer m_serverPeer;

    public bool IsServer() => m_isServer;
    public ZNetPeer GetServerPeer() => m_serverPeer;
    public bool LocalPlayerIsAdminOrHost() => m_isServer;

    private void Update()
    {
        if (instance == this) ZRoutedRpc.instance?.Deliver();
    }
}

public class ZRoutedRpc
{
    public static ZRoutedRpc instance;

    internal readonly Dictionary<long, ZNet> m_peers = new Dictionary<long, ZNet>();
    private readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();
    private List<(long target, long sender, string method, object[] args)> _queue = new List<(long, long, string, object[])>();

    public void Register(string name, Action<long> f) => _handlers[name] = f;
    public void Register<T1, T2>(string name, Action<long, T1, T2> f) => _handlers[name] = f;

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
        => _queue.Add((targetPeerID, ZNet.instance.m_uid, methodName, parameters));

    /// <summary>Runs the calls made before this frame, each on its target peer.</summary>
    internal void Deliver()
    {
        var due = _queue;
        _queue = new List<(long, long, string, object[])>();
        foreach (var call in due)
        {
            if (!_handlers.TryGetValue(call.method, out Delegate handler) || !m_peers.TryGetValue(call.target, out ZNet peer)) continue;
            ZNet local = ZNet.instance;
            ZNet.instance = peer;
            try { handler.DynamicInvoke(new object[] { call.sender }.Concat(call.args).ToArray()); }
            finally { ZNet.instance = local; }
        }
    }
}

public class ZDO
{
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    internal long m_owner;

    public bool GetBool(string name, bool defaultValue = false) => _values.TryGetValue(name, out object v) ? (bool)v : defaultValue;
    public void Set(string name, bool value) => _values[name] = value;
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;

    /// <summary>A new instance gets a new ZDO, owned by the local peer.</summary>
    private void Awake() => m_zdo = new ZDO { m_owner = ZNet.instance != null ? ZNet.instance.m_uid : 0 };

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_zdo != null && ZNet.instance != null && m_zdo.m_owner == ZNet.instance.m_uid;
    public void SetLocalScale(Vector3 scale) => transform.localScale = scale;

    internal void SetZDO(ZDO zdo) => m_zdo = zdo;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();
    public List<GameObject> m_nonNetViewPrefabs = new List<GameObject>();

    public GameObject GetPrefab(string name) => m_prefabs.Concat(m_nonNetViewPrefabs).FirstOrDefault(p => p != null && p.name == name);
}
