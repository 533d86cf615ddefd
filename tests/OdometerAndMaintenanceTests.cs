/*
 * Drives the odometer wheels and the maintenance screen, then checks the database, gauge fills and
 * scheduled notifications. Reading opens the odometer and drags the thousands and hundreds wheels,
 * which start from the stored reading; each test then saves or cancels.
 */
using System.Linq;
using PlayerStandIn;
using UnityEngine;
using Xunit;

public class OdometerAndMaintenanceTests
{
    /// <summary>Wheels read slot k as 10 - k: a drag of +100 takes a digit one down, -100 one up.</summary>
    static void Reading(string thousands, string hundreds)
    {
        App.Do("press CuentaKm/Abrir", "click CuentaKm/Abrir", "drag CuentaKm/Rueda2 " + thousands, "drag CuentaKm/Rueda3 " + hundreds);
    }

    [Fact]
    public void ReadingIsSavedWithHistoryAndRefillsGauges()
    {
        App.FirstVehicle();
        // From 0, +300 turns the thousands wheel three down to 7 and +500 turns the hundreds wheel
        // to 5, giving a reading of 7500.
        Reading("300", "500");
        Assert.Contains("Rueda2: [wheel 7]", Player.Show());
        App.Do("click CuentaKm/Guardar");
        int id = App.Vehicle("MI AUTO").IDVehicle;
        Assert.Equal(7500, App.Db().GetKms(id));
        // History lists the newest reading first, ending with the starting 0.
        Assert.Equal(new[] { 7500, 0 }, App.Db().GetKmsHistory(id).Select(k => k.UpdateValue));
        Assert.Equal(0.75f, Scene.Gauge("SERVICE").GetFillValue(), 2);
        Assert.Contains("Rueda2: [wheel 7 locked]", Player.Show());
    }

    [Fact]
    public void CancelRestoresTheStoredReading()
    {
        App.FirstVehicle();
        // -200 turns the thousands wheel two up, to 2; cancelling and waiting put it back to the
        // saved 0, locked.
        Reading("-200", "0");
        Assert.Contains("Rueda2: [wheel 2]", Player.Show());
        App.Do("click CuentaKm/Cancelar", "wait 2");
        Assert.Contains("Rueda2: [wheel 0 locked]", Player.Show());
        Assert.Equal(0, App.Db().GetKms(App.Vehicle("MI AUTO").IDVehicle));
    }

    [Fact]
    public void MaintenanceRecordsMarkedGaugesAndRefusesLowerReadings()
    {
        App.FirstVehicle();
        int id = App.Vehicle("MI AUTO").IDVehicle;
        // -400 turns the thousands wheel to 4, giving a reading of 4000.
        Reading("-400", "0");
        App.Do("click CuentaKm/Guardar");

        App.Do("click BotonMantenimiento");
        Assert.Contains("Footer/Confirmar: [button off]", Player.Show());
        // VTV and LAVADO are both marked, then LAVADO's third button undoes its mark, so only VTV
        // is recorded.
        Scene.Click(Scene.Gauge("VTV", "ContainerHice").transform.parent);
        Scene.Click(Scene.Gauge("LAVADO", "ContainerHice").transform.parent);
        var undo = Scene.Gauge("LAVADO", "ContainerHice").transform.parent.GetComponentsInChildren<UnityEngine.UI.Button>()[2];
        Scene.Click(undo);
        Assert.Contains("Footer/Confirmar: [button]", Player.Show());
        App.Do("click Footer/Confirmar");

        var service = App.Db().GetTacoServiceHistory().Single();
        var vtv = App.Db().GetTacos(id).Single(t => t.Name == "VTV");
        Assert.Equal(vtv.IDTaco, service.IDTaco);
        Assert.Equal(4000, service.Km);
        Assert.Equal(4000, vtv.LastThresholdKm);
        Assert.Equal(service.Timestamp, vtv.LastThresholdTime);
        Assert.Equal(0, App.Db().GetTacos(id).Single(t => t.Name == "LAVADO").LastThresholdKm);
        // The VTV threshold time equals the service time, so the subtraction is zero and the
        // notification is the full GetMsFromTimeUnitWithType(24, 2) period, in seconds.
        long expected = (Globals.GetMsFromTimeUnitWithType(24, 2) - (service.Timestamp - vtv.LastThresholdTime)) / 1000;
        Assert.Equal(expected, LocalNotification.Scheduled[vtv.IDTaco].seconds);

        // A reading below the last service is refused with the warning.
        Reading("100", "0");
        App.Do("click CuentaKm/Guardar");
        Assert.Contains("Aviso: \"El valor no puede ser menor", Player.Show());
        Assert.Equal(4000, App.Db().GetKms(id));
    }
}
