/*
 * Drives WelneZaServer against the Remote server and checks what the server stores: gauge create
 * and update, maintenance records, a full backup and a gauge resend, then raw GET, PUT and DELETE
 * calls. The helpers read the server's single stored vehicle as parsed JSON dictionaries and
 * lists, in which numbers come back as long. Each request runs as a coroutine, so a wait separates
 * it from the asserts that read its result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ServerCallTests
{
    /// <summary>
    /// Single throws unless the server holds exactly one vehicle.
    /// </summary>
    static Dictionary<string, object> Stored() { return (Dictionary<string, object>)Remote.Vehicles().Single(); }

    static List<object> Gauges() { return (List<object>)Stored()["Gauges"]; }

    static Dictionary<string, object> Gauge(long id)
    {
        return Gauges().Cast<Dictionary<string, object>>().Single(g => (long)g["Id"] == id);
    }

    [Fact]
    public void WelneZaServerCallsReachTheServerAndAreAnswered()
    {
        Remote.Use();
        App.FirstVehicle();
        Remote.Register(Remote.NewEmail());
        var server = GameObject.FindGameObjectWithTag("Dashboard").GetComponent<WelneZaServer>();
        int id = App.Vehicle("MI AUTO").IDVehicle;
        // Unit type 2 gives one month in milliseconds.
        long month = Globals.GetMsFromTimeUnitWithType(1, 2);

        server.SendGaugeCreate(id, 99, "NUEVO", 500, month, 3);
        App.Do("wait 0.5");
        Assert.Equal("NUEVO", Gauge(99)["Name"]);
        server.SendGaugeUpdate(id, 99, "CAMBIADO", 800, month, 3);
        // The maintenance date is sent as milliseconds and is expected back as the ISO string for
        // midnight UTC.
        server.SendMaintenance(99, 700, Globals.TPDateTimeToMilliseconds(1, 2, 2026));
        App.Do("wait 0.5");
        Assert.Equal("CAMBIADO", Gauge(99)["Name"]);
        Assert.Equal(800L, ((Dictionary<string, object>)Gauge(99)["Thresholds"])["Kilometers"]);
        var service = (Dictionary<string, object>)((List<object>)Gauge(99)["MaintenanceHistory"]).Single();
        Assert.Equal(700L, service["OdoCounter"]);
        Assert.Equal("2026-02-01T00:00:00.000Z", service["Date"]);

        App.Db().MakeServiceTaco(id, App.Db().GetTacos(id).First().IDTaco, 50, Globals.TPDateTimeToMilliseconds(3, 3, 2026));
        // A local service marks the vehicle NO_UPDATE, and the backup below must bring it back to
        // YES.
        Assert.Equal(TPConstants.VEHICLE_SYNC_NO_UPDATE, App.Db().GetVehicle(id).Synchronized);
        var backups = server.BackupAllData();
        App.Do("wait 0.5");
        // Every backup request must be answered with Code 0.
        Assert.All(backups, w => Assert.Contains("\"Code\":0", w.text));
        Assert.Equal(TPConstants.VEHICLE_SYNC_YES, App.Db().GetVehicle(id).Synchronized);
        Assert.Equal(7, Gauges().Count);
        var done = Gauges().Cast<Dictionary<string, object>>().Select(g => (List<object>)g["MaintenanceHistory"]).Single(h => h.Count == 1);
        Assert.Equal("2026-03-03T00:00:00.000Z", ((Dictionary<string, object>)done[0])["Date"]);
        // After the resend, the server's gauge names must match the local gauge names exactly.
        server.SendAllVehicleGauges(id);
        App.Do("wait 0.5");
        Assert.Equal(App.Db().GetTacos(id).Select(t => t.Name).OrderBy(n => n), Gauges().Cast<Dictionary<string, object>>().Select(g => (string)g["Name"]).OrderBy(n => n));

        var answers = new List<string>();
        // Records each answer in order and prefixes failures with "error", so a failure cannot
        // pass the later Code 0 checks.
        System.Action<bool, string> keep = (error, data) => answers.Add(error ? "error " + data : data);
        string url = "https://api.welneza.example/Vehicle/" + id;
        server.StartCoroutine(server.GET(url, keep));
        App.Do("wait 0.5");
        server.StartCoroutine(server.PUT(url, "{\"Name\":\"PUESTO\",\"Gauges\":[]}", keep));
        App.Do("wait 0.5");
        // The byte overload of PUT is checked through the name it leaves on the server.
        server.StartCoroutine(server.PUT(url, Encoding.UTF8.GetBytes("{\"Name\":\"OTRA VEZ\"}"), keep));
        App.Do("wait 0.5");
        Assert.Equal("OTRA VEZ", Stored()["Name"]);
        server.StartCoroutine(server.DELETE(url, keep));
        App.Do("wait 0.5");
        Assert.Empty(Remote.Vehicles());
        Assert.Equal(4, answers.Count);
        Assert.Contains("\"Name\":\"MI AUTO\"", answers[0]);
        Assert.All(answers.Take(3), a => Assert.StartsWith("{\"Code\":0", a));
        // DELETE answers with an empty body.
        Assert.Equal(string.Empty, answers[3]);
    }
}
