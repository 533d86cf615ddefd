/*
 * Collects the app's shared fixed values in one static class: dashboard layout and animation
 * numbers, millisecond conversion factors, storage key names, integer codes for login mode and
 * vehicle deletion and sync state, tag names, parameter key strings and Spanish interface text. It
 * also declares the TypeTacometro gauge category enum. Tacometro and UmbralTiempo both use
 * DAY_TO_MS for gauge progress and threshold encoding.
 */
using UnityEngine;

public static class TPConstants
{
    /// <summary>
    /// Dashboard layout values in UI units, plus speed factors for the dashboard and odometer
    /// lerps; DASHBOARD_GAUGE_MAINTENANCE_MARGIN is the only negative offset.
    /// </summary>
    public const float DASHBOARD_GAUGE_MARGIN_X = 170.0f;
    public const float DASHBOARD_VEHICLE_MARGIN_X = 850.0f;
    public const float DASHBOARD_GAUGE_MAINTENANCE_MARGIN_X = 170.0f;
    public const float DASHBOARD_GAUGE_MAINTENANCE_MARGIN = -150.0f;
    public const float DASHBOARD_DISTANCE_ELEMENTS_MAINTENANCE = 350.0f;
	public const float DASHBOARD_MIN_SWAP_DISTANCE = 300.0f;
    public const float DASHBOARD_LERP_TO_VEHICLE_SPEED = 15.0f;
    public const float DASHBOARD_TOP_MARGIN = 200.0f;
    public const float DASHBOARD_GAUGE_HEIGHT = 330.0f;
    public const float LERP_ODOMETER_SPEED = 60.0f;
    public const float MIN_LERP_DISTANCE = 15.0f;

    /// <summary>
    /// These are declared long so that products such as a day count times DAY_TO_MS use 64-bit
    /// arithmetic. MONTH_TO_MS and YEAR_TO_MS are not whole multiples of DAY_TO_MS, so they do not
    /// match the 30-day month that Tacometro builds from DAY_TO_MS.
    /// </summary>
    public const long SECS_TO_MS = 1000;
	public const long MINS_TO_MS = 60000;
	public const long HOURS_TO_MS = 3600000;
	public const long DAY_TO_MS = 86400000;
	public const long MONTH_TO_MS = 2628000000;
	public const long YEAR_TO_MS = 31540000000;

    public const int DASHBOARD_TOP_BUTTON_DISTANCE_X = 293;
    public const int DASHBOARD_MAX_VEHICLES = 5;
    
    /// <summary>
    /// Storage key names; the stored text need not match the constant, for example KEY_LOGGED_IN is
    /// stored under "Key_Sync".
    /// </summary>
    public const string KEY_LOGGED_IN = "Key_Sync";
    public const string KEY_LOG_MAIL = "Key_Mail";
    public const string KEY_LOG_PASS = "Key_Pass";
    public const string KEY_LOG_HASH = "Key_Hash";

    /// <summary>
    /// Login mode codes, where 0 means no login.
    /// </summary>
    public const int LOG_NO = 0;
    public const int LOG_FACEBOOK = 1;
    public const int LOG_WELNEZA = 2;

    public const int VEHICLE_DELETED_NO = 0;
    public const int VEHICLE_DELETED_YES = 1;

    /// <summary>
    /// Vehicle sync states 0 to 2, where VEHICLE_SYNC_YES is the only synced value.
    /// </summary>
    public const int VEHICLE_SYNC_NO_CREATE = 0;
    public const int VEHICLE_SYNC_NO_UPDATE = 1;
    public const int VEHICLE_SYNC_YES = 2;

    /// <summary>
    /// Tag names; other scripts look up "Canvas", "Dashboard" and "Controller" with literal strings
    /// rather than these constants, so a renamed tag must be changed in both places.
    /// </summary>
    public const string TAG_DASHBOARD = "Dashboard";
    public const string TAG_CANVAS = "Canvas";
    public const string TAG_INSCRIPTION_DATE = "InscriptionDate";
    public const string TAG_FIRST_VEHICLE_INSCRIPTIONDATE = "FirstVehicleInscriptionDate";

    /// <summary>
    /// Parameter key strings; PARAM_INSCRIPTION_DATE holds "LicensingDate", so lookups depend on
    /// the text and not on the constant's name.
    /// </summary>
    public const string PARAM_LASTSYNC = "LastSync";
    public const string PARAM_APIKEY = "ApiKey";
    public const string PARAM_CODE = "Code";
    public const string PARAM_MESSAGE = "Message";
    public const string PARAM_DATA = "Data";
    public const string PARAM_COLOR = "Color";
    public const string PARAM_ID = "Id";
    public const string PARAM_NAME = "Name";
    public const string PARAM_ODOMETER = "Odometer";
    public const string PARAM_TYPE = "Type";
    public const string PARAM_GAUGES = "Gauges";
    public const string PARAM_INSCRIPTION_DATE = "LicensingDate";
    public const string PARAM_ODOMETER_CURRENT_VALUE = "CurrentValue";
    public const string PARAM_ODOMETER_HISTORY = "History";
    public const string PARAM_THRESHOLDS = "Thresholds";
    public const string PARAM_MAINTENANCE_HISTORY = "MaintenanceHistory";
    public const string PARAM_KILOMETERS = "Kilometers";
    public const string PARAM_DATE = "Date";
    public const string PARAM_VALUE = "Value";
    public const string PARAM_TIME = "Time";
    public const string PARAM_ODOCOUNTER = "OdoCounter";

    /// <summary>
    /// Spanish interface text; despite the prefix, most TAG_ entries in this block are messages or
    /// labels, while TAG_CONTROLLER's "Controller" is used as a tag.
    /// </summary>
    public const string TEXT_TUTORIAL_CONTINUE = "CONTINUAR";
	public const string TEXT_TUTORIAL_END = "FINALIZAR";
    public const string TEXT_REGISTER = "REGISTRANDO";
    public const string TEXT_LOGIN = "CONECTANDO";
    public const string TEXT_LOGIN_FACEBOOK = "OBTENIENDO INFORMACION DE PERFIL";
    public const string TEXT_ACTIVATING_ACCOUNT = "ACTIVANDO CUENTA";
    public const string TAG_SINCRONIZANDO = "SINCRONIZANDO";
    public const string TAG_LOGOUT = "Desconectar";
    public const string TAG_CONNECT = "Conectar";
    public const string TAG_ERROR_SINCRONIZANDO = "Error sincronizando vehiculos con el servidor";
    public const string TAG_SINCRONIZACION_OK = "Sincronizacion exitosa";
    public const string TAG_FACEBOOK_ERROR = "Error al conectar con Facebook.";
    public const string TAG_FACEBOOK_ERROR_EMAIL = "No se pudo obtener su email de facebook para registrar su cuenta.";
    public const string TAG_ACTIVATE_ACCOUNT = "Verifica tu casilla. Recibirás un correo para activar tu cuenta.";
    public const string TAG_INPUT_EMAIL = "Ingrese el correo electronico";
    public const string TAG_HAND_TUTORIAL = "TutorialHand";
    public const string TAG_CONTROLLER = "Controller";
    public const string TAG_ODOMETER = "CuentaKm";

    public const string KEY_FACEBOOK_DATA = "Key_FBData";
    public const char CHAR_SPLIT = '#';

    public const string KEY_UNIQUE_ID = "UniqueId";
    public const string DEBUG_DORDEVIO = "DEVSTUDIO";
}

/// <summary>
/// Gauge categories numbered 0 to 9 in declaration order, with NUEVO last; TacometroNew keeps one
/// as its tipo, and reordering the members changes each one's integer value.
/// </summary>
public enum TypeTacometro {
    LAVADO,	
    ACEITE,
    MOTOR,
    BATERIA,
    FRENOS,
    NEUMATICOS,
    DIRECCION,
    NAFTA,
    AIRE_RUEDAS,
    NUEVO
}
