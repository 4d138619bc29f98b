// Stand-in for the maker's SDK (ads, analytics, in-app purchase, remote config, channel). No ad,
// analytics or billing service is reached: ads play to their end, events print, billing is unpaid.
using System;
using System.Collections.Generic;
using TJ.DevKit;
using UnityEngine;

namespace TJ.DevKit
{
    public enum EventType { 发放奖励, 不发奖励, 没有广告, 结束 }

    /// <summary>The callbacks of one call, by event.</summary>
    public class CallbackInfo
    {
        public readonly Dictionary<EventType, Delegate> handlers = new Dictionary<EventType, Delegate>();
        public void Add(EventType type, Action action) { handlers[type] = action; }
        public void Add(EventType type, Action<List<TJIap.Param>> action) { handlers[type] = action; }
    }
}

public static class TJApp
{
    /// <summary>The environment variable TJ_CHANNEL, "" when unset.</summary>
    public static string channel { get { return Environment.GetEnvironmentVariable("TJ_CHANNEL") ?? ""; } }
}

public static class TJCfg
{
    public static bool adOpen = true;
    public static void WaitForData(Action callback) { callback(); }
}

public static class TJAds
{
    public enum Place { 左下 }

    public class Param
    {
        public CallbackInfo cbi = new CallbackInfo();
        public bool extraAd = true;
        public Place place;
    }

    public static bool RewardReady() { return true; }

    /// <summary>Plays the rewarded ad to its end, so the reward is handed out.</summary>
    public static void ShowReward(Param param)
    {
        Debug.Log("TJAds.ShowReward");
        if (param.cbi.handlers.TryGetValue(EventType.发放奖励, out var reward)) ((Action)reward)();
    }

    public static void ShowNormal(Param param) { Debug.Log("TJAds.ShowNormal"); }
    public static void ShowBanner(Param param) { Debug.Log("TJAds.ShowBanner " + param.place); }
    public static void RemoveBanner() { Debug.Log("TJAds.RemoveBanner"); }
}

public static class TJGsa
{
    public class Param { public string id; }
    public static void Event(Param param) { Debug.Log("TJGsa.Event " + param.id); }
}

/// <summary>Billing, unpaid: only purchases that a test's own call puts in unconsumed come back.</summary>
public static class TJIap
{
    public class Product { public string name; }

    public class Param
    {
        public Product product = new Product();
        public CallbackInfo cbi = new CallbackInfo();
    }

    public static readonly List<Param> unconsumed = new List<Param>();

    public static void QueryAll(Param param)
    {
        if (param.cbi.handlers.TryGetValue(EventType.结束, out var done)) ((Action<List<Param>>)done)(new List<Param>(unconsumed));
    }

    public static void Consume(Param param) { unconsumed.Remove(param); }
}
