/*
 * Works through the vehicle and gauge screens from a dashboard that App.FirstVehicle prepares with
 * one vehicle named MI AUTO: adding, editing and deleting vehicles, and adding and deleting
 * gauges. Actions go through App.Do as text commands, and results are checked both in the database
 * and in the text of Player.Show. Wheel drags move in steps, so a drag of 100 turns a wheel one
 * place and a drag of 200 turns it two, as the year assertions show.
 */
using System.Linq;
using PlayerStandIn;
using UnityEngine;
using Xunit;

public class VehicleAndGaugeTests
{
    [Fact]
    public void AddVehicleWithTypeColourNameAndDateGetsItsPresetGauges()
    {
        App.FirstVehicle();
        // The add slot exists only while there is room for another vehicle.
        App.Do("click #" + Scene.AddVehicleSlot().id);
        Assert.Equal(Scenes.autoAlta, Player.Scene);
        Assert.Contains("Footer/Guardar: [button off]", Player.Show());
        // Two Derecha presses move the vehicle image from 1 to 3, and dragging the year wheel by
        // 100 sets the purchase year one back.
        App.Do("click Derecha", "click Derecha", "click Colores/2", "type Nombre bici", "drag FechaInscripcion/Anio 100");
        App.Do("click Footer/Guardar");

        Assert.Equal(Scenes.dashboard, Player.Scene);
        var bici = App.Vehicle("BICI");
        Assert.Equal(3, bici.IDVehicleImage);
        Assert.Equal(2, bici.IDColor);
        Assert.Equal(System.DateTime.Now.Year - 1, Globals.MillisecondsToDateTime(bici.PurchaseDate).Year);
        // Image 3 brings exactly these three preset gauges, compared in name order.
        Assert.Equal(new[] { "AIRE NEUMATICOS", "FRENOS", "LAVADO" }, App.Db().GetTacos(bici.IDVehicle).Select(t => t.Name).OrderBy(n => n));
        Assert.Contains("NombreAutoActual: \"BICI\"", Player.Show());
    }

    [Fact]
    public void NoMoreThanFiveVehicles()
    {
        App.FirstVehicle();
        var db = App.Db();
        // With MI AUTO these make four vehicles, so the add slot remains, while a fifth removes
        // it; Player.Start rebuilds the scene after each direct database change.
        for (int i = 0; i < 3; i++) db.CreateVehicle(1, "AUTO" + i, 0, 0);
        Player.Start();
        Assert.NotNull(Scene.AddVehicleSlot());
        db.CreateVehicle(1, "AUTO3", 0, 0);
        Player.Start();
        Assert.Null(Scene.AddVehicleSlot());
    }

    [Fact]
    public void EditVehicleUpdatesItAndItsGaugesDateLockedOnceServiced()
    {
        App.FirstVehicle();
        int id = App.Vehicle("MI AUTO").IDVehicle;
        App.Do("click Editar");
        string show = Player.Show();
        Assert.Contains("Nombre: [input \"MI AUTO\"]", show);
        // Edit mode hides the image arrows and fills the name and date wheels from the stored
        // vehicle.
        Assert.DoesNotContain("Flechas", show);
        var date = Globals.MillisecondsToDateTime(App.Db().GetVehicle(id).PurchaseDate);
        Assert.Contains("Dia: [wheel " + date.Day + "]", show);
        Assert.Contains("Anio: [wheel " + date.Year + "]", show);

        App.Do("type Nombre familiar", "drag FechaInscripcion/Anio 200", "click Footer/Guardar");
        var vehicle = App.Db().GetVehicle(id);
        Assert.Equal("FAMILIAR", vehicle.Name);
        Assert.Equal(date.Year - 2, Globals.MillisecondsToDateTime(vehicle.PurchaseDate).Year);
        // Changing the purchase date moves every gauge's time start along with it.
        Assert.All(App.Db().GetTacos(id), t => Assert.Equal(vehicle.PurchaseDate, t.LastThresholdTime));

        // Once any gauge has a service record, the year wheel shows as locked and refuses to
        // scroll.
        App.Db().MakeServiceTaco(id, App.Db().GetTacos(id).First().IDTaco, 0, vehicle.PurchaseDate);
        App.Do("click Editar");
        Assert.Contains("Anio: [wheel " + (date.Year - 2) + " locked]", Player.Show());
        Assert.Equal("does not scroll\n", Player.Do("drag FechaInscripcion/Anio 100"));

        // The first years of the wheel show and keep their own year.
        App.Db().UpdateVehicle(id, 1, "FAMILIAR", 0, Globals.TPDateTimeToMilliseconds(10, 5, 1971));
        App.Do("click Volver", "click Editar");
        Assert.Contains("Anio: [wheel 1971 locked]", Player.Show());
        // Saving the unchanged form keeps the 1971 purchase year.
        App.Do("click Footer/Guardar");
        Assert.Equal(1971, Globals.MillisecondsToDateTime(App.Db().GetVehicle(id).PurchaseDate).Year);
    }

    [Fact]
    public void DeleteVehicleAfterConfirmationOnlyWithMoreThanOne()
    {
        App.FirstVehicle();
        // Deletion is disabled while only one vehicle exists.
        Assert.Contains("Eliminar: [button off]", Player.Show());
        App.Db().CreateVehicle(4, "CAMION", 0, 0);
        // The vehicle added directly in the database appears only after a restart.
        Player.Start();
        App.Do("click SelecVehiculo/CAMION", "click OpcionesAuto/Eliminar");
        Assert.Contains("PanelAreYouSure/Confirmar: [button]", Player.Show());
        App.Do("click PanelAreYouSure/Cancelar");
        Assert.DoesNotContain("PanelAreYouSure/Confirmar", Player.Show());
        Assert.Equal(2, App.Db().GetVehicles().Count());

        // Confirming deletes the selected vehicle, CAMION, and leaves MI AUTO.
        App.Do("click OpcionesAuto/Eliminar", "click PanelAreYouSure/Confirmar");
        Assert.Equal("MI AUTO", App.Db().GetVehicles().Single().Name);
        Assert.DoesNotContain("SelecVehiculo/CAMION", Player.Show());
    }

    [Fact]
    public void AddGaugeWithImageNameAndThresholds()
    {
        App.FirstVehicle();
        Scene.Click(Scene.All<TacometroNew>().First());
        Assert.Equal(Scenes.tacoAlta, Player.Scene);
        // A new gauge form starts with Rueda3 at 1 and the unit at DIAS.
        Assert.Contains("Rueda3: [wheel 1]", Player.Show());
        Assert.Contains("Unidad: [wheel DIAS]", Player.Show());
        // Two Derecha presses choose image 3; the wheel drags set 5000 km and 6 time units, and
        // the unit drag of 200 moves DIAS two places to type 2, which is months.
        App.Do("click Derecha", "click Derecha", "type Nombre filtro de aire",
               "drag UmbralKm/Rueda2 500", "drag UmbralKm/Rueda3 100",
               "drag UmbralTiempo/Rueda0 100", "drag UmbralTiempo/Rueda1 -100", "drag UmbralTiempo/Unidad 200");
        App.Do("click Footer/Guardar");

        Assert.Equal(Scenes.dashboard, Player.Scene);
        var gauge = App.Db().GetTacos(App.Vehicle("MI AUTO").IDVehicle).Single(t => t.Name == "FILTRO DE AIRE");
        Assert.Equal(3, gauge.IDTacoImage);
        Assert.Equal(5000, gauge.ThresholdKm);
        Assert.Equal(6, gauge.ThresholdTime);
        Assert.Equal(2, gauge.ThresholdTimeUnitType);
        Assert.Contains("\"FILTRO DE AIRE\"", Player.Show());
    }

    [Fact]
    public void GaugeOptionsDeleteAfterConfirmationAndBack()
    {
        App.FirstVehicle();
        int id = App.Vehicle("MI AUTO").IDVehicle;
        var vtv = App.Db().GetTacos(id).Single(t => t.Name == "VTV");
        Scene.Click(Scene.Gauge("VTV"));
        Assert.Equal(Scenes.tacoOptions, Player.Scene);
        App.Do("click Volver");
        Assert.Equal(Scenes.dashboard, Player.Scene);

        Scene.Click(Scene.Gauge("VTV"));
        // Deleting a gauge also needs confirmation, and it drops the gauge's scheduled local
        // notification, which is keyed by the gauge ID.
        App.Do("click Eliminar");
        Assert.Contains("PanelAreYouSure/Confirmar: [button]", Player.Show());
        App.Do("click PanelAreYouSure/Confirmar");
        Assert.Equal(Scenes.dashboard, Player.Scene);
        Assert.DoesNotContain(App.Db().GetTacos(id), t => t.Name == "VTV");
        Assert.False(LocalNotification.Scheduled.ContainsKey(vtv.IDTaco));
        Assert.DoesNotContain("\"VTV\"", Player.Show());
    }
}
