// The start: plays the engine's part for the game's scripts. Reads taps ("<object> <method> [arguments]") and
// "show <object>" from standard input; settings are environment variables (README.md).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Without GAME_SERVER the score links point at port 5080 on this machine; Build rewrites them and
// builds the scene before the first line is read.
Scene.Build(Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080");
EngineHost.RunUntilIdle();
string line;
// ReadLine gives null at the end of input, which ends the program.
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    // A show command needs exactly one object name, so "show A B" is read as a tap on an object
    // named show.
    bool show = words[0] == "show" && words.Length == 2;
    string objectName = show ? words[1] : words[0];
    GameObject target = Scene.Find(objectName);
    if (target is null)
    {
        Console.WriteLine("no object named " + objectName);
        continue;
    }
    if (show)
    {
        Show(target.transform, "");
        continue;
    }
    // A line with only an object name looks up an empty method name, which no method has, so it is
    // reported as missing.
    string methodName = words.Length > 1 ? words[1] : "";
    string[] arguments = words.Skip(2).ToArray();
    var (component, method) = Tappable(target, methodName, arguments.Length);
    if (method is null)
    {
        Console.WriteLine($"{objectName} has no public method {methodName} taking {arguments.Length} argument(s)");
        continue;
    }
    ParameterInfo[] parameters = method.GetParameters();
    object[] values = new object[parameters.Length];
    try
    {
        for (int i = 0; i < parameters.Length; i++)
        {
            // The last parameter takes the rest of the words, so a name may have spaces.
            string word = i == parameters.Length - 1 ? string.Join(' ', arguments.Skip(i)) : arguments[i];
            Type type = parameters[i].ParameterType;
            // Parameters past the given words take their declared defaults; enum words parse
            // case-insensitively and the rest go through Convert, so "GameManager ShowRewardVideo
            // 2" passes the int 2.
            values[i] = i >= arguments.Length ? parameters[i].DefaultValue
                : type.IsEnum ? Enum.Parse(type, word, true) : Convert.ChangeType(word, type);
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
    {
        Console.WriteLine("bad argument: " + e.Message);
        continue;
    }
    try
    {
        object result = method.Invoke(method.IsStatic ? null : component, values);
        // Only non-void results are printed; a null result prints an empty line.
        if (method.ReturnType != typeof(void)) Console.WriteLine(result);
    }
    catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
    EngineHost.RunUntilIdle();
}

// The object's component with a public method of that name that takes that many arguments.
static (Component, MethodInfo) Tappable(GameObject target, string name, int count)
{
    // The first match in component order, then method order, wins. A method fits when its required
    // parameters are no more than the words and either it has room for every word or its last
    // parameter is a string that takes the rest: three words fit a single string parameter, not a
    // single int.
    foreach (Component component in target.GetComponents<Component>())
        foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (method.Name == name && parameters.Count(p => !p.IsOptional) <= count
                && (count <= parameters.Length || parameters.LastOrDefault()?.ParameterType == typeof(string)))
                return (component, method);
        }
    return (null, null);
}

static void Show(Transform t, string indent)
{
    // Components whose ToString is empty are left out; activeSelf shows the object's own flag, not
    // whether a parent hides it.
    string state = string.Join(", ", t.gameObject.GetComponents<Component>().Select(c => c.ToString()).Where(c => c != ""));
    Console.WriteLine($"{indent}{t.name}{(t.gameObject.activeSelf ? "" : " (inactive)")}{(state == "" ? "" : ": " + state)}");
    foreach (Transform child in t) Show(child, indent + "  ");
}
