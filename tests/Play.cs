using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, on fresh prefs, and drives it with the host's commands.</summary>
static class Play
{
    static Play() => Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "parking-tests-playerprefs.txt"));

    /// <summary>A fresh app start with these saved prefs (int or string values), one second in.</summary>
    public static GameManager Start(bool touch = true, int memory = 1024, params (string key, object value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs)
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetString(key, (string)value);
        Input.Clear();
        Input.touchSupported = touch;
        Input.acceleration = Vector3.zero;
        SystemInfo.systemMemorySize = memory;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameManager.playingTutorial = false;
        Store.boughtItems.Clear();
        AdNetwork.interstitialsShown = 0;
        EtceteraAndroid.openAlertButtons = null;
        Engine.LoadScene(Scene.Build);
        Do("wait 1");
        return GameManager.manager;
    }

    public static GameManager Start(params (string key, object value)[] prefs) => Start(true, 1024, prefs);

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Command(command);
    }

    /// <summary>From the main menu: the chapter's slide, the level, then the parking-spot preview waited out.</summary>
    public static void Level(int chapter, int level)
    {
        Do("click GameManager ParkButtonClicked parkButton", "wait 0.6");
        for (int i = 1; i < chapter; i++) Do("click GameManager RightArrowButtonClicked rightArrow", "wait 0.6");
        Do("click GameManager LoadLevel C" + chapter + "L" + level, "wait 4");
    }

    /// <summary>Puts the current vehicle in the current level's first spot, as the host's physics would.</summary>
    public static void Park(string vehicle = "Coupe", float ahead = 20) =>
        Do("move " + vehicle + " 0 0 " + (ahead - Obj(vehicle).transform.position.z), "wait 0.2");

    public static GameObject Obj(string name) => Engine.Find(name);
    public static T Get<T>(string name) where T : class => Engine.Find(name).GetComponent<T>();
    public static string Text(string name) => Get<UILabel>(name).text;
    public static string Sprite(string name) => Get<UISprite>(name).spriteName;
    public static bool Shown(string name) => Obj(name).activeInHierarchy && Obj(name).GetComponents<UIWidget>().All(w => w.enabled);
    public static GameManager.GameScreens GameScreen => GameManager.manager.currentGameScreen;

    /// <summary>What the stand-ins print while the commands run.</summary>
    public static string Output(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { Do(commands); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
