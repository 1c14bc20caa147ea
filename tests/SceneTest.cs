/*
 * Gives each test a clean start and short helpers that drive the scene by object path. Clicks run
 * through Scene.Run, and the checks read active state, Image and Text components, the playing clip
 * and captured console output.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps the scene in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's scene afresh, with PlayerPrefs cleared and its own persistentDataPath.</summary>
public abstract class SceneTest
{
    protected const string Level1 = "Canvas/Game/Scene/Level1(Clone)";
    protected const string Slots = Level1 + "/Bag/Slots/";
    protected const string Tips = "Canvas/Game/Tips/Root/";

    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        // Each test gets a new temporary directory, so files saved under persistentDataPath do not
        // carry over between tests.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // These settings live in statics and outlast a test, so they are reset before the scene is
        // loaded.
        Application.systemLanguage = SystemLanguage.English;
        Application.platform = RuntimePlatform.LinuxPlayer;
        StandInStore.paymentApproved = false;
        Scene.Load();
    }

    protected static void Click(params string[] paths)
    {
        foreach (var path in paths)
            Scene.Run("click " + path);
    }

    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, so a hidden parent hides the child
    /// too.
    /// </summary>
    protected static bool Shown(string path) => Scene.Find(path).gameObject.activeInHierarchy;

    protected static Image Image(string path) => Scene.Find(path).GetComponent<Image>();

    protected static string Text(string path) => Scene.Find(path).GetComponent<Text>().text;

    protected static AudioClip Playing => SoundController.instance.source.clip;

    /// <summary>
    /// Console.Out is restored in finally, so output goes back to normal even when the action
    /// throws.
    /// </summary>
    protected static string Log(Action action)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }
}
