using System;
using System.IO;
using System.Linq;
using PlayerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the player as its commands do, on a data folder of the test's own.</summary>
static class App
{
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "welneza-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        Globals.SetDebugging(false);
        LocalNotification.CancelAllNotifications();
        return dir;
    }

    /// <summary>A first start on a new data folder, through the tutorial to the dashboard.</summary>
    public static void FirstVehicle(int type = 1, string name = "mi auto")
    {
        NewDataFolder();
        Player.Start();
        Do("click Terminos", "click Comenzar", "click Vehiculos/" + type, "type Nombre " + name, "press FechaCompra/Dia", "click Continuar");
        Assert.Equal(Scenes.dashboard, Player.Scene);
        // On the first start no vehicle is chosen yet: the user picks it in the vehicles row.
        Do("click SelecVehiculo/" + name.ToUpper());
    }

    public static void Do(params string[] lines)
    {
        foreach (var line in lines) Assert.Equal(string.Empty, Player.Do(line));
    }

    public static string Id(string path) { return Player.Find(path).id.ToString(); }

    public static DataService Db() { return new DataService("welneza.sqlite"); }

    public static Vehicles Vehicle(string name) { return Db().GetVehicles().Single(v => v.Name == name); }
}

static class Scene
{
    public static T[] All<T>() where T : class
    {
        return PlayerLoop.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
    }

    /// <summary>A dashboard gauge (or, under ContainerHice, a maintenance gauge) by its name.</summary>
    public static Tacometro Gauge(string name, string container = "Tacos")
    {
        return All<Tacometro>().First(t => t.GetName() == name && t.transform.parent.name != "Scroll" && Under(t.gameObject, container));
    }

    static bool Under(GameObject g, string name)
    {
        for (var t = g.transform; t != null; t = t.parent) if (t.gameObject.name == name) return true;
        return false;
    }

    public static void Click(Component c) { App.Do("click #" + c.gameObject.id); }

    public static GameObject AddVehicleSlot()
    {
        var slot = All<AgregarAuto>().FirstOrDefault(a => a.enabled);
        return slot == null ? null : slot.gameObject;
    }
}
