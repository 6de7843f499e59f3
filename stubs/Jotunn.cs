// Stand-in for Jotunn, the modding library: console commands handed to the game's console, custom
// locations handed to ZoneSystem, and the network-compatibility attribute (an attribute only: the
// version check at connection is Jotunn's own and is not rebuilt).
using System;
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, EveryoneMustHaveMod }
    public enum VersionStrictness { None, Minor }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceMod, VersionStrictness enforceVersion)
        {
            EnforceModOnClients = enforceMod;
            EnforceSameVersion = enforceVersion;
        }

        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }
    }
}

namespace Jotunn.Configs
{
    public class LocationConfig
    {
        public Heightmap.Biome Biome { get; set; }
        public int Quantity { get; set; }
        public bool Priotized { get; set; }
        public bool Unique { get; set; }
        public float ExteriorRadius { get; set; }
        public bool ClearArea { get; set; }
        public bool RandomRotation { get; set; }
        public float MinAltitude { get; set; }
        public float MaxTerrainDelta { get; set; }
        public bool IconPlaced { get; set; }
        public bool IconAlways { get; set; }
    }
}

namespace Jotunn.Entities
{
    public abstract class ConsoleCommand
    {
        public abstract string Name { get; }
        public abstract string Help { get; }
        public virtual bool IsCheat => false;
        public abstract void Run(string[] args);
    }

    public class CustomLocation
    {
        /// <summary>The prefab gets a Location when it has none.</summary>
        public CustomLocation(GameObject exteriorPrefab, bool fixReference, LocationConfig locationConfig)
        {
            Prefab = exteriorPrefab;
            Name = exteriorPrefab.name;
            if (exteriorPrefab.GetComponent<Location>() == null) exteriorPrefab.AddComponent<Location>();
        }

        public GameObject Prefab { get; }
        public string Name { get; }
    }
}

namespace Jotunn.Managers
{
    public class CommandManager
    {
        public static CommandManager Instance { get; } = new CommandManager();

        internal readonly List<ConsoleCommand> Commands = new List<ConsoleCommand>();

        public void AddConsoleCommand(ConsoleCommand cmd) => Commands.Add(cmd);
    }

    public class ZoneManager
    {
        public static ZoneManager Instance { get; } = new ZoneManager();

        public static event Action OnVanillaLocationsAvailable;

        private readonly List<CustomLocation> _locations = new List<CustomLocation>();
        private GameObject _holder;

        /// <summary>A new object kept under an inactive holder that outlives worlds, so nothing in it awakes.</summary>
        public GameObject CreateLocationContainer(string name)
        {
            if (_holder == null)
            {
                _holder = new GameObject("_JotunnLocationContainers");
                _holder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(_holder);
            }
            var container = new GameObject(name);
            container.transform.SetParent(_holder.transform, false);
            return container;
        }

        public void AddCustomLocation(CustomLocation customLocation) => _locations.Add(customLocation);

        /// <summary>Stand-in only: the host's ZNetScene and ZoneSystem exist; raise the event, then hand ZoneSystem every custom location.</summary>
        public static void VanillaLocationsAvailable()
        {
            OnVanillaLocationsAvailable?.Invoke();
            foreach (CustomLocation l in Instance._locations)
                if (!ZoneSystem.instance.m_locations.Exists(z => z.name == l.Name)) ZoneSystem.instance.m_locations.Add((l.Name, l.Prefab));
        }
    }
}
