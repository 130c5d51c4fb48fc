/*
 * Collects a contact request on a portrait screen and sends it as JSON. OnCreate binds the views
 * and colors them with the main color. When the current user can be read, it prefills the personal
 * fields from that user. It then wires the two contact-method buttons, the send button and the
 * menu button. On send, ValidateString copies every field into the string fields and checks their
 * lengths, and ValidateEmail then checks the address against its confirmation. Only when both pass
 * are the copied values serialized and handed to the about model; either reply closes this screen
 * and opens the response screen with a result code.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    [Activity(Label = "ContactUsLayoutActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ContactUsLayoutActivity : Activity
    {
        /// <summary>
        /// Snapshots of the form taken by ValidateString. SendButton_Click serializes these, not
        /// the live views, so validation must fill them first.
        /// </summary>
        private string name;
        private string lastName;
        private string email;
        private string emailConfirm;
        private string phone;
        private string position;
        private string company;
        private string country;
        private string message;
        private string aboutUs;

        /// <summary>
        /// Contact method sent as contactby. OnCreate sets it to Email, and the two section buttons
        /// switch it between Teléfono and Email.
        /// </summary>
        private string contactBy;

        private EditText nameText;
        private EditText lastNameText;
        private EditText emailText;
        private EditText emailConfirmText;
        private EditText phoneText;
        private EditText companyText;
        private EditText positionText;
        private EditText countryText;
        private TextView aboutText;
        private TextView contactText;
        private TextView contactTitle;
        private TextView messageText;
        private TextView errorLabel;
        private Button phoneButton;
        private Button emailButton;
        private Button sendButton;

        /// <summary>
        /// Supplies the logged-in user that prefills the form.
        /// </summary>
        ProfileViewModel model = new ProfileViewModel();
        private AboutViewModel aboutModel = new AboutViewModel();
        /// <summary>
        /// Used here only for its email format check.
        /// </summary>
        private RegisterViewModel registerModel = new RegisterViewModel();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ContactUsLayout);

            nameText = FindViewById<EditText>(Resource.Id.nameEditText);
            lastNameText = FindViewById<EditText>(Resource.Id.lastNameEditText);
            emailText = FindViewById<EditText>(Resource.Id.emailEditText);
            emailConfirmText = FindViewById<EditText>(Resource.Id.emailConEditText);
            phoneText = FindViewById<EditText>(Resource.Id.phoneEditText);
            companyText = FindViewById<EditText>(Resource.Id.companyEditText);
            positionText = FindViewById<EditText>(Resource.Id.positionEditText);
            countryText = FindViewById<EditText>(Resource.Id.countryEditText);
            messageText = FindViewById<TextView>(Resource.Id.textViewMessage);

            errorLabel = FindViewById<TextView>(Resource.Id.errorLabel);

            contactTitle = FindViewById<TextView>(Resource.Id.contactTitle);
            aboutText = FindViewById<TextView>(Resource.Id.questionLabel);
            contactText = FindViewById<TextView>(Resource.Id.contactLabel);

            phoneButton = FindViewById<Button>(Resource.Id.phoneButton);
            emailButton = FindViewById<Button>(Resource.Id.emailButton);
            sendButton = FindViewById<Button>(Resource.Id.sendButton);

            RelativeLayout navBar = FindViewById<RelativeLayout>(Resource.Id.topViewBackgroundLayout);

            navBar.SetBackgroundColor(Colors.mainColor());

            contactTitle.SetTextColor(Colors.mainColor());
            emailButton.SetBackgroundColor(Colors.mainColor());
            contactText.SetTextColor(Colors.mainColor());

            sendButton.SetTextColor(Colors.mainColor());

            // Email is the default, matching the email button that was given the main-color
            // background just above.
            contactBy = "Email";

            // Reading the user can throw when no one is logged in, and the catch then leaves the
            // fields empty so the form can still be filled by hand. The confirmation, message and
            // about fields are not prefilled, so the address is always typed twice.
            try
            {
                SUser user = model.getCurrentUser();

                nameText.SetText(user.first_name, TextView.BufferType.Editable);
                lastNameText.SetText(user.last_name, TextView.BufferType.Editable);
                emailText.SetText(user.email, TextView.BufferType.Editable);
                phoneText.SetText(user.office_phone, TextView.BufferType.Editable);
                companyText.SetText(user.company, TextView.BufferType.Editable);
                positionText.SetText(user.position, TextView.BufferType.Editable);
                countryText.SetText(user.country, TextView.BufferType.Editable);
            }
            catch (Exception) { Console.WriteLine("Not logged yet."); }

            phoneButton.SetTextColor(Colors.mainColor());

            // Selecting phone gives its button the main-color background and white text. The email
            // button gets the other section drawable and main-color text, and the email handler
            // below does the mirror image.
            phoneButton.Click += delegate
            {
                contactBy = "Teléfono";
                phoneButton.Background = GetDrawable(Resource.Drawable.leftSectionButton);
                phoneButton.SetBackgroundColor(Colors.mainColor());
                emailButton.Background = GetDrawable(Resource.Drawable.rightSectionButton);

                phoneButton.SetTextColor(Android.Graphics.Color.White);

                emailButton.SetTextColor(Colors.mainColor());
            };

            emailButton.Click += delegate
            {
                contactBy = "Email";
                phoneButton.Background = GetDrawable(Resource.Drawable.rightSectionButton);

                phoneButton.SetTextColor(Colors.mainColor());

                emailButton.Background = GetDrawable(Resource.Drawable.leftSectionButton);
                emailButton.SetTextColor(Android.Graphics.Color.White);
                emailButton.SetBackgroundColor(Colors.mainColor());
            };

            sendButton.Click += SendButton_Click;

            ImageButton menuBtn = FindViewById<ImageButton>(Resource.Id.menuButton);

            menuBtn.Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        /// <summary>
        /// The two checks run in order and short-circuit. If a length check fails, the email is not
        /// checked and the label keeps the length message.
        /// </summary>
        private void SendButton_Click(object sender, EventArgs e)
        {
            if (ValidateString() && ValidateEmail())
            {
                errorLabel.Text = "";
                // The values go through the JSON serializer, so a quote or backslash typed in any
                // field stays inside its own string. The event id is sent as a number.
                string json = CTKernel.jsonSerialize(new Dictionary<string, object> {
                    { "first_name", name },
                    { "last_name", lastName },
                    { "email", email },
                    { "phone", phone },
                    { "event_id", Convert.ToInt64(IXWSDataAccess.eventID) },
                    { "company", company },
                    { "position", position },
                    { "country", country },
                    { "message", message },
                    { "aboutus", aboutUs },
                    { "contactby", contactBy }
                });

                // A non-null reply counts as sent and maps to result code 0, and null maps to 2.
                // The screen finishes before the response screen opens, so Back from there does
                // not return to this form.
                if (aboutModel.ContactSendMail(json) != null)
                {
                    Finish();

                    Intent intent = new Intent(this, typeof(ResponseViewActivity));

                    intent.PutExtra("controllerResponse", 0);

                    StartActivity(intent);
                }
                else
                {
                    Finish();

                    Intent intent = new Intent(this, typeof(ResponseViewActivity));
                    intent.PutExtra("controllerResponse", 2);
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Copies every field's current text into the fields above and rejects the first one
        /// shorter than 3 characters, writing its message to the error label. The checks run in the
        /// order shown: with name Ana and last name Li, the last-name message appears and later
        /// fields are not checked. The email fields are copied here but not checked, and
        /// ValidateEmail relies on this copy having run.
        /// </summary>
        public bool ValidateString()
        {
            message = messageText.Text;
            aboutUs = aboutText.Text;

            name = nameText.Text;
            lastName = lastNameText.Text;
            phone = phoneText.Text;
            company = companyText.Text;
            position = positionText.Text;
            country = countryText.Text;
            email = emailText.Text;
            emailConfirm = emailConfirmText.Text;

            if (name.Length < 3)
            {
                errorLabel.Text = "Ingrese un nombre válido";
                return false;
            }
            if (lastName.Length < 3)
            {
                errorLabel.Text = "Ingrese un apellido válido";
                return false;
            }
            if (phone.Length < 3)
            {
                errorLabel.Text = "Ingrese un número telefónico válido";
                return false;
            }
            if (company.Length < 3)
            {
                errorLabel.Text = "Ingrese una compañía válida";
                return false;
            }
            if (position.Length < 3)
            {
                errorLabel.Text = "Ingrese puesto válido";
                return false;
            }
            if (country.Length < 3)
            {
                errorLabel.Text = "Ingrese país válido";
                return false;
            }
            if (message.Length < 3)
            {
                errorLabel.Text = "Mensaje inválido";
                return false;
            }
            if (aboutUs.Length < 3)
            {
                errorLabel.Text = "Respuesta inválida";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only when the model's format check passes and the confirmation matches exactly,
        /// case included. A format failure returns false without setting a message here.
        /// </summary>
        public bool ValidateEmail()
        {
            if (registerModel.validateEmail(email))
            {
                if (email == emailConfirm)
                    return true;

                errorLabel.Text = "El email no coincide";
                return false;
            }
            else
                return false;
        }




        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

    }
}
