/*
 * Puts each test on a fresh game. Start resets the static fields of the game and engine assemblies
 * and writes the prefs and the price catalogue to temp files. It passes those files, the ad
 * network, the platform and a new device id through environment variables, then builds the scene.
 * StartServer and Post set up the score server and other players' scores, and Get finds a
 * component by object name. All of this shares Console, environment variables and statics across
 * the process, so the assembly attribute turns off parallel test runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, on a fresh engine, fresh statics and a fresh PlayerPrefs file.</summary>
public static class TestGame
{
    /// <summary>
    /// Holds each mutable static field's value as it was right after its class constructor ran; it
    /// is filled on the first Start only.
    /// </summary>
    static Dictionary<FieldInfo, object> initial;

    public static void Start(string prefs = "", string server = "http://127.0.0.1:1", string ads = "Applovin", string platform = "LinuxPlayer", string[] catalogue = null)
    {
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            foreach (Assembly assembly in new[] { typeof(Modules).Assembly, typeof(EngineHost).Assembly })
                foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                {
                    // Running the class constructor first makes the snapshot hold the values set
                    // by static initializers.
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    // Constants and readonly fields are neither snapshot nor reset.
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral && !field.IsInitOnly) initial[field] = field.GetValue(null);
                }
        }
        // Statics back to their first values; collections start empty again.
        foreach (var (field, value) in initial)
            field.SetValue(null, value is IEnumerable && !(value is string) ? Activator.CreateInstance(value.GetType()) : value);
        // The prefs text, for example "Coins=5" or several name=value lines separated by \n,
        // becomes the file that GAME_PREFS points to.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, prefs);
        Environment.SetEnvironmentVariable("GAME_PREFS", path);
        Environment.SetEnvironmentVariable("GAME_ADS", ads);
        Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
        // A new device id on each start keeps this run's score records apart from earlier posts to
        // the same server.
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "device-" + Guid.NewGuid());
        // Cleared so that only a test that sets it afterwards has a gallery picture.
        Environment.SetEnvironmentVariable("GAME_GALLERY_FILE", null);
        // By default every product is priced, so that no product button asks again and again for its price.
        string prices = Path.GetTempFileName();
        File.WriteAllLines(prices, catalogue ?? new[] { "com.game.coins1000;$1", "com.game.coins5000;$4", "com.game.coins20000;$9", "com.game.removeads;$2", "com.game.special;$5" });
        Environment.SetEnvironmentVariable("GAME_CATALOGUE", prices);
        Scene.Build(server);
        // Lets startup work settle and then advances one second, so tests begin after the first
        // frames.
        EngineHost.RunUntilIdle(0.2);
        EngineHost.Frame(1);
    }

    /// <summary>The score server stand-in on a free loopback port.</summary>
    public static WebApplication StartServer(out string url)
    {
        // Binding port 0 lets the system pick a free port, and the listener is stopped so the
        // score server can bind to that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return ScoreServer.Start(url);
    }

    /// <summary>Another device's score, posted as the game posts it.</summary>
    public static void Post(string url, string device, string name, int score, int indexAvatar)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["idDevice"] = device, ["name"] = name, ["score"] = score.ToString(), ["weapon"] = "1", ["indexAvatar"] = indexAvatar.ToString(),
        });
        // Every post must be answered "Done", so a rejected score fails the test at once.
        Assert.Equal("Done", new HttpClient().PostAsync(url + "/PostScore.php", form).Result.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// Finds the object by name in the scene and returns its component of type T.
    /// </summary>
    public static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();
}
