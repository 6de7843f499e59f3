using UnityEngine;

namespace Agartha;

// Keeps the sky eternal day while the local player is inside the pocket, by
// forcing a cloned Clear environment whose night and dusk values are
// copied from its day values.
internal static class AgarthaLight
{
    public const string EnvName = "Agartha";
    private const string BaseEnv = "Clear";
    private static EnvMan _registeredOn;
    private static bool _forcing;

    public static void Tick()
    {
        EnvMan env = EnvMan.instance;
        Player p = Player.m_localPlayer;
        if (env == null) return;
        // EnvMan can be replaced, for example on a new world load; registering per instance
        // appends the clone once to each one.
        if (_registeredOn != env) Register(env);

        bool localInside = p != null && LocalPocket.IsInside(p.transform.position);
        // SetForceEnvironment is called only on a change of state, not every tick.
        if (localInside == _forcing) return;
        _forcing = localInside;
        // Visual only: other players may be elsewhere.
        env.SetForceEnvironment(localInside ? EnvName : "");
    }

    private static void Register(EnvMan env)
    {
        _registeredOn = env;
        // A fresh EnvMan starts unforced, so the next tick forces again if the player is inside.
        _forcing = false;

        EnvSetup baseEnv = env.m_environments.Find(e => e.m_name == BaseEnv);
        if (baseEnv == null)
        {
            Plugin.WarnOnce("env", $"Environment '{BaseEnv}' not found; Agartha keeps the overworld lighting.");
            return;
        }

        // Cloning leaves the shared Clear entry untouched; only the copy is edited.
        EnvSetup day = baseEnv.Clone();
        day.m_name = EnvName;
        day.m_default = false;
        day.m_isWet = false;
        day.m_isFreezing = false;
        day.m_isFreezingAtNight = false;
        day.m_isCold = false;
        day.m_isColdAtNight = false;
        day.m_alwaysDark = false;
        // Atmospherics inherited from Clear's particle-system setup are for
        // the overworld sky; the pocket gets none.
        day.m_psystems = new GameObject[0];
        day.m_windMin = 0f;
        day.m_windMax = 0.05f;
        // EnvSetup carries day/night color sets. Keep both sunny.
        day.m_ambColorNight = day.m_ambColorDay;
        day.m_fogColorNight = day.m_fogColorMorning = day.m_fogColorEvening = day.m_fogColorDay;
        day.m_fogColorSunNight = day.m_fogColorSunMorning = day.m_fogColorSunEvening = day.m_fogColorSunDay;
        day.m_fogDensityNight = day.m_fogDensityMorning = day.m_fogDensityEvening = day.m_fogDensityDay;
        day.m_sunColorNight = day.m_sunColorMorning = day.m_sunColorEvening = day.m_sunColorDay;
        day.m_lightIntensityNight = day.m_lightIntensityDay;
        day.m_aoIntensityNight = day.m_aoIntensityMorning = day.m_aoIntensityEvening = day.m_aoIntensityDay;

        env.AppendEnvironment(day);
        Plugin.Log.LogInfo($"Registered eternal-day environment '{EnvName}'.");
    }
}
