/*
 * Plugin entry point. On Awake it stores the logger, registers the gate location, adds three
 * console commands and applies all Harmony patches. Each frame it ticks GateNet, SafetyHold and
 * AgarthaLight in that order, and it offers warnings that are logged once per key.
 */
using BepInEx;
using BepInEx.Logging;
using Jotunn.Managers;
using Jotunn.Utils;
using System.Collections.Generic;

namespace Agartha
{
    [BepInPlugin(Guid, "Agartha", Version)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    internal class Plugin : BaseUnityPlugin
    {
        public const string Guid = "raltelin.agartha";
        public const string Version = "1.0.2";

        internal static ManualLogSource Log;

        private void Awake()
        {
            Log = Logger;

            GateLocation.Register();
            CommandManager.Instance.AddConsoleCommand(new WhereCommand());
            CommandManager.Instance.AddConsoleCommand(new TpCommand());
            CommandManager.Instance.AddConsoleCommand(new DebugCommand());

            new HarmonyLib.Harmony(Guid).PatchAll();
        }

        private void Update()
        {
            GateNet.Tick();
            SafetyHold.Tick();
            AgarthaLight.Tick();
        }

        /// <summary>
        /// Keys stay in the set for the life of the process, so a repeated key stays silent even
        /// when its message differs.
        /// </summary>
        private static readonly HashSet<string> Warned = new HashSet<string>();

        /// <summary>Logs a warning only once per key (per session).</summary>
        public static void WarnOnce(string key, string message)
        {
            if (Warned.Add(key))
            {
                Log.LogWarning(message);
            }
        }
    }
}
