/*
 * Checks the rules under the app: time-unit lengths, UTC date conversion, and how the local
 * database handles vehicle deletion and sync flags. Each database test starts from
 * App.NewDataFolder and FillDB, so the vehicle table begins empty.
 */
using System;
using System.Linq;
using Xunit;

public class RuleTests
{
    [Fact]
    public void TimeUnitsUseTheConstantsLengths()
    {
        // Unit type 0 counts days, 1 weeks (2 weeks gives 14 days), 2 months and 3 years.
        Assert.Equal(3 * TPConstants.DAY_TO_MS, Globals.GetMsFromTimeUnitWithType(3, 0));
        Assert.Equal(14 * TPConstants.DAY_TO_MS, Globals.GetMsFromTimeUnitWithType(2, 1));
        Assert.Equal(6 * TPConstants.MONTH_TO_MS, Globals.GetMsFromTimeUnitWithType(6, 2));
        Assert.Equal(2 * TPConstants.YEAR_TO_MS, Globals.GetMsFromTimeUnitWithType(2, 3));
        Globals.SetDebugging(true);
        // With debugging on the factor is 1440, the minutes in a day; with it off the factor is 1.
        Assert.Equal(1440, Globals.CHANGE_DAYS_TO_MINUTES_IF_DEBUGGING());
        Globals.SetDebugging(false);
        Assert.Equal(1, Globals.CHANGE_DAYS_TO_MINUTES_IF_DEBUGGING());
    }

    [Fact]
    public void DatesRoundTripInUtc()
    {
        // Arguments are day, month and year, and the result is midnight UTC of that date.
        long ms = Globals.TPDateTimeToMilliseconds(5, 3, 2021);
        Assert.Equal(new DateTime(2021, 3, 5, 0, 0, 0, DateTimeKind.Utc), Globals.MillisecondsToDateTime(ms));
        Assert.Equal("2021-03-05T00:00:00.000Z", Globals.MillisecondstoISO8601String(ms));
        long now = Globals.TPDateTimeToMillisecondsNow();
        // This holds only if now carries whole milliseconds, since the ISO string keeps three
        // fractional digits.
        Assert.Equal(now, Globals.ISO8601StringToMilliseconds(Globals.MillisecondstoISO8601String(now)));
        // Days past a month's end roll over: February 2021 has 28 days, so 31 February comes out
        // as 3 March.
        Assert.Equal(Globals.TPDateTimeToMilliseconds(3, 3, 2021), Globals.TPDateTimeToMilliseconds(31, 2, 2021));
    }

    [Fact]
    public void DeletingAVehicleKeepsItUnsyncedUntilTheServerHasIt()
    {
        App.NewDataFolder();
        var db = App.Db();
        db.FillDB();
        Assert.Equal(0, db.GetMaxVehicleID());
        db.CreateVehicle(4, "CAMION", 1, 0);
        int id = db.GetMaxVehicleID();
        Assert.Equal(4, db.GetTacos(id).Count());
        db.MakeServiceTaco(id, db.GetTacos(id).First().IDTaco, 100, 5);

        // Deletion hides the vehicle, its gauges, kms and service history, but keeps a row with
        // Deleted set among the unsynced vehicles until DeleteVehicleFromBD removes it.
        db.DeleteVehicle(id);
        Assert.Empty(db.GetVehicles());
        Assert.Empty(db.GetTacos(id));
        Assert.Null(db.LoadKms(id));
        Assert.Null(db.LoadTacoServiceHist(id));
        var deleted = db.GetUnSyncedVehicles().Single();
        Assert.Equal(1, deleted.Deleted);
        db.DeleteVehicleFromBD(id);
        Assert.Empty(db.GetUnSyncedVehicles());
    }

    [Fact]
    public void SyncFlagsMarkCreatedChangedAndSyncedVehicles()
    {
        App.NewDataFolder();
        var db = App.Db();
        db.FillDB();
        db.CreateVehicle(1, "AUTO", 0, 0);
        int id = db.GetMaxVehicleID();
        Assert.Equal(TPConstants.VEHICLE_SYNC_NO_CREATE, db.GetVehicle(id).Synchronized);
        db.SaveKms(id, 500);
        Assert.Equal(TPConstants.VEHICLE_SYNC_NO_CREATE, db.GetVehicle(id).Synchronized);
        // Before this sync a kms change leaves the flag at NO_CREATE; after it the same kind of
        // change yields NO_UPDATE.
        db.SyncVehicle(id);
        Assert.Equal(TPConstants.VEHICLE_SYNC_YES, db.GetVehicle(id).Synchronized);
        db.SaveKms(id, 600);
        Assert.Equal(TPConstants.VEHICLE_SYNC_NO_UPDATE, db.GetVehicle(id).Synchronized);
        db.UnSyncAllVehicles();
        Assert.Equal(TPConstants.VEHICLE_SYNC_NO_CREATE, db.GetVehicle(id).Synchronized);
        Assert.Equal(600, db.GetKms(id));
        // Kms history runs newest first and keeps the starting 0.
        Assert.Equal(new[] { 600, 500, 0 }, db.GetKmsHistory(id).Select(k => k.UpdateValue));
    }
}
