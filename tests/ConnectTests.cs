/*
 * Runs the account flows end to end against the loopback server replacement: registering, logging
 * in by email or Facebook, password recovery, activation links, syncing and disconnecting.
 * Remote.Use sets http_proxy and SSL_CERT_FILE. Web.Client reads both on every request and builds
 * a new HttpClient when either has changed, so a test can swap the proxy partway through. Results
 * are checked in three places: the screen dump from Player.Show, PlayerPrefs and the local
 * database, and the server's copy fetched with Remote.Vehicles. Fixed waits run frames so that
 * background sync requests have answered before anything is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerStandIn;
using UnityEngine;
using Xunit;

public class ConnectTests
{
    /// <summary>
    /// Single fails the test unless exactly one line of the screen dump holds the error panel's
    /// message.
    /// </summary>
    static string ErrorMessage()
    {
        return Player.Show().Split('\n').Single(l => l.Contains("PanelError/Mensaje:"));
    }

    [Fact]
    public void RegisterLogOutThenLogInOnAFreshFolderBringsTheVehiclesBack()
    {
        Remote.Use();
        App.FirstVehicle(1, "mi auto");
        // The reading is saved before registering, so the later login on a fresh folder can only
        // get 1234 from the server.
        App.Db().SaveKms(App.Vehicle("MI AUTO").IDVehicle, 1234);
        string email = Remote.NewEmail();
        Remote.Register(email);
        Assert.Equal(Scenes.dashboard, Player.Scene);
        Assert.Equal((int)SyncType.EMAIL, PlayerPrefs.GetInt(TPConstants.KEY_LOGGED_IN));
        // The wait lets the vehicle upload reach the server before its copy is read.
        App.Do("wait 1");
        Assert.Equal("MI AUTO", ((Dictionary<string, object>)Remote.Vehicles().Single())["Name"]);

        // A second tutorial on a new data folder leaves only a local OTRO vehicle, so MI AUTO can
        // only come back from the server.
        App.FirstVehicle(4, "otro");
        Remote.Login(email, "mala");
        Assert.Contains("Contraseña incorrecta", ErrorMessage());
        App.Do("click PanelError/Aceptar");
        Assert.Equal(Scenes.dashboard, Player.Scene);

        Remote.Login(email, "secreto");
        Assert.Equal(Scenes.dashboard, Player.Scene);
        // The right password replaces the local vehicles with the server's: OTRO is gone, and MI
        // AUTO returns with its reading and seven gauges.
        var vehicle = App.Db().GetVehicles().Single();
        Assert.Equal("MI AUTO", vehicle.Name);
        Assert.Equal(1234, App.Db().GetKms(vehicle.IDVehicle));
        Assert.Equal(7, App.Db().GetTacos(vehicle.IDVehicle).Count());
        Assert.Contains("SelecVehiculo/MI AUTO", Player.Show());

        // A stored vehicle missing a field, or with a colour that isn't a number, leaves the local data as it was.
        var server = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>();
        foreach (string broken in new[] { "{\"Name\":\"ROTO\"}", "{\"Name\":\"ROTO\",\"Color\":\"rojo\",\"Type\":1}" })
        {
            // The app's own PUT coroutine stores the broken record on the server through the
            // proxy, and the half-second wait lets that request finish.
            server.StartCoroutine(server.PUT("https://api.welneza.example/Vehicle/0", broken, (error, data) => { }));
            App.Do("wait 0.5");
            Remote.Login(email, "secreto");
            Assert.Contains("Error parsing vehicle!", ErrorMessage());
            App.Do("click PanelError/Aceptar");
            Assert.Equal(7, App.Db().GetTacos(App.Db().GetVehicles().Single(v => v.Name == "MI AUTO").IDVehicle).Count());
        }
    }

    [Fact]
    public void RegisterWithATakenEmailAndForgottenPasswordShowTheirMessages()
    {
        Remote.Use();
        App.FirstVehicle();
        string email = Remote.NewEmail();
        Remote.Register(email);
        // Disconnects the new account so that the same email can be registered a second time.
        App.Do("click Menu", "click MenuHamburguesa/Conectar");

        Remote.Register(email);
        Assert.Contains("Ya existe una cuenta", ErrorMessage());
        App.Do("click PanelError/Aceptar");

        // Olvide is tried three times: with no email, with one the server doesn't know, and with
        // the registered one, and each attempt shows its own message.
        App.Do("click Header/Cuenta", "click PanelLogin/Olvide");
        Assert.Contains("Ingrese el correo electronico", ErrorMessage());
        App.Do("click PanelError/Aceptar", "click Header/Cuenta", "type PanelLogin/Email nadie@mail.example", "click PanelLogin/Olvide");
        Assert.Contains("No existe una cuenta", ErrorMessage());
        App.Do("click PanelError/Aceptar", "click Header/Cuenta", "type PanelLogin/Email " + email);
        // MailedHash picks up the hash the server prints while the click runs; a non-empty hash
        // shows that the recovery mail went out.
        string hash = Remote.MailedHash(() => App.Do("click PanelLogin/Olvide"));
        Assert.Contains("Te enviamos un correo", ErrorMessage());
        Assert.NotEmpty(hash);
    }

    [Fact]
    public void UnreachableServerShowsTheErrorInsteadOfFailing()
    {
        App.FirstVehicle();
        // Binding port 0 makes the system pick a free loopback port. Stopping the listener means
        // no server is expected to answer there, so the proxy connection fails.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        Remote.Login("a@mail.example", "x");
        // The pattern only requires a non-empty quoted message, because the text comes from the
        // network exception.
        Assert.Matches("Mensaje: \".+\"", ErrorMessage());
        Assert.Equal(0, PlayerPrefs.GetInt(TPConstants.KEY_LOGGED_IN));
        // Points the app back at the server for later tests, because environment variables persist
        // across tests.
        Remote.Use();
    }

    [Fact]
    public void FacebookLoginCreatesTheAccountThenBringsItBack()
    {
        Remote.Use();
        App.FirstVehicle();
        // Before FACEBOOK_PROFILE is set, the Facebook login fails and shows its error.
        App.Do("click Header/Cuenta", "click PanelLogin/Facebook");
        Assert.Contains("Error al conectar con Facebook.", ErrorMessage());

        string email = Remote.NewEmail();
        Environment.SetEnvironmentVariable("FACEBOOK_PROFILE",
            "{\"id\":\"77\",\"email\":\"" + email + "\",\"first_name\":\"Ana\",\"last_name\":\"Diaz\",\"gender\":\"female\",\"age_range\":{\"min\":21}}");
        try
        {
            App.Do("click PanelError/Aceptar", "click Header/Cuenta", "click PanelLogin/Facebook");
            Assert.Equal(Scenes.dashboard, Player.Scene);
            Assert.Equal((int)SyncType.FB, PlayerPrefs.GetInt(TPConstants.KEY_LOGGED_IN));
            // The stored profile joins its fields with '#': email, id 77, age_range.min 21, a 0,
            // first name, last name, and gender female written as F.
            Assert.Equal(email + "#77#21#0#Ana#Diaz#F", PlayerPrefs.GetString(TPConstants.KEY_FACEBOOK_DATA));
            App.Do("wait 1");
            Assert.Single(Remote.Vehicles());

            // The account exists now: a login on a fresh folder brings its vehicle back.
            App.FirstVehicle(4, "otro");
            // The same profile on a fresh folder now finds the account, so the server's MI AUTO
            // replaces the local OTRO.
            App.Do("click Header/Cuenta", "click PanelLogin/Facebook");
            Assert.Equal("MI AUTO", App.Db().GetVehicles().Single().Name);
        }
        finally { Environment.SetEnvironmentVariable("FACEBOOK_PROFILE", null); }
    }

    [Fact]
    public void LaunchUriWithHashActivatesTheAccountAndLogsIn()
    {
        Remote.Use();
        App.FirstVehicle();
        string hash = Remote.Register(Remote.NewEmail());
        App.Do("click Menu", "click MenuHamburguesa/Conectar");

        // A launch URI with an unknown hash keeps the app on the connect scene and shows an error.
        Player.Start("welneza://activate?hash=wrong");
        Assert.Equal(Scenes.connect, Player.Scene);
        Assert.Contains("El enlace de activación no es válido", ErrorMessage());

        // The hash printed at registration activates the account: after the wait the app is logged
        // in, the stored hash is gone and a token is held.
        Player.Start("welneza://activate?hash=" + hash);
        App.Do("wait 1");
        Assert.Equal(Scenes.dashboard, Player.Scene);
        Assert.Equal((int)SyncType.EMAIL, PlayerPrefs.GetInt(TPConstants.KEY_LOGGED_IN));
        Assert.False(PlayerPrefs.HasKey(TPConstants.KEY_LOG_HASH));
        Assert.NotEqual(string.Empty, GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>().GetToken());
    }

    [Fact]
    public void ChangedAndDeletedVehiclesReachTheServerAndAStoredLoginSyncsAtStart()
    {
        Remote.Use();
        App.FirstVehicle();
        Remote.Register(Remote.NewEmail());
        // Adds a second vehicle through the free slot and waits for the upload; the server's names
        // are sorted, so their order doesn't matter.
        App.Do("click #" + Scene.AddVehicleSlot().id, "type Nombre camion", "click Footer/Guardar", "wait 1");
        Assert.Equal(new[] { "CAMION", "MI AUTO" }, Remote.Vehicles().Select(v => ((Dictionary<string, object>)v)["Name"]).OrderBy(n => n));
        Assert.All(App.Db().GetVehicles(), v => Assert.Equal(TPConstants.VEHICLE_SYNC_YES, v.Synchronized));

        // Deleting the vehicle on show (CAMION here) leaves only MI AUTO on the server, and no
        // local vehicle is left waiting to sync.
        App.Do("click OpcionesAuto/Eliminar", "click PanelAreYouSure/Confirmar", "wait 1");
        Assert.Equal("MI AUTO", ((Dictionary<string, object>)Remote.Vehicles().Single())["Name"]);
        Assert.Empty(App.Db().GetUnSyncedVehicles());

        // Marking VTV as done and confirming sends the service to the server as one entry in that
        // gauge's history.
        App.Do("click BotonMantenimiento");
        Scene.Click(Scene.Gauge("VTV", "ContainerHice").transform.parent);
        App.Do("click Footer/Confirmar", "wait 1");
        var vtv = ((List<object>)((Dictionary<string, object>)Remote.Vehicles().Single())["Gauges"]).Cast<Dictionary<string, object>>().Single(g => (string)g["Name"] == "VTV");
        Assert.Single((List<object>)vtv["MaintenanceHistory"]);

        int id = App.Vehicle("MI AUTO").IDVehicle;
        // The reading is written straight to the database and the app restarts; the stored login
        // syncs at start, sends 4321 and marks the vehicle synced.
        App.Db().SaveKms(id, 4321);
        Player.Start();
        App.Do("wait 1");
        var odometer = (Dictionary<string, object>)((Dictionary<string, object>)Remote.Vehicles().Single())["Odometer"];
        // MiniJSON returns whole numbers as long, hence 4321L.
        Assert.Equal(4321L, odometer["CurrentValue"]);
        Assert.Equal(TPConstants.VEHICLE_SYNC_YES, App.Db().GetVehicle(id).Synchronized);
    }

    [Fact]
    public void DisconnectFromTheSideMenu()
    {
        Remote.Use();
        App.FirstVehicle();
        Remote.Register(Remote.NewEmail());
        // While logged in, the side menu item reads Desconectar; clicking it logs out, clears the
        // token and marks every vehicle VEHICLE_SYNC_NO_CREATE.
        Assert.Contains("MenuHamburguesa/Conectar: [button] \"Desconectar\"", Player.Show());
        App.Do("click Menu", "click MenuHamburguesa/Conectar");
        Assert.Contains("MenuHamburguesa/Conectar: [button] \"Conectar\"", Player.Show());
        Assert.Equal(0, PlayerPrefs.GetInt(TPConstants.KEY_LOGGED_IN));
        Assert.Equal(string.Empty, GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>().GetToken());
        Assert.All(App.Db().GetVehicles(), v => Assert.Equal(TPConstants.VEHICLE_SYNC_NO_CREATE, v.Synchronized));
        // Once logged out, the same item opens the connect scene.
        App.Do("click MenuHamburguesa/Conectar");
        Assert.Equal(Scenes.connect, Player.Scene);
    }
}
