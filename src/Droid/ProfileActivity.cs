/*
 * Shows the signed-in user's profile from ProfileViewModel.getCurrentUser, with edit, QR code and
 * log-out buttons tinted in the main color. OnCreate binds the views and styles the buttons.
 * LoadView colors the labels and sends the user to LoginActivity with id_pant "1" if eventStatus
 * is not 1. It then wires the buttons and fills the fields through loadDatas. Editing and logging
 * out both finish this activity before opening the next screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using FFImageLoading.Transformations;
using Android.Runtime;
using Android.Views;
using System.IO;

namespace Zallabex.Droid
{
    [Activity(Label = "ProfileActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProfileActivity : Activity
    {
        ProfileViewModel model = new ProfileViewModel();

        SUser currentUser;

        TextView tvNamePerfil, tvCountryText, tvPhoneText, tvMailText, tvCompanyText, tvPositionText;

        TextView tvCompany, tvPosition, tvCountry, tvMail, tvPhone;

        RelativeLayout menuBar, Separator;

        Button btnLogOut, qrBtn, btnpicture;

        public static Java.IO.File _file;

        public static Java.IO.File _dir;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ProfileLayout);

            menuBar = (RelativeLayout)FindViewById(Resource.Id.menuBar);
            Separator = (RelativeLayout)FindViewById(Resource.Id.Separator);

            tvNamePerfil = (TextView)FindViewById(Resource.Id.tvNamePerfil);
            tvCountryText = (TextView)FindViewById(Resource.Id.tvCountryText);
            tvMailText = (TextView)FindViewById(Resource.Id.tvMailText);
            tvCompanyText = (TextView)FindViewById(Resource.Id.tvCompanyText);
            tvPositionText = (TextView)FindViewById(Resource.Id.tvPositionText);
            tvPhoneText = (TextView)FindViewById(Resource.Id.tvPhoneText);

            btnLogOut = (Button)FindViewById(Resource.Id.btnLogOut);
            qrBtn = (Button)FindViewById(Resource.Id.qrButton);
            btnpicture = (Button)FindViewById(Resource.Id.btnpicture);

            tvCompany = (TextView)FindViewById(Resource.Id.tvCompany);
            tvPosition = (TextView)FindViewById(Resource.Id.tvPosition);
            tvCountry = (TextView)FindViewById(Resource.Id.tvCountry);
            tvMail = (TextView)FindViewById(Resource.Id.tvMail);
            tvPhone = (TextView)FindViewById(Resource.Id.tvPhone);

            Drawable buttonBackground = ResourcesCompat.GetDrawable(btnpicture.Resources, Resource.Drawable.green_parrallelogram, null);
            buttonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            btnpicture.SetBackgroundDrawable(buttonBackground);

            Drawable qrButtonBackground = ResourcesCompat.GetDrawable(btnpicture.Resources, Resource.Drawable.green_parrallelogram, null);
            qrButtonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            qrBtn.SetBackgroundDrawable(qrButtonBackground);

            Drawable logOutButtonBackground = ResourcesCompat.GetDrawable(btnpicture.Resources, Resource.Drawable.green_parrallelogram, null);
            logOutButtonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            btnLogOut.SetBackgroundDrawable(logOutButtonBackground);

            btnpicture.Click += Btnpicture_Click;

            // Exceptions from LoadView are caught and dropped, leaving the screen as far as it
            // got.
            try
            {
                LoadView();
            }
            catch (Exception e)
            {
                var msg = e.Message;
            }
        }

        public void LoadView()
        {
            menuBar.SetBackgroundColor(Colors.mainColor());
            Separator.SetBackgroundColor(Colors.mainColor());
            tvCompany.SetTextColor(Colors.mainColor());
            tvPosition.SetTextColor(Colors.mainColor());
            tvCountry.SetTextColor(Colors.mainColor());
            tvMail.SetTextColor(Colors.mainColor());
            tvPhone.SetTextColor(Colors.mainColor());

            // Not signed in for the event: this screen closes and login opens with id_pant "1", so
            // a successful login reopens ProfileActivity. The rest of LoadView still runs on the
            // finishing activity.
            if (IXWSDataAccess.sharedInstance().eventStatus != 1)
            {
                this.Finish();
                Intent intent = new Intent(this, typeof(LoginActivity));
                intent.PutExtra("id_pant", "1");
                this.StartActivity(intent);
            }

            qrBtn.Click += delegate
            {
                Intent i = new Intent(this, typeof(QrActivity));
                this.StartActivity(i);
            };

            this.loadDatas();

            // logoutUser runs before login opens; that LoginActivity gets no id_pant, which it
            // treats as "1".
            btnLogOut.Click += delegate
             {
                 model.logoutUser();
                 this.Finish();
                 Intent i = new Intent(this, typeof(LoginActivity));
                 this.StartActivity(i);
             };

            FindViewById<ImageButton>(Resource.Id.bttnMenuBar).Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        /// <summary>
        /// Finishing first keeps this screen off the back stack while the editor is open.
        /// </summary>
        void Btnpicture_Click(object sender, EventArgs e)
        {
            this.Finish();
            Intent i = new Intent(this, typeof(ProfileEditActivity));
            this.StartActivity(i);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

        /// <summary>
        /// Does nothing when getCurrentUser returns null, leaving the layout's default texts and
        /// image.
        /// </summary>
        public void loadDatas()
        {
            currentUser = model.getCurrentUser();
            if (currentUser != null)
            {
                // Joined before upper-casing, so a null first or last name reads as empty.
                tvNamePerfil.Text = (currentUser.first_name + " " + currentUser.last_name).ToUpperInvariant();

                tvCountryText.Text = currentUser.country;

                tvMailText.Text = currentUser.email;

                tvPhoneText.Text = currentUser.mobile_number;

                tvCompanyText.Text = currentUser.company;

                tvPositionText.Text = currentUser.position;

                // A null or empty URL shows the AddImage drawable; otherwise the picture loads as
                // a circle with up to three retries 200 ms apart.
                string imageURL = CTKernel.imageStringURL(currentUser.image_name);

                ImageViewAsync image = FindViewById<ImageViewAsync>(Resource.Id.profileImage);
                if (imageURL != null && imageURL.Length > 0)
                    FFImageLoading.ImageService.Instance.LoadUrl(imageURL).Transform(new CircleTransformation()).Retry(3, 200).Into(image);
                else
                    image.SetImageResource(Resource.Drawable.AddImage);
            }
        }
    }
}
