/*
 * Loads every SceneInfo under Resources/Data/Levels into a dictionary keyed by Level when Zenject
 * initializes it, then shows levels through the injected GameSceneManager and logs each entry to
 * Firebase Analytics.
 */
using Firebase.Analytics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class LevelManager : IInitializable
{
    [Inject]
    GameSceneManager gsm;
    public int nowlevel;
    Dictionary<int,SceneInfo> Levels;
    public void LoadLevel(int i)
    {
        nowlevel = i;
        gsm.ShowScene(Levels[i]);
        gsm.ShowGamePanel();
        Debug.Log("进入关卡" + nowlevel);
        FirebaseAnalytics.LogEvent("进入关卡", "关卡", $"第{nowlevel}关");
    }
    int maxLevelCount=30;
    public void NextLevel()
    {
        // NextLevel does nothing once level 30 is reached.
        if (nowlevel < maxLevelCount)
        {
            Debug.Log(123);
            LoadLevel(nowlevel+1);
        }
    }
    public void Initialize()
    {
        Levels = Resources.LoadAll<SceneInfo>("Data/Levels").ToDictionary(n=>n.Level,n=>n);
    }
}
