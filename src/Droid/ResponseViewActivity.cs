/*
 * Result screen shown after a submission. It picks a title, message and icon from the integer
 * extra "controllerResponse". The accept button is tinted with the main color and finishes the
 * screen. Back is ignored, so the button is the way out. Codes 1 to 4 and the two CController
 * access values show fixed success texts. Any other code shows an error title and icon, with the
 * "message" extra or a generic text. Without a current event, nothing is filled in.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using FlyMore_Drukkenguyon_Methode_Conferences.Droid;
using Zallabex.Core;

namespace Zallabex.Droid
{
    [Activity(Label = "ResponseViewActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class ResponseViewActivity : Activity
    {
        AboutViewModel model = new AboutViewModel();

        string message;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_message);

            var layoutHeader = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            layoutHeader.SetBackgroundColor(Colors.mainColor());
            
            // Tag for the single warning log written before the switch.
            var TAG = "LinkedInProcess";

            var title = this.FindViewById<TextView>(Resource.Id.txtTitle);
            var txtMessage = this.FindViewById<TextView>(Resource.Id.content);
            var icon = this.FindViewById<ImageView>(Resource.Id.icon);
            var btnAccept = this.FindViewById<Button>(Resource.Id.botonAceptar);

            title.SetTextColor(Colors.mainColor());

            Drawable buttonDrawable = ResourcesCompat.GetDrawable(btnAccept.Resources, Resource.Drawable.button, null);
            // SrcAtop paints the main color over the drawable's opaque pixels only, so the button
            // keeps its shape and corners.
            buttonDrawable.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            btnAccept.SetBackgroundDrawable(buttonDrawable);

            // Tapping accept only closes this screen.
            btnAccept.Click += (object sender, EventArgs e) =>
            {
                // create new intent
                Intent intent = new Intent(this, typeof(ResponseViewActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                this.Finish();
            };

            // With no current event the text and icon stay unset; the button still closes the
            // screen.
            if (this.model.getEvent() == null)
            {
                return;
            }
            // A missing extra reads as 0.
            int controllerResponse = Intent.GetIntExtra("controllerResponse", 0);

            message = Intent.GetStringExtra("message");

            Log.Warn(TAG, "Control response " + controllerResponse);

            // Each case sets the title, the text and the icon. Only the default branch uses the
            // error icon.
            switch (controllerResponse)
            {
                case 1:
                    title.Text = "Datos enviados";
                    txtMessage.Text = "Hemos recibido sus datos correctamente. Uno de nuestros ejecutivos comerciales se pondrá en contacto con usted a la brevedad. Agradecemos su interés por ser nuestro patrocinador.";
                    icon.SetImageResource(Resource.Drawable.icon_success);
                    break;
                case 2:
                    title.Text = "Datos enviados";
                    txtMessage.Text = "Hemos Recibido sus datos. Uno de nuestros ejecutivos se pondrá en contacto a la brevedad.";
                    icon.SetImageResource(Resource.Drawable.icon_success);
                    break;
                case 3:
                    title.Text = "GRACIAS";
                    txtMessage.Text = "Su evaluación ha sido correctamente enviada";
                    icon.SetImageResource(Resource.Drawable.icon_success);
                    break;
                case 4:
                    title.Text = "GRACIAS";
                    txtMessage.Text = " Sus respuestas han sido enviadas";
                    icon.SetImageResource(Resource.Drawable.icon_success);
                    break;
                // As case labels, the cast CController values must be constants that differ from 1
                // to 4, or the switch would not compile.
                case (int)CController.ACCESS_NOT_CREATED:
                    title.Text = "Pre-registro finalizado";
                    txtMessage.Text = "Se han enviado a su correo electrónico los detalles para que realice su pago. Una vez hecho esto, podrá concluir su registro.";
                    icon.SetImageResource(Resource.Drawable.icon_success);
                    break;
                case (int)CController.ACCESS_CREATED:
                    title.Text = "Registro finalizado";
                    txtMessage.Text = "Ha sido enviada la confirmación de su transacción por email.";
                    icon.SetImageResource(Resource.Drawable.icon_success);
                    break;
                default:
                    title.Text = "Lo sentimos";
                    icon.SetImageResource(Resource.Drawable.icon_error);
                    // The "message" extra is used only here; GetStringExtra gives null when it was
                    // not passed, which selects the generic text.
                    if (message != null)
                    {
                        txtMessage.Text = message;
                    }
                    else
                    {
                        txtMessage.Text = "Ha ocurrido un error, por favor intente de nuevo";
                    }

                    break;
            }
        }

        /// <summary>
        /// Left empty so Back does nothing here.
        /// </summary>
        public override void OnBackPressed()
		{
			
		}
    }
}
