/*
 * Integration tests that drive the host with typed console lines and read what it printed. They
 * cover the eternal-day environment forced inside the pocket and the safety hold that keeps a
 * player in place until pocket ground has loaded. Each test starts a fresh world through World.New
 * before typing commands.
 */
using UnityEngine;
using Xunit;
using static Agartha.Tests.World;

namespace Agartha.Tests
{
    public class DayAndHoldTests
    {
        [Fact]
        public void EternalDayIsForcedInsideThePocketAndReleasedOutside()
        {
            New();
            // The vanilla "Clear" environment is fetched first for contrast. Its day and night
            // light differ and it has particle systems, whereas the pocket's environment must
            // match day to night and have none.
            EnvSetup clear = EnvMan.instance.m_environments.Find(e => e.m_name == "Clear");
            Run("devcommands", "agartha_tp inside", "wait 2");
            EnvSetup day = EnvMan.instance.GetCurrentEnvironment();
            Assert.Equal(AgarthaLight.EnvName, day.m_name);
            Assert.Equal(day.m_ambColorDay, day.m_ambColorNight);
            Assert.Equal(day.m_lightIntensityDay, day.m_lightIntensityNight);
            Assert.Empty(day.m_psystems);
            Assert.NotEqual(clear.m_lightIntensityDay, clear.m_lightIntensityNight);
            Assert.NotEmpty(clear.m_psystems);
            Run("agartha_tp gate", "wait 1");
            // Going back to the gate restores the vanilla environment.
            Assert.Equal("Clear", EnvMan.instance.GetCurrentEnvironment().m_name);
        }

        [Fact]
        public void EachNewEnvManGetsTheEnvironmentOnce()
        {
            string log = New() + Run("wait 1");
            Assert.Contains("Registered eternal-day environment 'Agartha'.", log);
            // Exactly one match shows that repeated worlds never add the environment twice to the
            // same EnvMan.
            Assert.Single(EnvMan.instance.m_environments, e => e.m_name == AgarthaLight.EnvName);
        }

        [Fact]
        public void HoldKeepsThePlayerUntilTheGroundLoadsThenReleases()
        {
            New();
            string log = Run("devcommands", "agartha_tp inside");
            // The hold message formats ArrivalSpot with F0, so only whole metres are compared.
            Assert.Contains($"Safety hold: Agartha ground not loaded yet, holding player at {ArrivalSpot:F0}.", log);
            Assert.Contains("Safety hold released: ground at", log);
            Near(ArrivalSpot, PlayerPos);
        }

        [Fact]
        public void ReleaseSnapsDownOnlyWhenMoreThanOneMetreAboveTheGround()
        {
            New();
            Vector3 high = ArrivalSpot + new Vector3(0f, 30f, 0f);
            Run("devcommands", $"goto {high.x} {high.y} {high.z}");
            // ArrivalSpot is 1 m above the terrain, so landing 0.5 m below it means the snap from
            // 30 m up left the player half a metre above ground.
            Near(ArrivalSpot - new Vector3(0f, 0.5f, 0f), PlayerPos);
        }

        [Fact]
        public void HoldGivesUpAfterTwentySecondsAndPutsThePlayerAtTheGateExit()
        {
            New();
            // 140 m east at height 5040 is inside the 150 m pocket radius, but ground there is not
            // loaded. The player stays held through 18 seconds and is moved to the gate exit only
            // after the 20 s limit.
            Vector3 east = Gate + new Vector3(140f, 5040f, 0f);
            string log = Run("devcommands", $"goto {east.x} {east.y} {east.z}", "wait 18");
            Assert.Contains("Safety hold: Agartha ground not loaded yet", log);
            Near(east, PlayerPos);
            log = Run("wait 4");
            Assert.Contains($"Safety hold timed out after 20s at {east:F0}.", log);
            Near(Exit, PlayerPos);
        }

        [Fact]
        public void WithNoKnownGateTheHoldGivesUpOnceAndLetsThePlayerMove()
        {
            // Reading FirstStart makes sure the plugin's one-time start has run before the vanilla
            // world is built by hand.
            _ = FirstStart;
            // A world made without the location: no gate, so no pocket origin is known.
            VanillaWorld.Build(42, false);
            Jotunn.Managers.ZoneManager.VanillaLocationsAvailable();
            // Without a gate there is no pocket origin. The hold times out once, and afterwards a
            // further goto prints no hold message and the player stays where sent.
            Run("wait 5", "devcommands", "goto 0 4500 0");
            string log = Run("wait 21");
            Assert.Contains("Safety hold timed out after 20s at (0, 4500, 0).", log);
            log = Run("goto 10 4500 0", "wait 2");
            Assert.DoesNotContain("Safety hold:", log);
            Near(new Vector3(10f, 4500f, 0f), PlayerPos);
        }

        [Fact]
        public void PocketVolumeIsARadius150CylinderFrom300mBelowItsOrigin()
        {
            New();
            Vector3 origin = Gate + new Vector3(0f, 5000f, 0f);
            // Horizontally, 149 m is inside and 151 m is outside.
            Assert.True(LocalPocket.IsInside(origin + new Vector3(149f, 0f, 0f)));
            Assert.False(LocalPocket.IsInside(origin + new Vector3(0f, 0f, 151f)));
            // Below the origin, 299 m down is inside and 301 m down is outside.
            Assert.True(LocalPocket.IsInside(origin + new Vector3(0f, -299f, 0f)));
            Assert.False(LocalPocket.IsInside(origin + new Vector3(0f, -301f, 0f)));
            // 3000 m above the origin still counts as inside.
            Assert.True(LocalPocket.IsInside(origin + new Vector3(0f, 3000f, 0f)));
        }
    }
}
