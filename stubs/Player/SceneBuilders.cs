// Stand-in for the Unity player's scenes (the scene files are not written): for each build index,
// just the objects that scene's scripts look up, derived from their tags, component types, child
// order and indices, object names and public fields. Sprites are blank; templates that scripts
// Instantiate are made here and kept out of the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerStandIn
{
    public static class SceneBuilders
    {
        static readonly string[] VehicleImages = { "veh_auto", "veh_moto", "veh_bici", "veh_camion", "veh_barco", "veh_avion" };
        static readonly Color32[] VehicleColors =
        {
            new Color32(77, 181, 200, 255), new Color32(7, 118, 239, 255), new Color32(36, 147, 52, 255),
            new Color32(255, 122, 0, 255), new Color32(160, 56, 160, 255), new Color32(188, 0, 16, 255)
        };

        public static void Build(int index)
        {
            switch (index)
            {
                case Scenes.splash: Splash(); break;
                case Scenes.dashboard: Dashboard(); break;
                case Scenes.tacoOptions: GaugeOptions(); break;
                case Scenes.tacoAlta: NewGauge(); break;
                case Scenes.autoAlta: NewVehicle(); break;
                case Scenes.tutorialIntro: TutorialIntro(); break;
                case Scenes.tutorialAltaVehiculo: TutorialVehicle(); break;
                case Scenes.connect: Connect(); break;
                default: throw new ArgumentException("no scene " + index);
            }
        }

        // ---------- helpers ----------

        static GameObject Go(string name, GameObject parent = null, string tag = null, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            if (tag != null) go.tag = tag;
            if (parent != null) go.transform.SetParent(parent.transform);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        static Image Img(GameObject go, string sprite = null, bool enabled = true)
        {
            var image = go.AddComponent<Image>();
            if (sprite != null) image.sprite = new Sprite { name = sprite };
            image.enabled = enabled;
            return image;
        }

        static Text Label(GameObject parent, string text, bool enabled = true, string name = "Texto")
        {
            var t = Go(name, parent).AddComponent<Text>();
            t.text = text;
            t.enabled = enabled;
            return t;
        }

        static GameObject Btn(GameObject parent, string name, string label = null, bool interactable = true, string tag = null, bool visible = true, float x = 0, float y = 0)
        {
            var go = Go(name, parent, tag, x, y);
            Img(go, null, visible);
            go.AddComponent<Button>().interactable = interactable;
            if (label != null) Label(go, label, visible);
            return go;
        }

        static InputField Input(GameObject parent, string name)
        {
            var go = Go(name, parent);
            Img(go);
            return go.AddComponent<InputField>();
        }

        static void Decor(GameObject parent, int count)
        {
            for (int i = 0; i < count; i++) Img(Go("Decor", parent));
        }

        /// <summary>
        /// In Unity, AnimationClip.length is read-only and comes from the clip's keyframes; here
        /// each clip is simply set to one second.
        /// </summary>
        static AnimationClip[] Clip() { return new[] { new AnimationClip { length = 1f } }; }

        /// <summary>A digit wheel: a ScrollRect whose content holds the entries 100 apart downwards.</summary>
        static GameObject Wheel(GameObject parent, string name, IList<string> labels, bool scrollEnabled = true)
        {
            var wheel = Go(name, parent);
            var content = Go("Numeros", wheel);
            var scroll = wheel.AddComponent<ScrollRect>();
            scroll.content = (RectTransform)content.transform;
            scroll.enabled = scrollEnabled;
            content.AddComponent<NumeroTacometro>();
            for (int i = 0; i < labels.Count; i++) Img(Go(labels[i], content, null, 0, -100 * i));
            return wheel;
        }

        /// <summary>The snap that keeps a wheel's entries wrapped round it and the nearest centred.</summary>
        static ScrollRectSnap_CS Snap(GameObject host, GameObject wheel)
        {
            var snap = host.AddComponent<ScrollRectSnap_CS>();
            var content = wheel.GetComponent<ScrollRect>().content;
            snap.panel = content;
            snap.center = (RectTransform)wheel.transform;
            snap.numbers = content.gameObject.GetComponentsInChildren<Image>();
            snap.repositionMargin = snap.numbers.Length * 50;
            return snap;
        }

        /// <summary>Ten-entry wheels read slot 0 as 0 and slot k as 10 - k.</summary>
        static string[] Digits() { return Enumerable.Range(0, 10).Select(k => (k == 0 ? 0 : 10 - k).ToString()).ToArray(); }

        /// <summary>Date wheels keep value v at slot count - (v - 1), and 1 at slot 0.</summary>
        static string[] DateSlots(int count) { return Enumerable.Range(0, count).Select(k => (k == 0 ? 1 : count - k + 1).ToString()).ToArray(); }

        static GameObject DateOdometer(GameObject parent, string name, string tag)
        {
            var go = Go(name, parent, tag);
            Img(go);
            var odometer = go.AddComponent<InscriptionDateOdometer>();
            var day = Wheel(go, "Dia", DateSlots(31));
            var month = Wheel(go, "Mes", DateSlots(12));
            var year = Wheel(go, "Anio", new string[0]);
            Snap(day, day);
            Snap(month, month);
            var yearSnap = year.AddComponent<ScrollRectSnap_CS>();
            yearSnap.panel = year.GetComponent<ScrollRect>().content;
            yearSnap.center = (RectTransform)year.transform;
            yearSnap.enabled = false;
            // One year sprite from 1970 to this year; the year entries are named by the script.
            int years = DateTime.Now.Year - 1969;
            yearSnap.repositionMargin = years * 50;
            odometer.years = Enumerable.Range(0, years).Select(i => new Sprite { name = "anio" }).ToArray();
            odometer.days = new Sprite[31];
            odometer.months = new Sprite[12];
            var template = PlayerLoop.Prefab(new GameObject("Anio"));
            Img(template);
            odometer.year = template;
            return go;
        }

        static GameObject Canvas(Color32 background)
        {
            var canvas = Go("Canvas", null, "Canvas");
            Img(Go("Fondo", canvas, "Background")).color = background;
            return canvas;
        }

        static GameObject AreYouSure(GameObject canvas, string question)
        {
            var panel = Go("PanelAreYouSure", canvas, "PanelAreYouSure");
            Img(panel, null, false);
            panel.AddComponent<PanelAreYouSure>();
            Label(panel, question, false);
            Btn(panel, "Cancelar", "CANCELAR", true, null, false);
            return Btn(panel, "Confirmar", "ELIMINAR", true, null, false);
        }

        // ---------- 0: splash ----------

        static void Splash()
        {
            Go("Splash").AddComponent<Splash>();

            var dashboardGo = Go("Dashboard", null, "Dashboard");
            var dashboard = dashboardGo.AddComponent<Dashboard>();
            dashboardGo.AddComponent<WelneZaServer>();

            dashboard.goTaco = PlayerLoop.Prefab(Gauge<Tacometro>("Taco", true));
            dashboard.goAddTaco = PlayerLoop.Prefab(Gauge<TacometroNew>("TacoNuevo", true, "png/Tacometro/tac_mas", "AGREGAR MEDIDOR"));
            dashboard.goAuto = PlayerLoop.Prefab(VehicleButton());
            dashboard.goTacoMantenimiento = PlayerLoop.Prefab(MaintenanceGauge());
        }

        /// <summary>Gauge images by index: 2 the fill, 3 the backing, 4 the icon.</summary>
        static GameObject Gauge<T>(string name, bool button, string icon = null, string label = "") where T : MonoBehaviour, new()
        {
            var go = Go(name);
            Img(go);
            if (button) go.AddComponent<Button>();
            go.AddComponent<T>();
            Img(Go("Borde", go));
            Img(Go("Relleno", go));
            Img(Go("Fondo", go));
            Img(Go("Icono", go), icon);
            Label(go, label, true, "Nombre");
            return go;
        }

        /// <summary>Images by index: 1 the vehicle picture, 2 the colour bar.</summary>
        static GameObject VehicleButton()
        {
            var go = Go("Auto");
            Img(go);
            go.AddComponent<Button>();
            go.AddComponent<Auto>();
            go.AddComponent<AgregarAuto>().enabled = false;
            Img(Go("Imagen", go));
            Img(Go("Barra", go));
            return go;
        }

        /// <summary>Buttons by index: 0 marks the service, 2 undoes it.</summary>
        static GameObject MaintenanceGauge()
        {
            var go = Go("TacoMantenimiento", null, "TacoMaintenance");
            Img(go);
            go.AddComponent<Button>();
            go.AddComponent<TacoMantenimiento>();
            Gauge<Tacometro>("Taco", false).transform.SetParent(go.transform);
            Btn(go, "Marca", null, false);
            var undo = Btn(go, "Deshacer", "DESHACER", false);
            undo.GetComponent<Image>().raycastTarget = false;
            return go;
        }

        // ---------- 1: dashboard ----------

        static void Dashboard()
        {
            var canvas = Canvas(new Color32(29, 39, 51, 255));

            var header = Go("Header", canvas, null, 0, 900);
            Label(header, string.Empty, true, "NombreAutoActual").tag = "NombreAutoActual";
            Img(Go("BarraColor", header, "BarraColor"));
            var vehicleMenu = Btn(header, "BotonAutos", null, true, "BotonAutos");
            vehicleMenu.AddComponent<OpcionesAutos>();
            Img(Go("Auto", vehicleMenu));
            Img(Go("Barra", vehicleMenu));
            Btn(header, "Menu", "MENU").AddComponent<MenuHamburguesa>();
            var account = Btn(header, "Cuenta", "CUENTA");
            var connectPress = account.AddComponent<ConnectPress>();
            account.GetComponent<Button>().onClick.AddListener(connectPress.LoadConnect);

            Go("SelecVehiculo", canvas, "SelecVehiculo", 0, 700);
            Btn(canvas, "PanelInv", null, false, "PanelInv", false);
            var options = Go("OpcionesAuto", canvas, null, 0, 600);
            Btn(options, "Editar", "EDITAR").AddComponent<EditarAuto>();
            Btn(options, "Eliminar", "ELIMINAR", false, "Eliminar").AddComponent<Delete>();
            AreYouSure(canvas, "¿Eliminar el vehículo?").AddComponent<ConfirmDeleteVehicle>();

            var gauges = Go("ScrollRect", canvas, "ScrollRect");
            gauges.AddComponent<ScrollRect>().content = (RectTransform)Go("Tacos", gauges).transform;

            var maintenance = Go("HiceMantenimiento", canvas, "HiceMantenimiento", 0, -400);
            var maintenanceScroll = Go("Scroll", maintenance);
            maintenanceScroll.AddComponent<ScrollRect>().content = (RectTransform)Go("ContainerHice", maintenanceScroll, "ContainerHice").transform;
            Btn(canvas, "BotonMantenimiento", "HICE MANTENIMIENTO").AddComponent<HiceMantenimiento>();

            // Footer buttons by index: 0 updates the km, 1 confirms the services, 2 cancels.
            var footer = Go("Footer", canvas, "Footer", 0, -900);
            Img(footer);
            Btn(footer, "ActualizarKm", "ACTUALIZAR KM").AddComponent<BotonActualizaKm>();
            Btn(footer, "Confirmar", "CONFIRMAR", false, null, false);
            Btn(footer, "Cancelar", "CANCELAR", true, null, false);

            Btn(canvas, "PanelInv2", null, false, "PanelInv2", false);
            Btn(canvas, "PanelInv3", null, false, "PanelInv3", false);

            // Menu buttons by index: 0 shows the tutorial, 1 connects or disconnects; the label is
            // on the button itself.
            var menu = Go("MenuHamburguesa", canvas, "MenuHamburguesa", 0, 400);
            Img(menu);
            foreach (var item in new[] { "Tutorial", "Conectar" })
            {
                var b = Go(item, menu);
                b.AddComponent<Button>();
                b.AddComponent<Text>().text = item;
            }

            var tutorial = Go("PanelTutorial", canvas, "PanelTutorial");
            Img(tutorial, null, false);
            tutorial.AddComponent<Button>();
            tutorial.AddComponent<PanelTutorial>();
            Img(Go("Mano", tutorial), "png/Tutorial/mano", false);
            Label(tutorial, "Estos son los medidores de tu vehículo: se llenan a medida que se acerca cada mantenimiento. Tocá para continuar.", false);

            Odometer(canvas);

            var grey = Go("PanelGris", canvas, "PanelGris");
            Img(grey, null, false);
            Img(Go("Gris", grey), null, false);

            var handKm = Go("ManoKm", canvas, "TutorialHand");
            Img(handKm, "png/Tutorial/mano", false);
            handKm.AddComponent<Animation>();
            var hand = Go("ManoTutorial", canvas);
            Img(hand, "png/Tutorial/mano", false);
            hand.AddComponent<Animation>();
            hand.AddComponent<HandTutorial>().animationClips = Clip();
        }

        /// <summary>CuentaKm: texts 0 the unit and 1 the warning; buttons 0 open, 1 save, 2 cancel; six wheels.</summary>
        static void Odometer(GameObject canvas)
        {
            var go = Go("CuentaKm", canvas, "CuentaKm", 0, 750);
            var odometer = go.AddComponent<CuentaKm>();
            odometer.animationClips = Clip();
            odometer.animationHandClips = Clip();
            go.AddComponent<Animation>();
            go.AddComponent<OdometerOnPress>();
            Label(go, "Kilómetros recorridos", true, "TextoKm").tag = "TextKmsHs";
            Label(go, "El valor no puede ser menor al del último mantenimiento", false, "Aviso");
            Btn(go, "Abrir", "KM");
            Btn(go, "Guardar", "GUARDAR", false);
            Btn(go, "Cancelar", "CANCELAR", false);
            for (int i = 0; i < 6; i++) Snap(go, Wheel(go, "Rueda" + i, Digits(), false));
        }

        // ---------- 2: gauge options ----------

        static void GaugeOptions()
        {
            var canvas = Canvas(new Color32(29, 39, 51, 255));
            Label(canvas, "OPCIONES DEL MEDIDOR", true, "Titulo");
            Btn(canvas, "Volver", "VOLVER").AddComponent<BackButton>();
            Btn(canvas, "Eliminar", "ELIMINAR MEDIDOR").AddComponent<Delete>();
            AreYouSure(canvas, "¿Eliminar el medidor?").AddComponent<ConfirmDeleteTaco>();
        }

        // ---------- 3: new gauge ----------

        static void NewGauge()
        {
            var canvas = Canvas(new Color32(29, 39, 51, 255));
            Label(canvas, "NUEVO MEDIDOR", true, "Titulo");
            Input(canvas, "Nombre");
            Go("Container", Go("Carrusel", canvas, null, 0, 400), "Container");
            Go("Bullets", canvas, "Bullets", 0, 250);
            var arrows = Go("Flechas", canvas, "Flechas", 0, 400);
            Btn(arrows, "Izquierda", "<");
            Btn(arrows, "Derecha", ">");

            var km = Go("UmbralKm", canvas, "UmbralKm", 0, 0);
            km.AddComponent<UmbralKm>();
            for (int i = 0; i < 6; i++) Snap(km, Wheel(km, "Rueda" + i, Digits()));
            Label(canvas, "Kilometros", true, "TextoKm").tag = "TextKmsHs";

            var time = Go("UmbralTiempo", canvas, "UmbralTiempo", 0, -300);
            time.AddComponent<UmbralTiempo>();
            for (int i = 0; i < 2; i++) Snap(time, Wheel(time, "Rueda" + i, Digits()));
            Snap(time, Wheel(time, "Unidad", new[] { "DIAS", "SEMANAS", "MESES", "AÑOS" }));

            var footer = Go("Footer", canvas, "Footer", 0, -900);
            Btn(footer, "Guardar", "GUARDAR").AddComponent<BackButton>();
            Btn(canvas, "Volver", "VOLVER").AddComponent<BackButton>();

            var controller = Go("Controller", null, "Controller").AddComponent<AltaTacoController>();
            controller.goBullet = PlayerLoop.Prefab(new GameObject("Bullet"));
            Img(controller.goBullet).color = new Color32(53, 65, 81, 255);
            controller.goTacoPresetImage = PlayerLoop.Prefab(new GameObject("Medidor"));
            Img(controller.goTacoPresetImage);
        }

        // ---------- 4: new or edited vehicle ----------

        static void NewVehicle()
        {
            var canvas = Canvas(new Color32(29, 39, 51, 255));
            Label(canvas, "VEHÍCULO", true, "Titulo");
            Input(canvas, "Nombre");
            Img(Go("BarraColor", canvas, "BarraColor"));

            var carousel = Go("ScrollRect", canvas, "ScrollRect", 0, 400);
            var vehicles = Go("Vehiculos", carousel);
            for (int i = 0; i < VehicleImages.Length; i++)
                Img(Go(VehicleImages[i], vehicles, null, 202 * i, 0), "png/Vehiculo/" + VehicleImages[i]);
            var bullets = Go("Bullets", canvas, "Bullets", 0, 250);
            for (int i = 0; i < VehicleImages.Length; i++)
                Img(Go("Bullet", bullets, null, -132 + 264f / 5 * i)).color = i == 0 ? new Color32(255, 255, 255, 255) : new Color32(53, 65, 81, 255);
            var arrows = Go("Flechas", canvas, "Flechas", 0, 400);
            Btn(arrows, "Izquierda", "<");
            Btn(arrows, "Derecha", ">");

            ColorButtons(canvas).ForEach(b => b.AddComponent<CambiaAutoColor>());
            DateOdometer(canvas, "FechaInscripcion", TPConstants.TAG_INSCRIPTION_DATE);

            var footer = Go("Footer", canvas, "Footer", 0, -900);
            Btn(footer, "Guardar", "GUARDAR").AddComponent<BackButton>();
            Btn(canvas, "Volver", "VOLVER").AddComponent<BackButton>();
            // After the wheels, so that their Start has run when the controller fills the date.
            Go("Controller", canvas, "Controller").AddComponent<AltaAutoController>();
        }

        /// <summary>Colour buttons named by their ColorAuto code.</summary>
        static List<GameObject> ColorButtons(GameObject canvas)
        {
            var colors = Go("Colores", canvas, null, 0, 100);
            var list = new List<GameObject>();
            for (int i = 0; i < VehicleColors.Length; i++)
            {
                var b = Btn(colors, i.ToString(), null, true, null, true, -250 + 100 * i);
                b.GetComponent<Image>().color = VehicleColors[i];
                list.Add(b);
            }
            return list;
        }

        // ---------- 5: tutorial intro ----------

        static void TutorialIntro()
        {
            var canvas = Canvas(new Color32(29, 39, 51, 255));
            // Pages 700 apart; the container starts at 1000 so that TutorialBullets lights the
            // first bullet on the first page.
            var pages = Go("ScrollRect", canvas, "ScrollRect", 1000, 0);
            string[] texts =
            {
                "Registrá los kilómetros o las horas de uso de tu vehículo.",
                "Marcá los mantenimientos que le hiciste.",
                "Te avisamos cuando sea hora de hacer un service."
            };
            for (int i = 0; i < texts.Length; i++) Label(Go("Pagina" + (i + 1), pages, null, -1000 + 700 * i), texts[i]);

            var bullets = Go("Bullets", canvas, null, 0, -500);
            bullets.AddComponent<TutorialBullets>();
            for (int i = 0; i < 3; i++)
            {
                var b = Go("Bullet" + (i + 1), bullets);
                Img(b);
                b.AddComponent<Selectable>();
            }

            var terms = Go("Terminos", canvas, null, 0, -650);
            Img(terms);
            terms.AddComponent<Toggle>();
            Label(terms, "Acepto los términos y condiciones");
            Btn(canvas, "VerTerminos", "VER TÉRMINOS");
            Btn(canvas, "Comenzar", "COMENZAR", false);
            Go("Controller").AddComponent<SwipeControl>();
        }

        // ---------- 6: tutorial first vehicle ----------

        static void TutorialVehicle()
        {
            var canvas = Canvas(new Color32(29, 39, 51, 255));
            Label(canvas, "ELEGÍ TU VEHÍCULO", true, "Titulo");
            Img(Go("BotonAutos", canvas, "BotonAutos"));
            var vehicles = Go("Vehiculos", canvas, null, 0, 500);
            for (int i = 0; i < VehicleImages.Length; i++)
            {
                var b = Btn(vehicles, (i + 1).ToString(), null, true, "SelecVehiculo", true, -250 + 100 * i);
                b.AddComponent<VehiculoTuto>();
                Img(Go("Imagen", b), "png/Vehiculo/" + VehicleImages[i]);
            }
            Img(Go("BarraColor", canvas, "BarraColor"));
            ColorButtons(canvas).ForEach(b => b.AddComponent<CambiaAutoColorTutorial>());
            Input(canvas, "Nombre");
            DateOdometer(canvas, "FechaCompra", TPConstants.TAG_FIRST_VEHICLE_INSCRIPTIONDATE).AddComponent<PurchaseDateOdometerOnPress>();
            var hand = Go("Mano", canvas, TPConstants.TAG_HAND_TUTORIAL);
            Img(hand, "png/Tutorial/mano", false);
            hand.AddComponent<Animation>();
            var footer = Go("Footer", canvas, "Footer", 0, -900);
            Btn(footer, "Continuar", "CONTINUAR", false);
            Go("Controller", canvas, "Controller").AddComponent<TutorialController>().animationHandClips = Clip();
        }

        // ---------- 7: connect ----------

        /// <summary>ConnectController takes its panels as the Canvas's Images 1, 11, 19 and 28.</summary>
        static void Connect()
        {
            var canvas = Go("Canvas", null, "Canvas");
            Img(Go("Fondo", canvas, "Background")).color = new Color32(29, 39, 51, 255);

            var login = Go("PanelLogin", canvas);
            Img(login);
            Img(Go("Logo", login), "png/Logo");
            Label(login, "INICIAR SESIÓN");
            Input(login, "Email");
            Input(login, "Password");
            Btn(login, "Conectar", "CONECTAR");
            Btn(login, "Olvide", "OLVIDÉ MI CONTRASEÑA");
            Btn(login, "Facebook", "CONECTAR CON FACEBOOK");
            Btn(login, "Registrarme", "REGISTRARME");
            Decor(login, 2);

            var sync = Go("PanelSync", canvas, null, 1200);
            Img(sync);
            Img(Go("Icono", sync), "png/Sync");
            Label(sync, "¿DÓNDE GUARDAR TUS DATOS?");
            Btn(sync, "UsarTelefono", "EN EL TELÉFONO");
            Btn(sync, "UsarNube", "EN LA NUBE");
            Decor(sync, 4);

            var register = Go("PanelRegistro", canvas, null, 1200);
            Img(register);
            Img(Go("Logo", register), "png/Logo");
            Label(register, "REGISTRARME");
            Input(register, "Email");
            Input(register, "Password");
            Input(register, "Confirmar");
            Btn(register, "Registrarme", "REGISTRARME");
            Btn(register, "Facebook", "REGISTRARME CON FACEBOOK");
            Decor(register, 2);

            var error = Go("PanelError", canvas, null, 1200);
            Img(error);
            Label(error, string.Empty, true, "Mensaje");
            Btn(error, "Aceptar", "ACEPTAR");

            var loading = Go("Cargando", canvas);
            Img(loading);
            Label(loading, string.Empty);

            Go("Controller").AddComponent<ConnectController>().loadingPanel = loading;
        }
    }
}
