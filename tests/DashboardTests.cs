using System.Linq;
using PlayerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DashboardTests
{
    /// <summary>
    /// Milliseconds in a day, used to date purchases in the past.
    /// </summary>
    const long Day = TPConstants.DAY_TO_MS;

    [Fact]
    public void DashboardShowsVehiclesGaugesMenusAndSchedulesNotifications()
    {
        App.FirstVehicle(1, "auto");
        var db = App.Db();
        // MOTO goes straight into the database with a purchase date ten days back; the restart
        // makes the dashboard load it next to AUTO.
        db.CreateVehicle(2, "MOTO", 5, Globals.TPDateTimeToMillisecondsNow() - 10 * Day);
        Player.Start();
        Assert.Equal(Scenes.dashboard, Player.Scene);
        string show = Player.Show();
        Assert.Contains("SelecVehiculo/AUTO: [button", show);
        Assert.Contains("SelecVehiculo/MOTO: [button", show);
        Assert.DoesNotContain("PanelTutorial: [button]", show);

        // Notifications for every gauge with a time threshold that falls due later than a minute.
        var due = db.GetTacos(App.Vehicle("MOTO").IDVehicle).Concat(db.GetTacos(App.Vehicle("AUTO").IDVehicle));
        Assert.Equal(due.Where(t => t.ThresholdTime > 0).Select(t => t.IDTaco).OrderBy(i => i), LocalNotification.Scheduled.Keys.OrderBy(i => i));

        // Side menu: opening it covers the screen with PanelInv2; its tutorial item shows the panel.
        App.Do("click Header/Menu");
        Assert.Contains("PanelInv2: [button]", Player.Show());
        App.Do("click MenuHamburguesa/Tutorial");
        Assert.Contains("PanelTutorial: [button]", Player.Show());
        App.Do("click PanelTutorial");
        Assert.DoesNotContain("PanelTutorial: [button]", Player.Show());

        // Vehicle menu opens and closes through PanelInv.
        App.Do("click Header/BotonAutos");
        Assert.Contains("PanelInv: [button]", Player.Show());
        App.Do("click PanelInv");
        Assert.DoesNotContain("PanelInv: [button]", Player.Show());

        // Swipe and tap change vehicle.
        Assert.Contains("NombreAutoActual: \"AUTO\"", Player.Show());
        // A swipe of -400 moves to the next vehicle and 400 moves back; the waits let the slide
        // finish.
        App.Do("swipe -400", "wait 1");
        Assert.Contains("NombreAutoActual: \"MOTO\"", Player.Show());
        Assert.Contains("\"PAGAR SEGURO\"", Player.Show());
        App.Do("swipe 400", "wait 1");
        Assert.Contains("NombreAutoActual: \"AUTO\"", Player.Show());
        App.Do("click SelecVehiculo/MOTO");
        Assert.Contains("NombreAutoActual: \"MOTO\"", Player.Show());

        App.Do("back");
        // Back on the dashboard asks the player to quit.
        Assert.True(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void GaugeFillIsTheLargerOfKmAndTimeProgress()
    {
        App.FirstVehicle(1, "auto");
        var db = App.Db();
        int id = App.Vehicle("AUTO").IDVehicle;
        // Ninety days since purchase and 7500 km. SERVICE reads 0.75 here, as it does in the
        // odometer tests, where only the reading is set to 7500.
        db.UpdateVehicleGaugesPurchaseDate(id, Globals.TPDateTimeToMillisecondsNow() - 90 * Day);
        db.SaveKms(id, 7500);
        Player.Start();

        Assert.Equal(0.75f, Scene.Gauge("SERVICE").GetFillValue(), 2);
        Assert.Equal(1f, Scene.Gauge("LAVADO").GetFillValue(), 2);
        Assert.Equal(0.25f, Scene.Gauge("MATAFUEGO").GetFillValue(), 2);
        // The third Image under the gauge fills toward the value over time, so after three seconds
        // it is within 0.02 of 0.75.
        App.Do("wait 3");
        Assert.Equal(0.75, Scene.Gauge("SERVICE").GetComponentsInChildren<Image>()[2].fillAmount, 0.02);
    }
}
