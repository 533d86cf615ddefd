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

    /// <summary>What the program printed while the action ran.</summary>
    public static string Output(Action action)
    {
        var output = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { action(); }
        finally { Console.SetOut(output); }
        return captured.ToString();
    }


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

/// <summary>The server replacement, started once on a free loopback port and reached as a proxy.</summary>
static class Remote
{
    static readonly string certificate = Path.Combine(Path.GetTempPath(), "welneza-tests", Guid.NewGuid().ToString("N") + ".pem");
    static readonly string url = Start();
    static int next;

    static string Start()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(certificate));
        var app = ApiServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Cert", certificate });
        app.StartAsync().Wait();
        // Kestrel names the address https, but a proxy is first spoken to in plain HTTP.
        return "http://" + new Uri(app.Urls.First()).Authority;
    }

    /// <summary>The app reaches the server through it as a proxy, trusting its certificate.</summary>
    public static void Use()
    {
        Environment.SetEnvironmentVariable("http_proxy", url);
        Environment.SetEnvironmentVariable("SSL_CERT_FILE", certificate);
    }

    public static string NewEmail() { return "user" + (++next) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@mail.example"; }

    /// <summary>What the server keeps for the account the app is logged in with.</summary>
    public static System.Collections.Generic.List<object> Vehicles()
    {
        var server = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>();
        var response = new WWW("https://api.welneza.example/Sync", System.Text.Encoding.UTF8.GetBytes("{\"ApiKey\":\"" + server.GetToken() + "\"}"), null);
        while (!response.isDone) System.Threading.Thread.Sleep(10);
        var answer = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(response.text);
        Assert.Equal(0L, answer["Code"]);
        return (System.Collections.Generic.List<object>)answer["Data"];
    }

    /// <summary>Runs an action and gives back the activation hash the server printed meanwhile.</summary>
    public static string MailedHash(Action action)
    {
        string line = App.Output(action).Split('\n').LastOrDefault(l => l.Contains("hash="));
        return line == null ? null : line.Substring(line.IndexOf("hash=") + 5).Trim();
    }

    public static string Register(string email, string password = "secreto")
    {
        return MailedHash(() => App.Do("click Header/Cuenta", "click PanelLogin/Registrarme", "type PanelRegistro/Email " + email,
            "type PanelRegistro/Password " + password, "type PanelRegistro/Confirmar " + password, "click PanelRegistro/Registrarme"));
    }

    public static void Login(string email, string password)
    {
        App.Do("click Header/Cuenta", "type PanelLogin/Email " + email, "type PanelLogin/Password " + password, "click PanelLogin/Conectar");
    }
}
