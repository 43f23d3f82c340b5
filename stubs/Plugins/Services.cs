// Stand-ins for the outside services that PluginManager hands on to: the ad network, which prints
// the banner shown or hidden and each interstitial it would show; the app store, which answers
// unpaid (a purchase fails, a restore finds nothing) unless a test's own call marks an item bought;
// and analytics, which prints each event.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AdNetwork
{
    public static bool bannerShown;
    public static int interstitialsShown;

    public static void ToggleBanner(bool show)
    {
        if (show != bannerShown) Console.WriteLine(show ? "ad: banner shown" : "ad: banner hidden");
        bannerShown = show;
    }

    public static void ShowInterstitial(string placement)
    {
        interstitialsShown++;
        Console.WriteLine("ad: interstitial (" + placement + ")");
    }
}

public static class Store
{
    /// <summary>Empty: nothing is paid for. Only a test's own call adds to it.</summary>
    public static readonly HashSet<string> boughtItems = new HashSet<string>();

    public static void Purchase(string item, Action<bool> done)
    {
        bool bought = boughtItems.Contains(item);
        Console.WriteLine("store: purchase " + item + (bought ? " bought" : " failed"));
        done(bought);
    }

    public static void RestorePurchases(Action<string[]> done)
    {
        Console.WriteLine("store: restore found " + boughtItems.Count);
        done(boughtItems.ToArray());
    }
}

public static class Analytics
{
    public static void LogEvent(string name, float value) => Console.WriteLine("analytics: " + name + value);
    public static void LogEvent(string name) => Console.WriteLine("analytics: " + name);
}
