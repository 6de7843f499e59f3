using UnityEngine;

namespace Agartha;

// The Polar Gate's position is known only to the server's zone system.
// Clients therefore request and apply the server's solved position; once
// found we stop asking, because the world doesn't change while connected.
internal static class GateNet
{
    private const string RequestRpc = "Agartha_GateRequest";
    private const string ReplyRpc = "Agartha_GateReply";

    private static ZRoutedRpc _registeredOn;
    private static bool _answered;
    private static bool _found;
    private static Vector3 _pos;
    private static float _nextRequest;

    public static void Tick()
    {
        ZRoutedRpc rpc = ZRoutedRpc.instance;
        ZNet net = ZNet.instance;
        // Nothing is done until networking exists.
        if (rpc == null || net == null) return;

        if (_registeredOn != rpc)
        {
            _registeredOn = rpc;
            _answered = false;
            _found = false;
            _nextRequest = 0f;
            // The rpc instance is recreated on connect, so registration is per session.
            rpc.Register(RequestRpc, OnRequest);
            rpc.Register<bool, Vector3>(ReplyRpc, OnReply);
        }

        // Stop asking on the server, once a gate was found, or before the retry time.
        if (net.IsServer() || (_answered && _found) || Time.time < _nextRequest) return;
        // Retry quickly until answered, then back off.
        _nextRequest = Time.time + (_answered ? 30f : 2f);

        ZNetPeer server = net.GetServerPeer();
        // With no server peer yet the retry timer is still advanced.
        if (server == null) return;
        rpc.InvokeRoutedRPC(server.m_uid, RequestRpc);
    }

    public static bool TryGet(out Vector3 pos)
    {
        // pos holds the last reply even when false is returned; callers must check the result.
        pos = _pos;
        return _answered && _found;
    }

    private static void OnRequest(long sender)
    {
        // Clients ignore requests, since only the server can solve the location.
        if (ZNet.instance == null || !ZNet.instance.IsServer()) return;
        // Searched from the origin; with Unique and Quantity 1 there is at most one gate.
        bool found = GateLocation.TryFindGateLocal(Vector3.zero, out Vector3 pos);
        ZRoutedRpc.instance.InvokeRoutedRPC(sender, ReplyRpc, found, pos);
    }

    private static void OnReply(long _, bool found, Vector3 pos)
    {
        // Logs only on the first reply or when found changes, not on each repeat.
        bool changed = !_answered || _found != found;
        _answered = true;
        _found = found;
        _pos = pos;
        if (changed) Plugin.Log.LogInfo(found
            ? $"Server says the Polar Gate is at {pos:F0}."
            : "Server says this world has no Polar Gate (will ask again).");
    }
}
