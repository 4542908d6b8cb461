using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, on a fresh engine, fresh statics and a fresh PlayerPrefs file.</summary>
public static class TestGame
{
    static Dictionary<FieldInfo, object> initial;

    public static void Start(string prefs = "", string server = "http://127.0.0.1:1", string ads = "Applovin", string platform = "LinuxPlayer")
    {
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            foreach (Assembly assembly in new[] { typeof(Modules).Assembly, typeof(EngineHost).Assembly })
                foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral && !field.IsInitOnly) initial[field] = field.GetValue(null);
                }
        }
        // Statics back to their first values; collections start empty again.
        foreach (var (field, value) in initial)
            field.SetValue(null, value is IEnumerable && !(value is string) ? Activator.CreateInstance(value.GetType()) : value);
        string path = Path.GetTempFileName();
        File.WriteAllText(path, prefs);
        Environment.SetEnvironmentVariable("GAME_PREFS", path);
        Environment.SetEnvironmentVariable("GAME_ADS", ads);
        Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "device-" + Guid.NewGuid());
        Scene.Build(server);
        EngineHost.RunUntilIdle(0.3);
    }

    public static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();
}
