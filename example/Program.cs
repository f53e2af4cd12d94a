/*
 * Runs the game from text input. Main installs the scene builders, loads the splash scene, then
 * passes each line of standard input to Command. Command splits the line into words and Carry maps
 * the first word to Engine calls, lookups of objects by name, or reflection through Set and Value,
 * which turn typed words into member and parameter types. A failing line prints its error and the
 * loop goes on to the next line. PlayerPrefs are saved once, when input ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The host: plays the engine's and the player's part. It starts the game in the splash scene, then
/// reads one command a line from standard input (see README.md) and, at the end, saves PlayerPrefs.
/// </summary>
public static class Host
{
    public static void Main()
    {
        // Install sets the engine's scene builder and resource loader, so it must run before the
        // first LoadScene.
        Scenes.Install();
        Engine.LoadScene("1_SplashScreen");
        string line;
        // ReadLine returns null at end of input, and that ends the session.
        while ((line = Console.ReadLine()) != null)
        {
            // Any exception is reported together with the trimmed line, and the next line is still
            // read. This covers a missing argument, a bad number, an unknown key or a missing
            // object.
            try
            {
                Command(line);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Can't do '" + line.Trim() + "': " + e.Message);
            }
        }
        // Saving happens only after input ends normally, not after each command.
        PlayerPrefs.Save();
    }

    /// <summary>Carries out one command line.</summary>
    public static void Command(string line)
    {
        // Text after the first '#' is dropped. Each word is either a double-quoted run without its
        // quotes or a run of non-space characters. For example, send Score "Set Text" hi # note
        // gives send, Score, Set Text, hi.
        List<string> words = Regex.Matches(line.Split('#')[0], "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        // A blank line or a comment-only line gives no words and does nothing.
        if (words.Count > 0)
            Carry(words[0], words.Skip(1).ToList());
    }

    static void Carry(string command, List<string> args)
    {
        // A missing argument throws from args[i] and is caught in Main. Extra words are ignored.
        switch (command)
        {
            case "wait":
                // Parsing uses the invariant culture, so "0.5" means half a second whatever the
                // machine's locale.
                Engine.Run(float.Parse(args[0], CultureInfo.InvariantCulture));
                break;
            case "tap":
                // The touch lands on the object's world x and y. A step after the press and
                // another after the release let each be seen on its own frame.
                Vector3 point = Find(args[0]).transform.position;
                Engine.Touch(point.x, point.y);
                Engine.Step();
                Engine.Release();
                Engine.Step();
                break;
            case "touch":
                Engine.Touch(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture));
                break;
            case "release":
                Engine.Release();
                break;
            case "key":
                // This overload of Enum.Parse is case-sensitive: "Escape" works and "escape"
                // throws.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[0]));
                Engine.Step();
                break;
            case "send":
                GameObject receiver = Find(args[0]);
                // The third word is converted to the type Engine.ParameterOf reports, or kept as
                // text when that is null.
                if (args.Count > 2)
                    receiver.SendMessage(args[1], Value(Engine.ParameterOf(receiver, args[1]) ?? typeof(string), args[2]));
                else
                    receiver.SendMessage(args[1]);
                break;
            case "enter":
                Engine.BeginContact(Find(args[0]), Find(args[1]));
                break;
            case "exit":
                Engine.EndContact(Find(args[0]), Find(args[1]));
                break;
            case "set":
                Set(args[0], args[1], args[2]);
                break;
            case "activate":
            case "deactivate":
                // One case serves both commands, and the command word picks the state.
                Find(args[0]).SetActive(command == "activate");
                break;
            case "scene":
                Engine.LoadScene(args[0]);
                break;
            case "show":
                // With no argument, every object Engine.Objects gives is shown. With one, the
                // named object and its whole subtree are shown.
                foreach (GameObject go in args.Count > 0 ? Below(Find(args[0])) : Engine.Objects)
                    Show(go);
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    /// <summary>
    /// A null from Engine.Find becomes an error naming the missing object.
    /// </summary>
    static GameObject Find(string name) => Engine.Find(name) ?? throw new ArgumentException("no object named " + name);

    /// <summary>
    /// Depth first in child order: A with children B (which holds C) and D gives A, B, C, D.
    /// </summary>
    static IEnumerable<GameObject> Below(GameObject go) =>
        new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Below(go.transform.GetChild(i).gameObject)));

    static void Show(GameObject go)
    {
        // An object hidden by itself or by an inactive parent prints nothing.
        if (!go.activeInHierarchy)
            return;
        foreach (tk2dTextMesh text in go.GetComponents<tk2dTextMesh>())
            Console.WriteLine(go.name + ": \"" + text.text + "\"");
        foreach (tk2dBaseSprite sprite in go.GetComponents<tk2dBaseSprite>())
        {
            if (sprite.CurrentSprite.name != null)
                Console.WriteLine(go.name + ": [" + sprite.CurrentSprite.name + "]");
        }
    }

    /// <summary>Sets a static member of a game class, else a member of a component of the named object.</summary>
    static void Set(string typeOrName, string member, string value)
    {
        // The name is looked up as a type in the assembly holding GameConstants. If no such type
        // exists, the name is used as an object name.
        Type type = typeof(GameConstants).Assembly.GetType(typeOrName);
        const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        MemberInfo found = type?.GetMember(member, Static).FirstOrDefault();
        object target = null;
        if (found == null)
        {
            // Without flags, GetMember takes public instance and static members. The target is the
            // first component that has any member by that name.
            target = Find(typeOrName).GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMember(member).Length > 0)
                ?? throw new ArgumentException(typeOrName + " has no " + member);
            found = target.GetType().GetMember(member)[0];
        }
        // A member that is neither a field nor a property is left unchanged.
        if (found is FieldInfo field)
            field.SetValue(target, Value(field.FieldType, value));
        else if (found is PropertyInfo property)
            property.SetValue(target, Value(property.PropertyType, value));
    }

    /// <summary>Turns a typed word into the member's or parameter's type: a number, bool or text, or the
    /// named object or its component.</summary>
    static object Value(Type type, string word)
    {
        if (type == typeof(GameObject))
            return Find(word);
        if (typeof(Component).IsAssignableFrom(type))
            return typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(Find(word), null);
        if (type == typeof(string) || type == typeof(object))
            return word;
        // Other types go through Convert.ChangeType with the invariant culture, so "3" becomes an
        // int and "true" a bool.
        return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }
}
