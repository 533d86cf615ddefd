// Replacement of the account and backup server that WelneZaServer, ConnectController and Dashboard
// post to. It is reached as an HTTP proxy: each CONNECT tunnel carries HTTPS with a certificate made
// at start for the hosts the scripts name, so each request keeps the path the scripts wrote. It keeps
// accounts and each account's vehicles in memory; every answer comes from what was posted:
// {"Code": 0, "Data": ...} on success, another Code with a Message on failure.
using System.Buffers;
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Connections;

namespace ApiServer
{
    public class Account
    {
        public string Email;
        public string Password;
        public string FacebookId;
        public string ApiKey = Guid.NewGuid().ToString("N");
        public bool Validated;
        public readonly SortedDictionary<long, JsonObject> Vehicles = new SortedDictionary<long, JsonObject>();
    }

    public static class Server
    {
        public const int OK = 0, WRONG_PASSWORD = 1, UNKNOWN_EMAIL = 2, UNKNOWN_KEY = 3, BAD_HASH = 4,
                         UNKNOWN_VEHICLE = 5, EMAIL_TAKEN = 6, BAD_REQUEST = 7, USER_EXISTS = 66;

        static readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        static readonly ConcurrentDictionary<string, Account> hashes = new ConcurrentDictionary<string, Account>();

        static readonly string[] hosts = { "api.welneza.example", "api.service.example", "app.example" };

        /// <summary>The certificate is written to the setting Cert (a PEM file; by default in the temporary
        /// folder): a client trusts the server by trusting that file.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var certificate = Certificate();
            string file = builder.Configuration["Cert"] ?? Path.Combine(Path.GetTempPath(), "welneza-server.pem");
            File.WriteAllText(file, certificate.ExportCertificatePem());
            Console.WriteLine("certificate: " + file);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(listen =>
            {
                listen.Use(next => connection => Tunnel(connection, next));
                listen.UseHttps(certificate);
            }));
            var app = builder.Build();
            app.Run(Handle);
            return app;
        }

        static X509Certificate2 Certificate()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=" + hosts[0], key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            foreach (var host in hosts) names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
        }

        /// <summary>Takes the proxy's CONNECT and answers it; what follows in the tunnel is TLS.</summary>
        static async Task Tunnel(ConnectionContext connection, ConnectionDelegate next)
        {
            var input = connection.Transport.Input;
            while (true)
            {
                var read = await input.ReadAsync();
                string head = Encoding.ASCII.GetString(read.Buffer.ToArray());
                int end = head.IndexOf("\r\n\r\n");
                if (end >= 0)
                {
                    input.AdvanceTo(read.Buffer.GetPosition(end + 4));
                    if (!head.StartsWith("CONNECT ")) return;
                    break;
                }
                input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
                if (read.IsCompleted) return;
            }
            await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
            await next(connection);
        }

        public static int Main(string[] args)
        {
            Build(args).Run();
            return 0;
        }

        static async Task Handle(HttpContext context)
        {
            JsonObject body;
            try { body = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync()) as JsonObject ?? new JsonObject(); }
            catch (JsonException) { body = new JsonObject(); }
            string[] path = context.Request.Path.Value.Substring(1).Split('/');
            JsonObject answer;
            lock (accounts) answer = Answer(context.Request.Method, path, body, KeyOf(context, body));
            Console.WriteLine(context.Request.Method + " " + context.Request.Host + context.Request.Path + " -> " + answer["Code"]);
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(answer.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        static string KeyOf(HttpContext context, JsonObject body)
        {
            string key = context.Request.Headers["ApiKey"];
            return string.IsNullOrEmpty(key) ? (string)body["ApiKey"] : key;
        }

        static JsonObject Result(int code, string message, JsonNode data = null)
        {
            return new JsonObject { ["Code"] = code, ["Message"] = message, ["Data"] = data };
        }

        static JsonObject WithKey(Account account) { return Result(OK, string.Empty, new JsonObject { ["ApiKey"] = account.ApiKey }); }

        static string Str(JsonNode node) { return node == null ? string.Empty : node.ToString(); }

        static JsonObject Answer(string method, string[] path, JsonObject body, string key)
        {
                        switch (path[0])
            {
                case "Signup": return Signup(body);
                case "Login": return Login(body);
                case "FacebookLogin": return FacebookLogin(body);
                case "ResetPassword": return ResetPassword(path.Length > 1 ? Uri.UnescapeDataString(path[1]) : Str(body["Email"]));
                case "ValidateEmail": return ValidateEmail(body);
            }
            Account account = accounts.Values.FirstOrDefault(a => a.ApiKey == key);
            if (string.IsNullOrEmpty(key) || account == null) return Result(UNKNOWN_KEY, "Sesión inválida");
            switch (path[0])
            {
                case "Vehicle": return Vehicle(account, method, path, body);
                case "Maintenance": return Maintenance(account, body["Data"] as JsonObject);
                case "Sync": return Result(OK, string.Empty, AllVehicles(account));
            }
            return Result(BAD_REQUEST, "Dirección desconocida");
        }

        static JsonArray AllVehicles(Account account)
        {
            return new JsonArray(account.Vehicles.Values.Select(v => v.DeepClone()).ToArray());
        }

        static JsonObject Signup(JsonObject body)
        {
            string email = Str(body["Email"]), password = Str(body["Password"]);
            if (email.Length == 0 || password.Length == 0) return Result(BAD_REQUEST, "Faltan el correo o la contraseña");
            if (password != Str(body["ConfirmPassword"])) return Result(BAD_REQUEST, "Las contraseñas no coinciden");
            if (accounts.ContainsKey(email)) return Result(EMAIL_TAKEN, "Ya existe una cuenta con ese correo");
            var account = new Account { Email = email, Password = password };
            accounts[email] = account;
            Mail(account);
            return WithKey(account);
        }

        static JsonObject Login(JsonObject body)
        {
            if (!accounts.TryGetValue(Str(body["Email"]), out var account)) return Result(UNKNOWN_EMAIL, "No existe una cuenta con ese correo");
            if (account.Password == null || account.Password != Str(body["Password"])) return Result(WRONG_PASSWORD, "Contraseña incorrecta");
            return WithKey(account);
        }

        /// <summary>Creates the account on the first login (Code 0); 66 when it already existed.</summary>
        static JsonObject FacebookLogin(JsonObject body)
        {
            string email = Str(body["Email"]);
            if (email.Length == 0) return Result(BAD_REQUEST, "Falta el correo");
            if (accounts.TryGetValue(email, out var existing))
            {
                existing.FacebookId = Str(body["FacebookId"]);
                var answer = WithKey(existing);
                answer["Code"] = USER_EXISTS;
                return answer;
            }
            var account = new Account { Email = email, FacebookId = Str(body["FacebookId"]), Validated = true };
            accounts[email] = account;
            return WithKey(account);
        }

        static JsonObject ResetPassword(string email)
        {
            if (!accounts.TryGetValue(email, out var account)) return Result(UNKNOWN_EMAIL, "No existe una cuenta con ese correo");
            Mail(account);
            return Result(OK, "Te enviamos un correo a " + email + " para elegir una nueva contraseña");
        }

        /// <summary>The hash of a sign-up or reset mail, with the password the account keeps from then on.</summary>
        static JsonObject ValidateEmail(JsonObject body)
        {
            if (!hashes.TryRemove(Str(body["Hash"]), out var account)) return Result(BAD_HASH, "El enlace de activación no es válido");
            if (Str(body["Password"]).Length == 0) return Result(BAD_REQUEST, "Falta la contraseña");
            account.Password = Str(body["Password"]);
            account.Validated = true;
            return WithKey(account);
        }

        static void Mail(Account account)
        {
            string hash = Guid.NewGuid().ToString("N");
            hashes[hash] = account;
            Console.WriteLine("mail to " + account.Email + ": welneza://activate?hash=" + hash);
        }

        /// <summary>Vehicle, Vehicle/{id}, Vehicle/{id}/Remove, Vehicle/{id}/Gauge and Vehicle/{id}/Gauge/{gauge};
        /// GET reads what was stored and DELETE removes it.</summary>
        static JsonObject Vehicle(Account account, string method, string[] path, JsonObject body)
        {
            long id;
            if (path.Length == 1)
            {
                if (method == "GET") return Result(OK, string.Empty, AllVehicles(account));
                if (!long.TryParse(Str(body["Id"]), out id)) return Result(BAD_REQUEST, "Falta el Id del vehículo");
                return StoreVehicle(account, id, body);
            }
            if (!long.TryParse(path[1], out id)) return Result(BAD_REQUEST, "Id de vehículo inválido");
            if (path.Length == 2 && method == "GET")
                return account.Vehicles.TryGetValue(id, out var stored) ? Result(OK, string.Empty, stored.DeepClone()) : Result(UNKNOWN_VEHICLE, "No existe el vehículo " + id);
            if (path.Length == 2 && method != "DELETE") return StoreVehicle(account, id, body);
            if (path.Length == 2 || path[2] == "Remove")
            {
                account.Vehicles.Remove(id);
                return Result(OK, string.Empty);
            }
            if (path[2] == "Gauge")
            {
                if (!account.Vehicles.TryGetValue(id, out var vehicle)) return Result(UNKNOWN_VEHICLE, "No existe el vehículo " + id);
                return StoreGauge(vehicle, body["Data"] as JsonObject);
            }
            return Result(BAD_REQUEST, "Dirección desconocida");
        }

        static JsonObject StoreVehicle(Account account, long id, JsonObject posted)
        {
            var vehicle = (JsonObject)posted.DeepClone();
            vehicle.Remove("ApiKey");
            vehicle["Id"] = id;
            account.Vehicles.TryGetValue(id, out var before);
            // A backup carries no licensing date nor odometer date: those stay as they were.
            if (vehicle["LicensingDate"] == null) vehicle["LicensingDate"] = before?["LicensingDate"]?.DeepClone() ?? Date(0);
            else vehicle["LicensingDate"] = Date(vehicle["LicensingDate"]);
            var odometer = vehicle["Odometer"] as JsonObject ?? new JsonObject();
            vehicle["Odometer"] = odometer;
            var history = odometer["History"] as JsonArray ?? new JsonArray();
            odometer["History"] = history;
            foreach (var item in history.OfType<JsonObject>()) item["Date"] = Date(item["Date"]);
            if (odometer["Date"] != null) odometer["Date"] = Date(odometer["Date"]);
            else odometer["Date"] = history.OfType<JsonObject>().Select(h => h["Date"]?.DeepClone()).FirstOrDefault() ?? Date(0);
            if (odometer["CurrentValue"] == null) odometer["CurrentValue"] = 0;
            var gauges = vehicle["Gauges"] as JsonArray ?? new JsonArray();
            vehicle["Gauges"] = gauges;
            foreach (var gauge in gauges.OfType<JsonObject>())
            {
                var done = gauge["MaintenanceHistory"] as JsonArray ?? new JsonArray();
                gauge["MaintenanceHistory"] = done;
            }
            account.Vehicles[id] = vehicle;
            return Result(OK, string.Empty, new JsonObject { ["Id"] = id });
        }

        static JsonObject StoreGauge(JsonObject vehicle, JsonObject data)
        {
            if (data == null || data["Id"] == null) return Result(BAD_REQUEST, "Falta el medidor");
            var gauges = (JsonArray)vehicle["Gauges"];
            var before = gauges.OfType<JsonObject>().FirstOrDefault(g => Str(g["Id"]) == Str(data["Id"]));
            var gauge = new JsonObject
            {
                ["Id"] = data["Id"].DeepClone(),
                ["Type"] = data["Type"]?["Id"]?.DeepClone(),
                ["Name"] = data["Type"]?["Name"]?.DeepClone(),
                ["Thresholds"] = data["Thresholds"]?.DeepClone() ?? new JsonObject { ["Kilometers"] = 0, ["Time"] = 0 },
                ["MaintenanceHistory"] = before?["MaintenanceHistory"]?.DeepClone() ?? new JsonArray()
            };
            if (before != null) gauges[gauges.IndexOf(before)] = gauge; else gauges.Add(gauge);
            return Result(OK, string.Empty);
        }

        static JsonObject Maintenance(Account account, JsonObject data)
        {
            string gaugeId = Str(data?["gauge"]?["Id"]);
            var gauge = account.Vehicles.Values.SelectMany(v => ((JsonArray)v["Gauges"]).OfType<JsonObject>())
                .FirstOrDefault(g => Str(g["Id"]) == gaugeId);
            if (gauge == null) return Result(UNKNOWN_VEHICLE, "No existe el medidor " + gaugeId);
            ((JsonArray)gauge["MaintenanceHistory"]).Insert(0, new JsonObject { ["Date"] = Date(data["Date"]), ["OdoCounter"] = data["OdoCounter"]?.DeepClone() });
            return Result(OK, string.Empty);
        }

        /// <summary>Dates are given back as the ISO 8601 strings the app reads; numbers are milliseconds.</summary>
        static JsonNode Date(JsonNode date)
        {
            if (date is JsonValue v && v.TryGetValue(out long ms)) return Date(ms);
            return date == null ? Date(0) : JsonValue.Create(date.ToString());
        }

        static JsonNode Date(long ms)
        {
            return JsonValue.Create(DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
        }
    }
}
