using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agartha.Tests
{
    /// <summary>The example host, as the program runs it: the plugin loads once, each test gets a new world.</summary>
    internal static class World
    {
        /// <summary>What the process's first start printed.</summary>
        public static readonly string FirstStart = Capture(() => Host.Start(42, false));

        public static Vector3 Gate { get; private set; }

        /// <summary>A new world; five seconds pass so the mod's cached lookups follow it.</summary>
        public static string New(int seed = 42, bool client = false)
        {
            _ = FirstStart;
            string log = Capture(() => Host.Start(seed, client));
            ZoneSystem.instance.FindClosestLocation(GateLocation.LocationName, Vector3.zero, out var gate);
            Gate = gate.m_position;
            return log + Run("wait 4");
        }

        /// <summary>Typed lines through the host; what they printed.</summary>
        public static string Run(params string[] lines) => Capture(() => { foreach (string l in lines) Host.Run(l); });

        public static string Capture(Action action)
        {
            TextWriter old = System.Console.Out;
            var sw = new StringWriter();
            System.Console.SetOut(sw);
            try { action(); }
            finally { System.Console.SetOut(old); }
            return sw.ToString();
        }

        public static Vector3 PlayerPos => Player.m_localPlayer.transform.position;

        public static Vector3 Exit => Gate + new Vector3(0f, 0.5f, 4f);

        public static Vector3 ArrivalSpot => Gate + new Vector3(0f, 5000f + new Core.PocketTerrain(42).Height(0f, -20f) + 1f, -20f);

        /// <summary>The loaded pocket's builder.</summary>
        public static PocketBuilder Pocket => UnityEngine.Object.FindObjectsByType<PocketBuilder>(FindObjectsSortMode.None).Single();

        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
            => Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected:F2}, got {actual:F2}");
    }
}
