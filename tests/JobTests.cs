/*
 * Tests for the gate location, the cheat console commands, the two doors, client lookup of the
 * gate from the server, and the debug state file. Each test after the first start gets a fresh
 * world from World.New, and most type commands with devcommands enabled.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Jotunn.Managers;
using UnityEngine;
using Xunit;
using static Agartha.Tests.World;

namespace Agartha.Tests
{
    public class StartTests
    {
        [Fact]
        public void PluginRegistersTheGateOnceAndTheWorldPlacesIt()
        {
            // FirstStart is captured once per process, so the location is registered exactly once
            // however many worlds follow.
            Assert.Single(Regex.Matches(FirstStart, "Registered location 'Agartha_PolarGate'."));
            Assert.Contains("ZoneSystem: placed Agartha_PolarGate at", FirstStart);
            New();
            // Running the vanilla-locations hook and PlaceLocations again on a new world prints
            // neither a registration nor a placement.
            string again = Capture(() => { ZoneManager.VanillaLocationsAvailable(); ZoneSystem.instance.PlaceLocations(); });
            Assert.DoesNotContain("Registered location", again);
            Assert.DoesNotContain("placed", again);
        }

        [Fact]
        public void AnotherSeedPlacesTheGateElsewhere()
        {
            New();
            Vector3 gate42 = Gate;
            New(7);
            Assert.NotEqual(gate42, Gate);
            // The gate sits at ZoneSystem.SurfaceHeight whichever seed places it.
            Assert.Equal(ZoneSystem.SurfaceHeight, Gate.y);
        }

        [Fact]
        public void CommandsAreCheats()
        {
            New();
            // Without devcommands the command is refused as a cheat. Once enabled, it prints the
            // gate.
            Assert.Contains("'agartha_where' is a cheat", Run("agartha_where"));
            Assert.Contains("agartha_where: Polar Gate at", Run("devcommands", "agartha_where"));
        }

        [Fact]
        public void WhereGivesTheGateAndTheDistanceFromThePlayer()
        {
            New();
            Run("devcommands", "goto 100 30 200");
            // The expected line is built from the same PlayerPos and Gate values, both formatted
            // with F0.
            string expected = $"agartha_where: Polar Gate at {Gate:F0} ({Vector3.Distance(PlayerPos, Gate):F0} m away)";
            Assert.Equal(expected, Run("agartha_where").Trim());
        }

        [Fact]
        public void TpGoesToTheGateExitOrTheArrivalAndOtherwisePrintsUsage()
        {
            New();
            string usage = Run("devcommands", "agartha_tp", "agartha_tp x");
            // Both the bare command and an unknown argument print the usage, hence two matches.
            Assert.Equal(2, Regex.Matches(usage, "agartha_tp gate\\|inside - teleport").Count);
            Run("agartha_tp gate");
            Near(Exit, PlayerPos);
            Run("agartha_tp inside");
            Near(ArrivalSpot, PlayerPos);
        }

        [Fact]
        public void DescendDoorTakesThePlayerIntoThePocket()
        {
            New();
            Run("devcommands", "agartha_tp gate");
            string used = Run("use");
            // Using the door prints its hover text, with the $KEY_Use token left unreplaced.
            Assert.Contains("Descend into Agartha\n[<color=yellow><b>$KEY_Use</b></color>] Descend", used);
            Near(ArrivalSpot, PlayerPos);
        }

        [Fact]
        public void AscendDoorTakesThePlayerBackToTheGate()
        {
            New();
            // The two-second wait lets the pocket and its Ascend door load before "use".
            Run("devcommands", "agartha_tp inside", "wait 2");
            Assert.StartsWith("Ascend\n", Run("use"));
            Near(Exit, PlayerPos);
        }

        [Fact]
        public void GateIsARingOfStrippedRocksWithTheDescendDoor()
        {
            New();
            Run("devcommands", "agartha_tp gate");
            // Exactly one Location exists in the scene. Its m_noBuild flag is false.
            Location location = Object.FindObjectsByType<Location>(FindObjectsSortMode.None).Single();
            Assert.False(location.m_noBuild);
            Transform gate = location.transform.Find("Gate");
            // Rocks are the Gate children whose lower-cased names start with "rock".
            var rocks = Enumerable.Range(0, gate.childCount).Select(gate.GetChild).Where(t => t.name.ToLowerInvariant().StartsWith("rock")).ToList();
            Assert.Equal(10, rocks.Count);
            foreach (Transform rock in rocks)
            {
                // Each rock has no behaviours and no rigidbodies anywhere beneath it, and sits 9 m
                // from the gate on the XZ plane, to 3 decimals.
                Assert.Empty(rock.GetComponentsInChildren<MonoBehaviour>(true));
                Assert.Empty(rock.GetComponentsInChildren<Rigidbody>(true));
                Vector3 d = rock.position - Gate;
                Assert.Equal(9f, new Vector2(d.x, d.z).magnitude, 3);
            }
            Assert.Equal(DoorKind.Descend, gate.GetComponentInChildren<Doorway>().Kind);
        }

        [Fact]
        public void ClientAsksTheServerForTheGateAndUsesTheAnswer()
        {
            // A client world asks the server for the gate. The log joins the startup output with
            // the where output.
            string log = New(42, client: true) + Run("devcommands", "agartha_where");
            Assert.False(ZNet.instance.IsServer());
            Assert.Contains($"Server says the Polar Gate is at {Gate:F0}.", log);
            Assert.Contains($"Polar Gate at {Gate:F0}", log);
            Run("agartha_tp inside");
            Near(ArrivalSpot, PlayerPos);
        }

        [Fact]
        public void DebugWritesTheStateFileAndPrintsItsFirstLine()
        {
            New();
            Run("devcommands", "agartha_tp inside", "wait 2");
            // The command is run twice, and its printed output holds the player line and the file
            // path.
            string printed = Run("agartha_debug", "agartha_debug");
            string path = Path.Combine(BepInEx.Paths.BepInExRootPath, "agartha_debug.txt");
            Assert.Contains("player " + PlayerPos.ToString("F1") + " inside=True", printed);
            Assert.Contains("agartha_debug: written to " + path, printed);
            string[] file = File.ReadAllLines(path);
            // The file has five lines. Index 1 holds the gate and seed, 2 the environment, 3 the
            // ground and material, and 4 the life state.
            Assert.Equal(5, file.Length);
            Assert.StartsWith($"gate {Gate:F1} seed 42", file[1]);
            Assert.StartsWith("env 'Agartha'", file[2]);
            Assert.EndsWith("ground=True material='Agartha_Terrain'", file[3]);
            // "[1-9]" needs a nonzero leading digit, so at least one grass renderer must exist.
            Assert.Matches("life flag=True shamballa=True grassRenderers=[1-9]", file[4]);
        }
    }
}
