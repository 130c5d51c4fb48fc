/*
 * Signs a user in with email and password, or with LinkedIn through an authenticator callback,
 * then routes by the result. Success returns to the caller, or opens ProfileActivity when the
 * caller is screen "1". Unregistered users go to RegisterActivity and pending payments to
 * PaymentFormActivity. The caller identifies itself through the id_pant extra, and for "3" or "4"
 * the conference id and extra values are stored. OnResume finishes the activity whenever
 * IXWSDataAccess reports eventStatus 1.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Support.V4.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Json;
using System;
using Xamarin.Auth;
using System.Collections.Generic;
using Android.Util;

namespace Zallabex.Droid
{
    [Activity(Label = "ViewActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
        ProfileViewModel model = new ProfileViewModel();

        EventTierViewModel tierModel = new EventTierViewModel();

        RegisterViewModel registerModel = new RegisterViewModel();

        EditText etEmail, etPassword;

        Button login, register, linkedinButton, forgotPassword;

        RelativeLayout MenuBar;

        /// <summary>
        /// Log tag shared by the eventStatus trace in OnResume and the LinkedIn status trace.
        /// </summary>
        private string tag = "LinkedInProcess";

        /// <summary>
        /// Caller's screen id from id_pant, defaulting to "1"; openWindow reads it after a
        /// successful login to choose where to go.
        /// </summary>
        private string prevScreenID = "";

        /// <summary>
        /// Filled from id_calendar only when id_pant is "3".
        /// </summary>
        private string id_conference = "";

        /// <summary>
        /// Filled, together with screen and pant, only when id_pant is "4".
        /// </summary>
        private string conferenceID = "";

        private string screen = "";

        private string pant = "";

        ProgressDialog progressLogin;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.loginLayout);

            etEmail = FindViewById<EditText>(Resource.Id.etUsuario);
            etPassword = FindViewById<EditText>(Resource.Id.etContraseña);
            login = FindViewById<Button>(Resource.Id.btnIniciarSesion);
            register = FindViewById<Button>(Resource.Id.btnRegistrarse);
            linkedinButton = FindViewById<Button>(Resource.Id.linkedinButton);
            MenuBar = (RelativeLayout)FindViewById(Resource.Id.menuBar);
            forgotPassword = FindViewById<Button>(Resource.Id.btnForgotPassword);

            // Tints the parallelogram drawable with the main color; SrcAtop paints the color only
            // inside the shape.
            Drawable buttonBackground = ResourcesCompat.GetDrawable(login.Resources, Resource.Drawable.green_parrallelogram, null);
            buttonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            login.SetBackgroundDrawable(buttonBackground);

            // Any exception while wiring the screen is only logged, so the screen may be left
            // partly set up.
            try
            {
                LoadData();
            }
            catch (Exception e)
            {
                Console.WriteLine("Login Exception: " + e.Message);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            Log.Warn(tag, "Project event status " + IXWSDataAccess.sharedInstance().eventStatus);
            // Also runs right after OnCreate, so a user already signed in never stays on this
            // screen.
            if (IXWSDataAccess.sharedInstance().eventStatus == 1)
            {
                this.Finish();
            }
        }

        public void LoadData()
        {
            MenuBar.SetBackgroundColor(Colors.mainColor());
            tierModel.getCurrentTier(CTKernel.stringFromTimestamp(DateTime.Now));
            // Registration and LinkedIn buttons are hidden, leaving email login and password
            // recovery as the reachable actions.
            register.Visibility = Android.Views.ViewStates.Gone;
            linkedinButton.Visibility = Android.Views.ViewStates.Gone;
            //getting id from preScreen
            prevScreenID = Intent.GetStringExtra("id_pant");
            if (prevScreenID != null)
            {
                if (prevScreenID.Equals("3"))
                {
                    id_conference = Intent.GetStringExtra("id_calendar");
                }
                if (prevScreenID.Equals("4"))
                {
                    conferenceID = Intent.GetStringExtra("id_calendar");
                    screen = Intent.GetStringExtra("screen");
                    pant = Intent.GetStringExtra("pant");
                }
            }
            else
            {
                // Treated as screen "1", so a successful login opens ProfileActivity.
                prevScreenID = "1";
            }
            // Message precedence: empty field, then invalid email, then any server text in
            // jsonMessage, then the result code, where 1 means sent. Any other code also empties
            // the email field. Example: a valid email answered with code 0 and no message shows
            // the retry error and clears the field.
            forgotPassword.Click += (sender, e) =>
            {
                int forgotResult = 0;
                string message = "";
                string email = etEmail.Text;
                string jsonMessage = null;
                if (etEmail.Text == "")
                {
                    message = "Ingrese su email y presione el botón para recuperar su contraseña nuevamente";
                }
                else
                {
                    if (registerModel.validateEmail(email))
                    {
                        forgotResult = model.forgotPassword(email, ref jsonMessage);
                        if (jsonMessage != null)
                            message = jsonMessage;
                        else if (forgotResult == 1)
                            message = "Se ha enviado email de recuperación exitosamente.";
                        else
                        {
                            etEmail.Text = "";
                            message = "Ha ocurrido un error, por favor intente de nuevo";
                        }

                    }
                    else
                    {
                        message = "Ingrese un email válido";
                    }
                }

                this.messageWindow(message);
            };
            // Codes 1 to 3 navigate and show nothing; -1, -2, -3 and any other value show a long
            // toast with the matching text.
            login.Click += (sender, e) =>
            {
                string email = etEmail.Text;
                string password = etPassword.Text;
                string responseText = null;
                int loginResult = model.loginUser(email, password, ref responseText);
                string resultMessage = null;
                switch (loginResult)
                {
                    case 1: //1 = success
                        this.openWindow(this.prevScreenID);
                        break;
                    case 2: //2 = usuario no registrado al evento
                        this.openRegister();
                        break;
                    case 3: // payment pending
                        this.openPayment();
                        break;
                    case -1:
                        resultMessage = "Usuario o contraseña incorrectos."; //-1 = incorrect user and/or password 
                        break;
                    case -2: //-2 = deactivated user
                        resultMessage = "Usuario desactivado.";
                        break;
                    case -3: //-3 = exceeded number of attempts
                        resultMessage = "Ha excedido el numero de intentos permitidos.";
                        break;
                    default:
                        resultMessage = "Error desconocido.";
                        break;
                }
                if (resultMessage != null)
                {
                    Toast.MakeText(this, resultMessage, ToastLength.Long).Show();
                }
            };
            FindViewById<ImageButton>(Resource.Id.bttnMenuBar).Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        /// <summary>
        /// Builds a one-button alert and shows it through RunOnUiThread; the button only closes it.
        /// </summary>
        private void messageWindow(string message) {
            AlertDialog.Builder errorAlert = new AlertDialog.Builder(this);
            errorAlert.SetMessage(message);
            errorAlert.SetPositiveButton("Aceptar", (senderAlert, args) =>
            {
                return;
            });

            RunOnUiThread(() =>
            {
                errorAlert.Show();
            });
        }

        /// <summary>
        /// Handles the LinkedIn authenticator result; a failed or cancelled authentication does
        /// nothing. The loginAction handler is attached before loginLinkedIn is called. Status 1
        /// with event_status 1 goes through openWindow, -1 opens payment and -2 opens register. Any
        /// other status shows the server's message or a generic error.
        /// </summary>
        void linkedInAuthCompleted(object sender, AuthenticatorCompletedEventArgs eventArgs)
        {
            if (eventArgs.IsAuthenticated)
            {
                progressLogin = new ProgressDialog(this);
                progressLogin.Indeterminate = true;
                progressLogin.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressLogin.SetMessage("Iniciando sesión...");
                progressLogin.Show();

                model.loginAction += delegate (IDictionary<string, JsonValue> obj)
                {
                    Log.Warn(tag, "Event status " + obj["status"]);
                    if ((Int32)obj["status"] == 1)
                    {
                        if ((Int32)obj["event_status"] == 1)
                        {
                            this.openWindow(this.prevScreenID);
                        }
                        else if ((Int32)obj["event_status"] == -1)
                        {
                            this.openPayment();
                        }
                        if ((Int32)obj["event_status"] == -2)
                        {
                            this.openRegister();
                        }
                    }
                    else
                    {
                        if (obj.ContainsKey("message"))
                        {
                            this.messageWindow((String)obj["message"]);
                        }
                        else
                        {
                            this.messageWindow("Ha ocurrido un error.");
                        }
                    }
                };

                model.loginLinkedIn(eventArgs);

                // Dismissed as soon as loginLinkedIn returns.
                progressLogin.Dismiss();
            }
        }

        /// <summary>
        /// Both branches finish this activity; only id "1" also starts ProfileActivity, any other
        /// id returns to the caller. Calling Finish before StartActivity still lets the new
        /// activity start.
        /// </summary>
        public void openWindow(String id)
        {
            // to home
            if (id == "1")
            {
                this.Finish();
                Intent i = new Intent(this, typeof(ProfileActivity));
                this.StartActivity(i);
            }
            else
            {
                this.Finish();
            }
        }
        public void openRegister()
        {
            Intent i = new Intent(this, typeof(RegisterActivity));
            this.StartActivity(i);
        }

        public void openPayment()
        {
            Intent i = new Intent(this, typeof(PaymentFormActivity));
            this.StartActivity(i);
        }

        /// <summary>
        /// After the default handling finishes this screen, MainMenuViewActivity is started.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();

            Intent i = new Intent(this, typeof(MainMenuViewActivity));
            this.StartActivity(i);
        }
    }
}
