using System;
using System.Text;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Facebook.Unity;

/// <summary>
/// Drives the login, registration, account activation and Facebook sign-in screens. All panels live
/// in one scene and are shown or hidden by sliding them along X. Every server reply is read as JSON
/// with "Code", "Message" and "Data" keys.
/// </summary>
public class ConnectController : MonoBehaviour {

	//  **************  CONSTANTES DE PANELES ********************

	private const int PANEL_LOGIN = 1;
	/// <summary>
	/// Panel numbers are positions in the flat list of every Image under the Canvas, nested ones
	/// included, in hierarchy order. Adding or reordering any Image there shifts these numbers.
	/// </summary>
	private const int PANEL_SYNC = 11;
	private const int PANEL_REGISTER = 19;
	private const int PANEL_ERROR = 28;

	/// <summary>
	/// Field and button indexes count from zero within one panel, so login and register can both
	/// use 0.
	/// </summary>
	private const int INPUTFIELD_EMAIL_LOGIN = 0;
	private const int INPUTFIELD_PASSWORD_LOGIN = 1;
	private const int INPUTFIELD_EMAIL_REGISTER = 0;
	private const int INPUTFIELD_PASSWORD_REGISTER = 1;
	private const int INPUTFIELD_PASSWORDCONFIRM_REGISTER = 2;

	private const int BUTTON_CONNECT_LOGIN = 0;
	private const int BUTTON_FORGOTPASS_LOGIN = 1;
	private const int BUTTON_FBCONNECT_LOGIN = 2;
	private const int BUTTON_REGISTER_LOGIN= 3;
	private const int BUTTON_USEDEVICE_SYNC = 0;
	private const int BUTTON_USECLOUD_SYNC = 1;
	private const int BUTTON_REGISTER_REGISTER = 0;
	private const int BUTTON_FBREGISTER_REGISTER = 1;
	private const int BUTTON_ACCEPT_ERROR = 0;
	private const int TEXT_MESSAGE_ERROR = 0;
	/// <summary>
	/// Hidden panels are moved, not deactivated. GetComponentsInChildren skips inactive objects by
	/// default, so deactivating a panel would shift every panel index after it.
	/// </summary>
	private const int PANEL_OUT_OF_SCREEN_X = 1200;
	private const int PANEL_ON_SCREEN_X = 0;

	private Facebook.Unity.AccessToken oFacebookAccessToken;
	private InputField emailLogin;
	private InputField passLogin;
	private InputField emailRegister;
	private InputField passRegister;
	private InputField passConfRegister;
	private Button loginButton;
	private Button registerButton;
	private WelneZaServer TPserver;
	private Dashboard Dashboard;
	private WWW response;
	public GameObject loadingPanel;

	// Use this for initialization

	void Start () {
		// Must be assigned in the inspector; Start throws here otherwise.
		loadingPanel.SetActive(false);
		// Prepara la interfaz grafica para recibir el login
		PrepareButtons();
		PrepareInputField();

		// Busca los scripts de WelneZaServer y Dasboard para interactuar con ellos
		TPserver = GameObject.FindGameObjectWithTag("Dashboard")
								.GetComponent<WelneZaServer>();
		Dashboard = GameObject.FindGameObjectWithTag("Dashboard")
								.GetComponent<Dashboard>();

		// Key_Hash is deleted before the activation request is sent. Activation is therefore tried
		// once per stored hash, even if the request fails.
		if (PlayerPrefs.HasKey("Key_Hash")) {
			string pass = PlayerPrefs.GetString("Key_Pass");
			string hash = PlayerPrefs.GetString("Key_Hash");
			PlayerPrefs.DeleteKey("Key_Hash");
			StartCoroutine(ActivateAccount(hash, pass));
		}
	}

	void Update() {
		// Re-evaluated every frame, so a button is clickable only while all of its panel's fields
		// are non-empty.
		loginButton.interactable = emailLogin.text.Length > 0 && passLogin.text.Length > 0;
		registerButton.interactable = emailRegister.text.Length > 0 && passRegister.text.Length > 0 && passConfRegister.text.Length > 0;
	}

	//Atajo que prepara los botones a utilizar
	void PrepareInputField() {
		emailLogin = GetInputfield(PANEL_LOGIN, INPUTFIELD_EMAIL_LOGIN);
		passLogin = GetInputfield(PANEL_LOGIN, INPUTFIELD_PASSWORD_LOGIN);
		emailRegister = GetInputfield(PANEL_REGISTER, INPUTFIELD_EMAIL_REGISTER);
		passRegister = GetInputfield(PANEL_REGISTER, INPUTFIELD_PASSWORD_REGISTER);
		passConfRegister = GetInputfield(PANEL_REGISTER, INPUTFIELD_PASSWORDCONFIRM_REGISTER);
	}

	IEnumerator ActivateAccount(string sHash, string password){
		WaitingForServer("ACTIVANDO CUENTA");

		// This local hides the field of the same name; ForgotPassword and Register use the field.
		WWW response = TPserver.ActivateAccount(sHash, password, "https://app.example/ValidateEmail");
		yield return new WaitUntil(()=> response != null && response.isDone);
		if(response.error == null){
			Dictionary<string, object> oResponse = (Dictionary<string,object>) Json.Deserialize(response.text);
			object oCode;
			oResponse.TryGetValue("Code", out oCode);

			// The reply must carry "Code"; a missing key leaves oCode null and ToString throws.
			if(int.Parse(oCode.ToString()) == (int)APIResult.OK){
				WaitingForServer("CONECTANDO");
				// The mail comes from PlayerPrefs, not from an input field, because activation is
				// started from Start with stored data.
				Login(PlayerPrefs.GetString("Key_Mail"), password);
				loadingPanel.SetActive(false);
			}else{
				object oMessage;
				oResponse.TryGetValue("Message", out oMessage);
				ShowMessage(oMessage.ToString());
				loadingPanel.SetActive(false);
			}
		} else {
			ShowMessage(response.error);
			loadingPanel.SetActive(false);
		}
	}

	//  **************    LOGIN    ***********************************	

	void Login(string mail, string password) {
		WaitingForServer("CONECTANDO");

		// The first argument is true on failure; sData then holds the error text instead of JSON.
		System.Action<bool, string> Result = new System.Action<bool, string>((bool bResultWithError, string sData) =>{
			if(bResultWithError) {
				ShowMessage(sData);
				loadingPanel.SetActive(false);
			}
			else{
				Dictionary<string, object> oResponse = (Dictionary<string,object>) Json.Deserialize(sData);
				object oCode;
				oResponse.TryGetValue("Code", out oCode);

				if(int.Parse(oCode.ToString()) == (int)APIResult.OK) {
					// Email login marks cloud sync before Sync runs.
					PlayerPrefs.SetInt("Key_Sync", TPConstants.LOG_WELNEZA); //Por defecto sincronizar con la nube
					
					SaveLogIn(mail, password);
					
					object oData;
					oResponse.TryGetValue("Data", out oData);

					Dictionary<string, object> lData = (Dictionary<string, object>)oData;

					object apiKey;
					lData.TryGetValue("ApiKey", out apiKey);

					TPserver.SetToken(apiKey.ToString());

					StartCoroutine(Sync());
				}else{
					object message;
					oResponse.TryGetValue("Message", out message);
					ShowMessage(message.ToString());
				}
				loadingPanel.SetActive(false);
			}
		});

		StartCoroutine(TPserver.POST2("https://app.example/Login", TPserver.getLoginJSON(mail, password), Result));
	}		

	//Metodo que busca el mail ingresado en el server y en caso de existir envia un mail para poder cambiar la contraseña.
	IEnumerator ForgotPassword(string mail){
		// An empty field shows a prompt and sends no request.
		if(mail.Equals(string.Empty)) {
			ShowMessage("Ingrese el correo electronico");
		} else {
			WaitingForServer("CONECTANDO");

			response = TPserver.ForgotPassword(mail); 
			yield return new WaitUntil(()=> response != null && response.isDone);
			if(response.error == null){
				Dictionary<string, object> oResponse = (Dictionary<string,object>) Json.Deserialize(response.text);
				object message;
				oResponse.TryGetValue("Message", out message);

				loadingPanel.SetActive(false);
				ShowMessage(message.ToString());
			} else {
				loadingPanel.SetActive(false);
				ShowMessage(response.error);
			}
		}
	}

	//  **************    END LOGIN    *******************************
	


	//  **************    REGISTER    ********************************

	//Metodo que establece los Handlers a los distintos botones que se interactuan.
	void PrepareButtons() {
		//Boton usado para conectar login email.

		loginButton = GetButton(PANEL_LOGIN, BUTTON_CONNECT_LOGIN);
		loginButton.onClick.AddListener(() => Login(emailLogin.text, passLogin.text));

		//Boton usado para oprimir y conectarse con facebook en el login.
		Button LMconnectfb = GetButton(PANEL_LOGIN, BUTTON_FBCONNECT_LOGIN);
		LMconnectfb.onClick.AddListener(() => LoginWithFacebook());

		//Boton usado usado para oprimir y ganar a la pantalla de registro.
		Button LMGotRegister = GetButton(PANEL_LOGIN, BUTTON_REGISTER_LOGIN);
		LMGotRegister.onClick.AddListener(() => { HidePanel(PANEL_LOGIN);
												  ShowPanel(PANEL_REGISTER);});	//Utilizado para ocultar y mostrar paneles.

		//Boton usado para la function de que el usuario no se acuerde de la contraseña.
		Button LMLostPass = GetButton(PANEL_LOGIN, BUTTON_FORGOTPASS_LOGIN);
		LMLostPass.onClick.AddListener(() => StartCoroutine(ForgotPassword( emailLogin.text )));

        //Boton que decide el usuario si quiere sincronizar con la nube o con el telefono
        Button SMUseCloud = GetButton(PANEL_SYNC, BUTTON_USECLOUD_SYNC);
        SMUseCloud.onClick.AddListener(() => { ReturnToDashboard(); });

		//Boton que uso para cuando apreta el que se quiere registrar.	
		registerButton = GetButton(PANEL_REGISTER, BUTTON_REGISTER_REGISTER);
		registerButton.onClick.AddListener(() => StartCoroutine(Register(emailRegister.text, passRegister.text, passConfRegister.text)));

		//Boton que establece la conexion con facebook en el panel de registro.
        Button REconnectFB = GetButton(PANEL_REGISTER, BUTTON_FBREGISTER_REGISTER);
        // The mode is saved and the register panel hidden at click time, before Facebook reports
        // whether login succeeded.
        REconnectFB.onClick.AddListener(() => { LoginWithFacebook();
                                                SaveLogMode(TPConstants.LOG_FACEBOOK); // Por defecto sincronizar con el celular
                                                HidePanel(PANEL_REGISTER);
                });
        

		//Boton Listener si no fue posible conectar con el server
		Button ErrorAccept = GetButton(PANEL_ERROR, BUTTON_ACCEPT_ERROR);
		// Every error ends by leaving this scene for the dashboard.
		ErrorAccept.onClick.AddListener(() => ReturnToDashboard());
	}

    IEnumerator Register(string mail, string password, string confirmPassword) {
        WaitingForServer("REGISTRANDO");

        response = TPserver.Register(mail, password, confirmPassword);
		yield return new WaitUntil(()=> response != null && response.isDone);
		if(response.error == null){
			Dictionary<string, object> oResponse = (Dictionary<string,object>) Json.Deserialize(response.text);
			object code;
			oResponse.TryGetValue("Code", out code);

			// Unlike Login, a new registration goes straight to the dashboard without running
			// Sync.
			if(int.Parse(code.ToString()) == (int)APIResult.OK){
				SaveLogMode(TPConstants.LOG_WELNEZA); //Para sincronizar con la nube por defecto
				SaveLogIn(mail,password);	//Guarda el email y la contraseña en el celular.
				Dictionary<string, object> oData;
				Utilities.TryGetValue(oResponse, "Data", out oData);

				object apiKey;
				oData.TryGetValue("ApiKey", out apiKey);

				TPserver.SetToken(apiKey.ToString());

				WaitingForServer("SINCRONIZANDO");

				ReturnToDashboard();
			}else{
				object message;
				oResponse.TryGetValue("Message", out message);
				ShowMessage(message.ToString());
			}
			loadingPanel.SetActive(false);
		} else {
			ShowMessage(response.error);
			loadingPanel.SetActive(false);
		}
    }

	//  **************    END REGISTER    ****************************
	
	//Metodo utilizado por los callback de CONTROL DE USUARIO y LOGIN para guardar el modo de inicio de sesion.
	//BD(0) = Sin iniciar sesion, BD(1) = Inicio sesion con facebook, BD(2) = Inicio sesion con email y contraseña.
	void SaveLogMode(int mode) {
		PlayerPrefs.SetInt("Key_Sync", mode);
	}

	//Metodo que vuelve al dashboard
	void ReturnToDashboard() {
		SceneManager.LoadScene(Scenes.dashboard);
	}

	//Metodo que obtiene los botones del juego.	
	Button GetButton(int PANEL, int IDX) {
		//Busca en el canvas de la escena encuentra los hijos de la imagenes (PANELES) y encuentra los botones que contiene
		return GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Image>()[PANEL]
						 .GetComponentsInChildren<Button>()[IDX];
	}

	//Metodo que obtiene los texto de la escena.
	Text GetText(int PANEL, int IDX) {
		//Busca en el canvas de la escena encuentra los hijos de la imagenes (PANELES) y encuentra los textos que contiene
		return GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Image>()[PANEL]
						 .GetComponentsInChildren<Text>()[IDX];
	}

	//Metodo que obtiene el campo de ingreso de texto de una pantalla.
	InputField GetInputfield(int PANEL, int IDX) {
		//Busca en el canvas de la escena encuentra los hijos de la imagenes (PANELES) y encuentra los textos que contiene
		return GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Image>()[PANEL]
						 .GetComponentsInChildren<InputField>()[IDX];
	}

	//Metodo que vuelve a mostrar la pantalla
	void ShowPanel(int PANEL) {
		MovePanel(PANEL, PANEL_ON_SCREEN_X);
	}	
	
	//Metodo que oculta la pantalla utlizando una variable constante.
	void HidePanel(int PANEL) {
		MovePanel(PANEL, PANEL_OUT_OF_SCREEN_X);
	} 
	
	//Metodo que mueve el panel de la posicion 'X' = a la variable Xpos.
	void MovePanel(int PANEL, int Xpos) {
		// The current Y is read back so that only X changes.
		GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Image>()[PANEL]
				  .transform.localPosition = new Vector2(Xpos, 
				  										 GameObject.FindGameObjectWithTag("Canvas").GetComponentsInChildren<Image>()[PANEL].transform.localPosition.y);
						  								 										// 'X' 												 												 'Y' Anterior
	}

	//  **************    CONTROL DE SESION    **************

	//Metodo que Almacena en pantalla mail y contraseña en la memoria interna.
	void SaveLogIn( string mail, string password ) {
		PlayerPrefs.SetString("Key_Mail", mail);
		PlayerPrefs.SetString("Key_Pass", password);
	}

	//Metodo que Almacena en pantalla mail y ID de facebook en la memoria interna.
	void SaveFacebookLogIn( string sEmail, string sFacebookId, int iAgeGroupMin, int iAgeGroupMax, string sFN, string sLN, string sSex) {
        // Stored as one '#'-joined string in the order email#id#min#max#first#last#sex. A '#'
        // inside any value would shift the fields when the string is split.
        PlayerPrefs.SetString("Key_FBData", sEmail + '#' + sFacebookId + '#' + iAgeGroupMin.ToString() + 
												'#' + iAgeGroupMax.ToString() + '#' + sFN + '#' + sLN + '#' + sSex);
    }

	//  **************    END CONTROL DE SESION    **************

	//Metodo que los callback de FaceBook.
	//FACEBOOK - Start
	void Awake() {
		FacebookInit();
	}

	//Metodo que inicializa Facebook.
	void FacebookInit() {
		if(!FB.IsInitialized) {
            // Init completes asynchronously. The Facebook buttons are switched on or off in
            // FBInitCallback once it has finished.
            FB.Init(FBInitCallback, OnHideUnity);	//Zona critica.
        }else{
			FB.ActivateApp();
		}
	}

	//Metodo FBInit_Callback que en caso de no tener la llave se la envia.
	void FBInitCallback() {
		if(FB.IsInitialized) {
            FB.ActivateApp();
        }

        Button FBButton = GetButton(PANEL_LOGIN, BUTTON_FBCONNECT_LOGIN);

        bool bFBEnabled = FB.IsInitialized;

        // Disabling the Button component stops its onClick from firing while Facebook is
        // unavailable.
        GetButton(PANEL_REGISTER, BUTTON_FBREGISTER_REGISTER).enabled = bFBEnabled;
        FBButton.enabled = bFBEnabled;
    }

	//Metodo que inicializa el callback del login y admite ver el token
	void FBAuthCallback(ILoginResult result) {
        // False covers both a cancelled dialog and a failed login.
        if(FB.IsLoggedIn) {
            // Logged in man
            oFacebookAccessToken = AccessToken.CurrentAccessToken;
            FBFetchProfile();
        } else {
            FBLoginCancelled();
        }
    }

	//Metodo que busca el perfil de la persona registrada.
    void FBFetchProfile() {
		WaitingForServer("OBTENIENDO INFORMACION DE PERFIL");
        // The email field can be absent even when requested, for example if the user declined it.
        // FBParseInfo stops in that case.
        FB.API("me?fields=first_name,last_name,email,age_range,gender", HttpMethod.GET, FBFetchProfileCallback, new Dictionary<string, string>());
	}
	
	//Metodo que recibe el callback de paginar el perfil y lo parsea
    void FBFetchProfileCallback(IGraphResult result) {
        StartCoroutine(FBParseInfo(result));
	}

	//Metodo que parsea los datos recibidos en el metodo FBFetchProfileCallback.
    IEnumerator FBParseInfo(IGraphResult result) {
        Debug.Log(result.RawResult);
        if (result.ResultDictionary != null) {
            Dictionary<string, object> FBUserDetails = (Dictionary<string, object>)result.ResultDictionary;
            object oEmail;
            // Email is the only field required; every other field falls back to an empty string or
            // 0.
            if (!FBUserDetails.TryGetValue("email", out oEmail)) {
                ShowMessage("No se pudo obtener su email de facebook para registrar su cuenta.");
                loadingPanel.SetActive(false);
                yield break;
            }
            string sEmail = (string)oEmail;
            
			object oFacebookId;
			string sFacebookId;
			if (FBUserDetails.TryGetValue("id", out oFacebookId)) {
				sFacebookId = (string)oFacebookId;
			}else{
				sFacebookId = string.Empty;
			}
			object oFN;
			string sFN;
			if (FBUserDetails.TryGetValue("first_name", out oFN)) {
				sFN = (string)oFN;
			}else{
				sFN = string.Empty;
			}
			object oLN;
			string sLN;
			if (FBUserDetails.TryGetValue("last_name", out oLN)) {
				sLN = (string)oLN;
			}else{
				sLN = string.Empty;
			}
			object oGender;
			string sSex;
			if (FBUserDetails.TryGetValue("gender", out oGender)) {
				// Gender is mapped as male to M, female to F, any other value to P, and absent to
				// an empty string.
				if(oGender.ToString().ToLower().Equals("male")){
					sSex = "M";
				}else if(oGender.ToString().ToLower().Equals("female")){
					sSex = "F";
				}else{
					sSex = "P";
				}
			}else{
				sSex = string.Empty;
			}
			object oAgeGroup;
			int iAgeGroupMin;
			int iAgeGroupMax;
			if(FBUserDetails.TryGetValue("age_range", out oAgeGroup)) {
				FBUserDetails.TryGetValue("first_name", out oFN);
				FBUserDetails.TryGetValue("last_name", out oLN);
				Dictionary<string, object> lAgeGroup = (Dictionary<string, object>)oAgeGroup;

				object oAgeGroupMin;
				// age_range may carry only one bound; a missing side becomes 0. For example, {min:
				// 21} gives min 21 and max 0.
				if (lAgeGroup.TryGetValue("min", out oAgeGroupMin)) {
					iAgeGroupMin = int.Parse(oAgeGroupMin.ToString());
				}else{
					iAgeGroupMin = 0;
				}
				object oAgeGroupMax;
				if (lAgeGroup.TryGetValue("max", out oAgeGroupMax)) {
					iAgeGroupMax = int.Parse(oAgeGroupMax.ToString());
				}else{
					iAgeGroupMax = 0;
				}
			}else{
				iAgeGroupMin = 0;
				iAgeGroupMax = 0;
			}
            
            WaitingForServer("CONECTANDO");	//Establece mensaje de sincronizacion.

			// The password arguments are empty because this account is identified by the Facebook
			// id.
			WWW res = TPserver.RegisterURL(sEmail, string.Empty, string.Empty, "https://app.example/FacebookLogin", sFacebookId, iAgeGroupMin, iAgeGroupMax, sFN, sLN, sSex);

			yield return new WaitUntil(()=> res != null && res.isDone);
			if(res.error != null){
				ShowMessage(res.error);
				loadingPanel.SetActive(false);
			}else{
				Dictionary<string, object> oResponse = (Dictionary<string,object>)Json.Deserialize(res.text);
				object code;
				oResponse.TryGetValue("Code", out code);
				// USER_EXISTS is accepted like OK, so an already registered Facebook user is
				// logged in rather than rejected.
				if(int.Parse(code.ToString()) == (int)APIResult.OK || int.Parse(code.ToString()) == (int)APIResult.USER_EXISTS){
					PlayerPrefs.SetInt("Key_Sync", TPConstants.LOG_FACEBOOK); //Por defecto sincronizar con el celular
					SaveFacebookLogIn(sEmail, sFacebookId, iAgeGroupMin, iAgeGroupMax, sFN, sLN, sSex);	//Guarda el id y el email en el celular.	
					object oData;
					oResponse.TryGetValue("Data", out oData);

					Dictionary<string, object> lData = (Dictionary<string, object>)oData;

					object apiKey;
					lData.TryGetValue("ApiKey", out apiKey);

					TPserver.SetToken(apiKey.ToString());
					// OK goes straight to the dashboard; USER_EXISTS first runs Sync to pull the
					// account's stored data.
					if(int.Parse(code.ToString()) == (int)APIResult.OK){	//Si la cuenta ya estaba registrada, no debe sincronizar
						loadingPanel.SetActive(false);
						SceneManager.LoadScene(Scenes.dashboard);
					}else{ //Si la cuenta no existia en la BD
						StartCoroutine(Sync()); //Sincroniza toda la BD
					} 
				}else{
					loadingPanel.SetActive(false);
					object message;
					oResponse.TryGetValue("Message", out message);
					ShowMessage(message.ToString());
				}
			}
        }else{
			loadingPanel.SetActive(false);
			ShowMessage("Error al conectar con Facebook.");
		}
	}

	//Metodo que prepara los metodos utilizados en la sincronizacion de datos.
	IEnumerator Sync() {
		WaitingForServer("SINCRONIZANDO"); //Establece mensaje de sincronizacion.

		//Starta un metodo que sincroniza todos los datos en el WelneZaServer.cs.
		StartCoroutine(TPserver.GetAllData()); 

		//Espera a que termine de sincronizar.
		yield return new WaitUntil(()=>TPserver.FinishedSync());

		//Recupera la respuesta de sincronizacion
		string resp = TPserver.GetAllDataResult();

		// An empty result means success; any other string is an error message and keeps the user
		// on this scene.
		if(resp.Equals(string.Empty)){
			// On success, Auto is reset and notifications are re-sent before the scene changes.
			PlayerPrefs.SetInt("Auto", 0);
			Dashboard.ReSendNotifications();
			SceneManager.LoadScene(Scenes.dashboard);
		}else{
			ShowMessage(resp);
		}
	}

    /// <summary>
    /// The loading panel is not shown yet on this path, so only the message is needed.
    /// </summary>
    void FBLoginCancelled() {
        ShowMessage("Error al conectar con Facebook.");
    }

	/// <summary>
	/// This hides the login and register panels but not the sync panel or the loading panel;
	/// callers hide the loading panel themselves.
	/// </summary>
	void ShowMessage(string message) {
		HidePanel(PANEL_LOGIN);
		HidePanel(PANEL_REGISTER);

		GetText(PANEL_ERROR, TEXT_MESSAGE_ERROR).text = message;
		ShowPanel(PANEL_ERROR);
	}

	//Metodo que inicador el process de logeo con facebook.
	public void LoginWithFacebook() {
		// The email permission is what lets FBParseInfo find "email".
		var perms = new List<string>(){"public_profile", "email"};
        FB.LogInWithReadPermissions(perms, FBAuthCallback);
	}

	public void WaitingForServer( string message ) {
		// Writes to the first Text under the loading panel.
		loadingPanel.GetComponentInChildren<Text>().text = message;
		loadingPanel.SetActive(true);
	}
	//FACEBOOK - Finish

    void OnHideUnity( bool isGameShown ) {
	}
	
	}
