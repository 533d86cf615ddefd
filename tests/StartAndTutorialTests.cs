/*
 * Plays the app's first start through the Player: an empty data folder fills the vehicle and gauge
 * presets and opens the tutorial intro, whose pages, terms checkbox and vehicle form lead on to
 * the dashboard. Scene state is checked by searching the text that Player.Show returns.
 */
using System.Linq;
using PlayerStandIn;
using UnityEngine;
using Xunit;

public class StartAndTutorialTests
{
    [Fact]
    public void FirstStartFillsPresetsAndOpensTutorialLaterStartsOpenDashboard()
    {
        App.NewDataFolder();
        Player.Start();
        Assert.Equal(Scenes.tutorialIntro, Player.Scene);
        var db = App.Db();
        Assert.Equal(6, db.GetVehiclePresets().Count());
        Assert.Equal(27, db.GetTacoPresets().Count());
        Assert.Empty(db.GetVehicles());

        App.Do("click Terminos", "click Comenzar", "click Vehiculos/1", "type Nombre auto", "click Continuar");
        // Once a vehicle exists, a restart skips the tutorial and opens the dashboard.
        Player.Start();
        Assert.Equal(Scenes.dashboard, Player.Scene);
        Assert.Single(App.Db().GetVehicles());
    }

    [Fact]
    public void TutorialIntroPagesFollowTapsAndSwipesAndFinishNeedsTerms()
    {
        App.NewDataFolder();
        Player.Start();
        Assert.Contains("Bullet1: [bullet on]", Player.Show());
        // A zero-length swipe moves forward like a tap, a negative swipe also moves forward, and a
        // positive one goes back; each page change is checked after a wait.
        App.Do("swipe 0", "wait 2");
        Assert.Contains("Bullet2: [bullet on]", Player.Show());
        App.Do("swipe -200", "wait 2");
        Assert.Contains("Bullet3: [bullet on]", Player.Show());
        App.Do("swipe 200", "wait 2");
        Assert.Contains("Bullet2: [bullet on]", Player.Show());

        // Comenzar stays unclickable until the Terminos checkbox is ticked.
        Assert.Equal("not clickable\n", Player.Do("click Comenzar"));
        Assert.Contains("OpenURL: http://www.vehicle-care.example/terms.html", App.Output(() => App.Do("click VerTerminos")));
        App.Do("click Terminos", "click Comenzar");
        Assert.Equal(Scenes.tutorialAltaVehiculo, Player.Scene);
    }

    [Fact]
    public void TutorialVehicleIsCreatedWithItsPresetGauges()
    {
        App.NewDataFolder();
        Player.Start();
        App.Do("click Terminos", "click Comenzar");
        Assert.Contains("Continuar: [button off]", Player.Show());
        App.Do("click Vehiculos/2", "click Colores/3");
        // Picking a type and a colour is not enough, because Continuar also needs a name.
        Assert.Contains("Continuar: [button off]", Player.Show());
        App.Do("type Nombre mi moto", "press FechaCompra/Dia", "drag FechaCompra/Mes 0", "click Continuar");

        Assert.Equal(Scenes.dashboard, Player.Scene);
        // Typed names are stored in upper case.
        var vehicle = App.Vehicle("MI MOTO");
        Assert.Equal(2, vehicle.IDVehicleImage);
        Assert.Equal(3, vehicle.IDColor);
        var gauges = App.Db().GetTacos(vehicle.IDVehicle).Select(t => t.Name).OrderBy(n => n);
        Assert.Equal(App.Db().GetTacoPresetsFromVehicleType(2).Select(p => p.Name).OrderBy(n => n), gauges);
        // Every preset gauge starts its time threshold at the vehicle's purchase date.
        Assert.All(App.Db().GetTacos(vehicle.IDVehicle), t => Assert.Equal(vehicle.PurchaseDate, t.LastThresholdTime));
        Assert.Contains("PanelTutorial: [button]", Player.Show());
        App.Do("click PanelTutorial", "click SelecVehiculo/MI MOTO");
        string show = Player.Show();
        Assert.Contains("NombreAutoActual: \"MI MOTO\"", show);
        Assert.Contains("\"PAGAR SEGURO\"", show);
    }

    [Fact]
    public void HandHintSpinsTheDayWheelUntilItIsPressed()
    {
        App.NewDataFolder();
        Player.Start();
        App.Do("click Terminos", "click Comenzar");
        // Picks the one line of Player.Show that describes the day wheel, so its shown value can
        // be compared over time.
        string Day() { return Player.Show().Split('\n').Single(l => l.Contains("FechaCompra/Dia:")); }
        string before = Day();
        App.Do("wait 3");
        // Left untouched, the hand hint turns the wheel within three seconds; once the wheel is
        // pressed it stays put.
        Assert.NotEqual(before, Day());
        App.Do("press FechaCompra/Dia", "wait 1");
        string pressed = Day();
        App.Do("wait 4");
        Assert.Equal(pressed, Day());
    }
}
