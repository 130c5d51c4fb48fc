/*
 * Shows one speaker's profile and the conferences they take part in, using the speaker id passed
 * in the starting intent. OnCreate reads the intent extras and starts a background thread. On that
 * thread, loadDatas fetches the speaker and their conferences from the local database, then queues
 * building the list, its header and the click handling onto the UI thread. The profile sits in a
 * non-selectable list header, so list positions are one ahead of conferenceIds. Tapping a row
 * opens the conference detail screen with that conference's id and the pant extra.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Zallabex;

using FFImageLoading;
using FFImageLoading.Transformations;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Zallabex.Droid

{
    [Activity(Label = "Ponentes", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SpeakerInfoActivity : Activity
    {
        /// <summary>
        /// Filled by loadDatas on the worker thread and read later inside the RunOnUiThread
        /// callback.
        /// </summary>
        SSpeaker speakerRow;
        private string conferenceID = "";
        private List<SConference> conferenceRows;

        /// <summary>
        /// Conference ids in list order, filled on the UI thread; the click handler maps a row to
        /// its id through this array.
        /// </summary>
        private string[] conferenceIds;

        // Instancias del Listview
        ListView lvConferences;
        ConferencesAdapter adapterConference;

        // Instancias de los textview dentro del header
        TextView tvSpeakerName;
        TextView tvSectorText;
        TextView tvEnterpriseText;
        TextView tvPositionText;
        TextView tvRecognizedText;
        FFImageLoading.Views.ImageViewAsync imgSpeakerPhoto;

        int id_speaker;
        int id_sector;

        /// <summary>
        /// Both are read from the intent; only pant is passed on to the next activity.
        /// </summary>
        string screen1,pant;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Speaker_Info);

            // Se optiene de parametro el id del evento que toco, para obtener la informacion del evento correspondiente
            this.conferenceID = Intent.GetStringExtra("id_calendar");
            // GetIntExtra returns the supplied default, -1, when the extra is missing.
            id_speaker = Intent.GetIntExtra("id_speaker",-1);      
            id_sector = Intent.GetIntExtra("id_sector",-1);
            screen1 = Intent.GetStringExtra("screen1");
            pant = Intent.GetStringExtra("pant");

            lvConferences = FindViewById<ListView>(Resource.Id.lvEventSpeaker);


            // The database read runs off the UI thread, and views are touched only inside the
            // RunOnUiThread callback in loadDatas.
            synchronize();
        }

        public void synchronize()
        {
            // No reference to the thread is kept; it ends when loadDatas returns.
            Thread refreshThread = new Thread(loadDatas);
                refreshThread.Start();
        }

        public void loadDatas()
        {

            // The int id is turned back into a string for the lookup, so speaker 42 is fetched as
            // "42".
            speakerRow = IXSQLDataAccess.sharedInstance().getObjectAt<SSpeaker>(Convert.ToString(id_speaker));
            conferenceRows = speakerRow.getChildConferences();

            // Everything below touches views, so it is queued to the UI thread once the data is
            // loaded.
            RunOnUiThread(() => {

                // The parallel arrays share one index, cuantos, so row n of the list and
                // conferenceIds[n] describe the same conference.
                string[] eventosActividad = new string[conferenceRows.Count];
                string[] eventosTitulo = new string[conferenceRows.Count];
                string[] eventosFecha = new string[conferenceRows.Count];
                string[] eventosHora = new string[conferenceRows.Count];
                string[] eventosSede = new string[conferenceRows.Count];
                conferenceIds = new string[conferenceRows.Count];
                int cuantos = 0;
                // ToArray takes a snapshot of the list before iterating over it.
                foreach (SConference conference in conferenceRows.ToArray())
                {

                    // "D" is the long date pattern and "t" the short time pattern of the current
                    // culture.
                    string fecha = conference.start_time.ToString("D");
                    string hora = conference.start_time.ToString("t");
                    // Agrega los valores al arreglo.
                    eventosActividad[cuantos] = conference.getKindName();
                    eventosTitulo[cuantos] = conference.title;
                    eventosFecha[cuantos] = fecha;
                    eventosHora[cuantos] = hora;
                    eventosSede[cuantos] = conference.place;
                    conferenceIds[cuantos] = conference.id.ToString();
                    cuantos = cuantos + 1;
                }

                // Crea la lista de eventos
                List<GetterAndSetterConferences> eventosPonente = new List<GetterAndSetterConferences>();
                // Añade los valores al get and set
                for (int i = 0; i < eventosActividad.Length; i++)
                {

                    eventosPonente.Add(new GetterAndSetterConferences(eventosActividad[i], eventosTitulo[i], eventosFecha[i], eventosHora[i], eventosSede[i]));
                }

                // Comienza poner uso la lista
                adapterConference = new ConferencesAdapter(this, eventosPonente);
                // Reconoce el listview como la liasta
                lvConferences.Adapter = adapterConference;
                // Al hacer click en un evento de la lista
                lvConferences.ItemClick += (sender, e) =>
                {
                    // Abre el siguiente activity, mediante un metodo  
                    openCalendarInfo(conferenceIds[e.Position-1]);
                };



            // Inicializa el header del listview
            View header = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.Speaker_Data, null, false);
            RelativeLayout lytRow = header.FindViewById<RelativeLayout>(Resource.Id.lytSpeakerData);
            TextView titleSectors = (TextView)header.FindViewById(Resource.Id.lblSectors);
            TextView titleEnterprise = (TextView)header.FindViewById(Resource.Id.lblEnterprise);
            TextView titlePosition = (TextView)header.FindViewById(Resource.Id.lblPosition);
            TextView titleKnown = header.FindViewById<TextView>(Resource.Id.txtKnow);
            // Todos los textview y imageview que estan dentro del headers'
            tvSpeakerName = (TextView)header.FindViewById(Resource.Id.txtSpeakerName);
            tvSectorText = (TextView)header.FindViewById(Resource.Id.txtSectors);
            tvEnterpriseText = (TextView)header.FindViewById(Resource.Id.txtEnterprise);
            tvPositionText = (TextView)header.FindViewById(Resource.Id.txtPosition);
            imgSpeakerPhoto = header.FindViewById<FFImageLoading.Views.ImageViewAsync>(Resource.Id.imgSpeakerPhoto);
                Android.Webkit.WebView web_about = header.FindViewById<Android.Webkit.WebView>(Resource.Id.web_about);

                titleSectors.SetTextColor(Zallabex.Colors.mainColor());
                titleEnterprise.SetTextColor(Zallabex.Colors.mainColor());
                titlePosition.SetTextColor(Zallabex.Colors.mainColor());
                lytRow.SetBackgroundColor(Zallabex.Colors.mainColor());
                titleKnown.SetTextColor(Zallabex.Colors.mainColor());

                // ToUpper uses the current culture's casing rules.
                tvSpeakerName.Text = speakerRow.name.ToUpper ();
                tvSectorText.Text = speakerRow.getSectorName();
                tvEnterpriseText.Text = speakerRow.company;
                tvPositionText.Text = speakerRow.position;

                String info = "<html><body style='text-align:justify; color:#65686D'>"
                             + speakerRow.known_by +
                             "</body></html>";
                // With null base and history URLs, the string is loaded directly as a UTF-8 HTML
                // page.
                web_about.LoadDataWithBaseURL(null, info, "text/html", "utf-8", null);


                // The sector row is hidden for null, empty or a single space. For example, " "
                // hides it, but "  " with two spaces shows it.
                if (speakerRow.getSectorName() != null && speakerRow.getSectorName() != " " && speakerRow.getSectorName() != "")
                {
                    titleSectors.Visibility = ViewStates.Visible;
                    tvSectorText.Visibility = ViewStates.Visible;
                }
                else
                {
                    titleSectors.Visibility = ViewStates.Gone;
                    tvSectorText.Visibility = ViewStates.Gone;
                }

                // Company and position are hidden only for null or empty values; whitespace still
                // shows them.
                if (speakerRow.company != null && speakerRow.company != "")
                {
                    titleEnterprise.Visibility = ViewStates.Visible;
                    tvEnterpriseText.Visibility = ViewStates.Visible;
                }
                else
                {
                    titleEnterprise.Visibility = ViewStates.Gone;
                    tvEnterpriseText.Visibility = ViewStates.Gone;
                }

                if (speakerRow.position != null && speakerRow.position != "")
                {
                    titlePosition.Visibility = ViewStates.Visible;
                    tvPositionText.Visibility = ViewStates.Visible;
                }
                else
                {
                    titlePosition.Visibility = ViewStates.Gone;
                    tvPositionText.Visibility = ViewStates.Gone;
                }

             string photoURL = CTKernel.imageStringURL(speakerRow.image_name);

             // With no URL, the default avatar drawable is shown. Otherwise the image loads
             // asynchronously, is cropped to a circle and is retried up to 3 times with a 200 ms
             // delay.
             if (!string.IsNullOrEmpty(photoURL))
             {
                 ImageService.Instance.LoadUrl(photoURL)
                  .Transform(new FFImageLoading.Transformations.CircleTransformation()).Retry(3, 200).Into(imgSpeakerPhoto);
             }
             else
             {
                 imgSpeakerPhoto.SetImageResource(Resource.Drawable.avatar);
             }
             // The header must be added, not selectable, for the -1 shift in the click handler to hold.
             lvConferences.AddHeaderView(header, null, false);

            // These views belong to the activity layout, not the list header, so they are looked
            // up on the activity.
            var headerLayout = FindViewById<RelativeLayout> (Resource.Id.lytHeaderDialog);
            headerLayout.SetBackgroundColor (Zallabex.Colors.mainColor ());

            var btnMenu = FindViewById<ImageButton> (Resource.Id.header_menu_btn);
            // Opens the shared lateral menu dialog over this activity.
            btnMenu.Click += (a, b) => {
                LateralMenu.sharedInstance().openDialog(this);
            };

            });
        }

        /// <summary>
        /// Goes from dp to pixels: 10 dp at density 2.0 gives 20 px.
        /// </summary>
        private int DpToPixels(int dp)
        {
            return (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip,
                dp, this.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Starts the detail activity with the conference id, the flag "si" under "screen", and the
        /// pant value this screen received.
        /// </summary>
        public void openCalendarInfo(string id)
        {

            string screen = "si";
            // Se crea la instancia del activity de la informacion del evento
            var intent = new Intent(this, typeof(CalendarDetailViewActivity));
            // Se le agregan parametros para pasar la clave de ese evento
            intent.PutExtra("id_calendar", id);
            intent.PutExtra("screen", screen);//Bandera para el boton CANCELAR
            intent.PutExtra("pant", pant);
            // Se inicia el siguiente activity
            StartActivity(intent);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

    }
}
