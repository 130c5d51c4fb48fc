/*
 * Takes payment for the current event: it shows the current tier price, lets a promotional code
 * lower it, and sends the payment through the chosen method. PaymentOptionsListActivity picks the
 * method and writes it onto the shared PaymentViewModel, and OnResume reads it back to label the
 * choice and show the card fields for kind 3. At finish, kind 7 goes through PayPal and returns
 * via OnActivityResult, and any other kind is posted at once. The outcome is shown through
 * showResultActivity. finalPrice holds the amount sent and changes as codes are validated or
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Json;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Zallabex.Core;

using Com.Paypal.Android.Sdk.Payments;
using Android.Graphics.Drawables;
using Android.Support.V4.Content.Res;


namespace Zallabex.Droid
{
    /// <summary>
    /// Portrait-only screen whose Up navigation leads to RegisterActivity.
    /// </summary>
    [Activity(Label = "PaymentFormActivity", ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(RegisterActivity))]
    public class PaymentFormActivity : Activity
    {
        private TextView paymentMethodTitleText;
        private TextView paymentAnswerText;
        private TextView cardNumberText;
        private TextView cardNameText;
        private TextView cvvText;
        private TextView expirationText;
        private TextView eventNameText;
        private TextView priceText;
        private TextView totalText;
        private TextView promotionalCodeText;
        private EditText cardNumberAnswerText;
        private EditText cardNameAnswerText;
        private EditText cvvAnswerText;
        private EditText expirationAnswerText;
        private Button finishButton;
        private Button paymentMethodButton;
        /// <summary>
        /// Bound to the cardNameView layout; it is only painted with the main color.
        /// </summary>
        private RelativeLayout lineColor;
        private RelativeLayout cardView;
        private RelativeLayout separatorLine;
        private String promocode;
        /// <summary>
        /// Gates the finish button together with a chosen method; it is set true in OnCreate, when
        /// a code validates, and when the invalid-code dialog is dismissed.
        /// </summary>
        private bool codeValidation;

        /// <summary>
        /// Shared instance that PaymentOptionsListActivity writes the chosen method into; its
        /// paymentMethod and eventTier drive the pricing and payment steps here.
        /// </summary>
        private PaymentViewModel model = PaymentViewModel.sharedInstance();
        private EventTierViewModel tierModel = new EventTierViewModel();
        /// <summary>
        /// Its promotionalCode is non-null only while a validated code is applied to finalPrice.
        /// </summary>
        private PollViewModel pollModel = PollViewModel.sharedInstance();
        private RegisterViewModel registerModel = new RegisterViewModel();
        private ProfileViewModel userModel = new ProfileViewModel();

        private string tag = "LinkedInProcess";

        /// <summary>
        /// Amount charged: the tier price, or that price less a validated code's discount; it stays
        /// 0 when no tier was found, and then the finish button is disabled.
        /// </summary>
        private decimal finalPrice;
        /// <summary>
        /// Built in SetupPayPal and handed to both the PayPal service and PayPal's payment
        /// activity.
        /// </summary>
        private PayPalConfiguration config;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.PaymentForm);

            // Find objects references
            paymentMethodTitleText = FindViewById<TextView>(Resource.Id.paymentMethodTitleText);

            paymentAnswerText = FindViewById<TextView>(Resource.Id.paymentAnswerText);
            cardNumberText = FindViewById<TextView>(Resource.Id.cardNumberText);
            cardNumberAnswerText = FindViewById<EditText>(Resource.Id.cardNumberAnswerText);
            cardNameText = FindViewById<TextView>(Resource.Id.cardNameText);
            cardNameAnswerText = FindViewById<EditText>(Resource.Id.cardNameAnswerText);
            cvvText = FindViewById<TextView>(Resource.Id.cvvText);
            cvvAnswerText = FindViewById<EditText>(Resource.Id.cvvAnswerText);
            expirationText = FindViewById<TextView>(Resource.Id.expirationText);
            expirationAnswerText = FindViewById<EditText>(Resource.Id.expirationAnswerText);

            eventNameText = FindViewById<TextView>(Resource.Id.eventNameText);
            priceText = FindViewById<TextView>(Resource.Id.priceText);
            totalText = FindViewById<TextView>(Resource.Id.totalText);

            finishButton = FindViewById<Button>(Resource.Id.finishButton);

            lineColor = FindViewById<RelativeLayout>(Resource.Id.cardNameView);
            separatorLine = FindViewById<RelativeLayout>(Resource.Id.separatorLine);
            paymentMethodButton = FindViewById<Button>(Resource.Id.paymentMethodButton);
            cardView = FindViewById<RelativeLayout>(Resource.Id.cardView);

            promotionalCodeText = FindViewById<EditText>(Resource.Id.promotionalCodeText);

            // Configurations
            lineColor.SetBackgroundColor(Colors.mainColor());
            separatorLine.SetBackgroundColor(Colors.mainColor());

            // The plain color is replaced two lines later by the rounded drawable; SrcAtop tints
            // only the drawable's opaque pixels, so the rounded shape survives.
            finishButton.SetBackgroundColor(Colors.mainColor());
            var drawable = ResourcesCompat.GetDrawable(finishButton.Resources, Resource.Drawable.roundbutton, null);
            drawable.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            finishButton.SetBackgroundDrawable(drawable);

            // Card fields start hidden until OnResume finds a kind-3 method.
            HideCardView();
            codeValidation = true;

            paymentMethodButton.Click += PaymentMethodButton_Click;

            promotionalCodeText.FocusChange += PromotionalCodeText_FocusChange;

            finishButton.Click += (a, c) =>
            {
                // Fails when no method is chosen or codeValidation is false, and either case leads
                // to the dialog below.
                if (model.paymentMethod != null && codeValidation)
                {
                    // If the code field has focus, clearing it raises the focus-change handler,
                    // which checks the typed code and updates finalPrice.
                    promotionalCodeText.ClearFocus();
                    // Kind 7 is posted later from OnActivityResult after PayPal approves; every
                    // other kind is posted right here.
                    if (model.paymentMethod.payment_kind_id == 7)
                    {
                        SetupPayPal();
                    }
                    else {
                        // Left empty for kinds other than 3, so those payments send an empty card
                        // entry.
                        Dictionary<string, object> cards = new Dictionary<string, object>();
                        if (model.paymentMethod.payment_kind_id == 3)
                        {
                            // A failed check has already shown its own dialog, so the handler just
                            // stops.
                            if (!cardValidation())
                            {
                                return;
                            }
                            cards.Add("num", cardNumberAnswerText.Text);
                            cards.Add("nam", cardNameAnswerText.Text);
                            cards.Add("cvv", cvvAnswerText.Text);
                            cards.Add("exp", expirationAnswerText.Text);
                        }

                        // Example: a 500 tier with a valid 10 percent code sends total 450 with
                        // the code text and one participant.
                        var paymentParam = new Dictionary<string, object>
                        {
                            {"total",finalPrice },
                            {"method_id", model.paymentMethod.id },
                            {"promotion_code", promotionalCodeText.Text },
                            {"participants", 1 },
                            {"card", cards }
                        };
                        // The returned string picks the result screen: null means no message, and
                        // any other value is shown as a message.
                        string result = registerModel.completeLoggedPayment(model.paymentMethod.payment_kind_id, paymentParam);
                        showResultActivity(result);
                        // The user is logged out only on this path; the PayPal path in
                        // OnActivityResult does not log out.
                        userModel.logoutUser();
                    }
                }
                else {
                    // Spanish user-facing text; the dialog only states that no payment method is
                    // chosen.
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    
                    alert.SetTitle("Registro");
                    alert.SetMessage("Método de pago no seleccionado");

                    alert.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        // The cleared code takes its discount with it.
                        promotionalCodeText.Text = "";
                        dropPromotionalCode();
                    });

                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
            };

            // Getting current event tier cost
            SEvent currentEvent = IXWSDataAccess.sharedInstance().getCurrentEvent();

            // Asks for the tier in effect now, passed as the kernel's timestamp string, and uses
            // the first tier returned.
            var tierList = tierModel.getCurrentTier(CTKernel.stringFromTimestamp(DateTime.Now));

            // This branch is the only place here that sets model.eventTier, which
            // dropPromotionalCode and the code check read for the base price.
            if (tierList.Count > 0 && currentEvent != null)
            {
                model.eventTier = tierList[0];
                eventNameText.Text = currentEvent.name;
                priceText.Text = "$ " + model.eventTier.price;
                totalText.Text = "$ " + model.eventTier.price;
                finalPrice = model.eventTier.price;
            }
            else {
                finishButton.Enabled = false;
            }

            // Common code in every activity
            var topBarLayout = FindViewById<RelativeLayout>(Resource.Id.topBar);
            topBarLayout.SetBackgroundColor(Colors.mainColor());

            var btnMenu = FindViewById<ImageButton>(Resource.Id.main_menu_button);
            btnMenu.Click += (a, c) =>
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        /// <summary>
        /// Runs again after PaymentOptionsListActivity closes, so a method chosen there is labelled
        /// here and toggles the card fields; with no method chosen nothing changes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (model.paymentMethod != null)
            {
                paymentAnswerText.Text = model.paymentMethod.name + " >";
                if (model.paymentMethod.payment_kind_id == 3)
                {
                    ShowCardView();
                }
                else {
                    HideCardView();
                }
            }
        }

        /// <summary>
        /// Only opens the chooser; the choice comes back through the shared model, not as an
        /// activity result.
        /// </summary>
        private void PaymentMethodButton_Click(object sender, EventArgs e)
        {
            var nextActivity = new Intent(this, typeof(PaymentOptionsListActivity));
            StartActivity(nextActivity);
        }

        /// <summary>
        /// Drops an applied promo code with its discount, so the total is the tier price again.
        /// </summary>
        private void dropPromotionalCode()
        {
            pollModel.promotionalCode = null;
            // Example: a 500 tier with a 50-off code showed 450; afterwards the total reads $ 500.
            finalPrice = model.eventTier.price;
            totalText.Text = "$ " + finalPrice.ToString();
        }

        /// <summary>
        /// Acts only when the field loses focus; gaining focus does nothing.
        /// </summary>
        private void PromotionalCodeText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            string eventID = IXWSDataAccess.eventID;

            // A code applied before is dropped with its discount; the code now in the field, if
            // any, is checked again below.
            if (!e.HasFocus && pollModel.promotionalCode != null)
            {
                dropPromotionalCode();
            }

            if (!e.HasFocus && promotionalCodeText.Text.Length > 0)
            {
                // Posts the typed code and the event ID as a two-field JSON object to the
                // validate_code endpoint.
                string data = "{\"code\":\"" + promotionalCodeText.Text + "\", \"event_id\":\"" + eventID + "\"}";
                JsonValue json = IXWSDataAccess.sharedInstance().postJSONRequest("api/payments/validate_code", data);

                // A code counts as valid only with a non-null response whose status is 1; anything
                // else, a null response included, opens the invalid-code dialog.
                if (json != null && json.ContainsKey("status") && (int)json["status"] == 1)
                {
                    JsonValue result = json["result"];
                    pollModel.promotionalCode = promotionalCodeText.Text;
                    codeValidation = true;

                    // A non-zero percent wins over amount; each is compared as text against "0",
                    // then read as a decimal. Example: tier 500 with percent 10 gives 500 -
                    // 500*10/100 = 450; percent "0" with amount 50 gives 450; both "0" leave
                    // finalPrice at the tier price set by the drop above or in OnCreate.
                    if ((string)result["percent"] != "0")
                    {
                        finalPrice = model.eventTier.price - model.eventTier.price * (decimal)result["percent"] / 100;
                    }
                    else if ((string)result["amount"] != "0")
                    {
                        finalPrice = model.eventTier.price - (decimal)result["amount"];
                    }

                    // The price line keeps the undiscounted tier price; only the total shows the
                    // discount.
                    priceText.Text = "$ " + model.eventTier.price.ToString();
                    totalText.Text = "$ " + finalPrice.ToString();
                }
                else {
                    // No discount is applied here and any earlier one was dropped above, so
                    // finalPrice is the tier price while this dialog is open.
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
                    alert.SetTitle("Registro");
                    alert.SetMessage("Código de promoción inválido");

                    alert.SetPositiveButton("Ok", (senderAlert, args) =>
                    {
                        // The field is empty again, and no code is a valid choice.
                        promotionalCodeText.Text = "";
                        codeValidation = true;
                    });

                    Dialog dialog = alert.Create();
                    dialog.Show();

                }

            }
        }

        /// <summary>
        /// Gone rather than invisible, so the hidden card fields take no space in the layout.
        /// </summary>
        public void HideCardView()
        {
            cardNumberText.Visibility = ViewStates.Gone;
            cardNumberAnswerText.Visibility = ViewStates.Gone;
            cardNameText.Visibility = ViewStates.Gone;
            cardNameAnswerText.Visibility = ViewStates.Gone;
            cvvText.Visibility = ViewStates.Gone;
            cvvAnswerText.Visibility = ViewStates.Gone;
            expirationText.Visibility = ViewStates.Gone;
            expirationAnswerText.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Reverses HideCardView for the same eight views.
        /// </summary>
        public void ShowCardView()
        {
            cardNumberText.Visibility = ViewStates.Visible;
            cardNumberAnswerText.Visibility = ViewStates.Visible;
            cardNameText.Visibility = ViewStates.Visible;
            cardNameAnswerText.Visibility = ViewStates.Visible;
            cvvText.Visibility = ViewStates.Visible;
            cvvAnswerText.Visibility = ViewStates.Visible;
            expirationText.Visibility = ViewStates.Visible;
            expirationAnswerText.Visibility = ViewStates.Visible;
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

        private void SetupPayPal()
        {
            // api_user serves as the PayPal client ID; without it the finish button does nothing
            // for kind 7.
            if (model.paymentMethod.api_user == null)
            {
                return;
            }

            // Live environment with the merchant name and policy links; the same config goes to
            // the service and to the payment activity.
            config = new PayPalConfiguration()
                .Environment("live")
                .ClientId(model.paymentMethod.api_user)
                .MerchantName("Harbor Summit Group")
                .MerchantPrivacyPolicyUri(Android.Net.Uri.Parse("http://www.harborsummit.example/page/terms-of-use"))
                .MerchantUserAgreementUri(Android.Net.Uri.Parse("http://www.harborsummit.example/page/terms-of-use"));

            var intent = new Intent(this, typeof(PayPalService));
            intent.PutExtra("com.paypal.android.sdk.paypalConfiguration", config);
            StartService(intent);

            // Pay object
            SEvent currentEvent = IXWSDataAccess.sharedInstance().getCurrentEvent();
            // finalPrice is passed as its decimal text, e.g. 450 becomes BigDecimal "450", so the
            // amount is never turned into a floating-point value; the sale is in MXN and named
            // after the current event.
            PayPalPayment thingsToBuy = new PayPalPayment(new Java.Math.BigDecimal(finalPrice.ToString()), "MXN", currentEvent.name, "sale");

            // Use of service
            var intentPayment = new Intent(this, typeof(PaymentActivity));
            intentPayment.PutExtra("com.paypal.android.sdk.paypalConfiguration", config);
            intentPayment.PutExtra("com.paypal.android.sdk.payment", thingsToBuy);
            // Request code 0 is not checked in OnActivityResult, which handles every result the
            // same way.
            StartActivityForResult(intentPayment, 0);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only an OK result carrying a PaymentConfirmation is handled; a cancelled or empty
            // result leaves the form open unchanged.
            if (resultCode == Result.Ok)
            {
                var confirm = data.GetParcelableExtra("com.paypal.android.sdk.paymentConfirmation");
                if (confirm != null)
                {
                    if (typeof(PaymentConfirmation).IsAssignableFrom(confirm.GetType()))
                    {
                        try
                        {
                            var paymentCon = confirm.JavaCast<PaymentConfirmation>();

                            // Only an approved proof of payment is posted to the server, with
                            // PayPal's payment ID as validation_code; other states are only
                            // logged.
                            if (paymentCon.ProofOfPayment.State == "approved")
                            {
                                // The non-cancelable spinner covers the server call and is
                                // dismissed before the result screen opens.
                                ProgressDialog progress = new ProgressDialog(this);
                                progress.Indeterminate = true;
                                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                                progress.SetMessage("Finalizando pago...");
                                progress.SetCancelable(false);
                                progress.Show();

                                string validation = paymentCon.ProofOfPayment.PaymentId;

                                var paymentParam = new Dictionary<string, object>
                                {
                                    {"total",finalPrice },
                                    {"method_id", model.paymentMethod.id },
                                    {"validation_code", validation },
                                    {"promotion_code", promotionalCodeText.Text },
                                    {"participants", 1 }
                                };
                                string result = registerModel.completeLoggedPayment(model.paymentMethod.payment_kind_id, paymentParam);
                                progress.Dismiss();

                                showResultActivity(result);
                            }

                            Console.WriteLine(paymentCon.ProofOfPayment.PaymentId);
                        }
                        catch (System.Exception e)
                        {
                            // Any failure from the cast to the server call goes to the result
                            // screen with a fixed Spanish error text, which showResultActivity
                            // treats as a message result.
                            Console.WriteLine(e);
                            showResultActivity("Error al guardar metadata");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the result onto ResponseViewActivity's extras: null becomes ACCESS_CREATED when the
        /// event status is 1 and ACCESS_NOT_CREATED otherwise, and any string, error text included,
        /// becomes PAYPAL_ACCESS with that string as message.
        /// </summary>
        private void showResultActivity(string result)
        {
            Intent nextActivity = new Intent(this, typeof(ResponseViewActivity));
            Log.Warn(tag, "Response Activity " + result);

            if (result == null)
            {
                if (IXWSDataAccess.sharedInstance().eventStatus == 1)
                {
                    nextActivity.PutExtra("controllerResponse", (int)CController.ACCESS_CREATED);
                }
                else {
                    nextActivity.PutExtra("controllerResponse", (int)CController.ACCESS_NOT_CREATED);
                }
            }
            else {
                nextActivity.PutExtra("controllerResponse", (int)CController.PAYPAL_ACCESS);
                nextActivity.PutExtra("message", result);
            }
            // This screen is finished before the next one starts, so Back from the result does not
            // return to the form.
            this.Finish();
            StartActivity(nextActivity);
        }

        // Card validation
        public bool cardValidation()
        {
            // Checks lengths only, in the order number, name, CVV, expiration, and stops at the
            // first failure after showing its dialog; characters themselves are never checked.
            // Example: a 15-digit number fails here even if every other field is filled.
            if (cardNumberAnswerText.Text.Length != 16)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage("Verifica el número de tarjeta");

                // The Ok handler only closes the dialog; false has already gone back to the finish
                // handler.
                alert.SetPositiveButton("Ok", (senderAlert, args) =>
                {
                    return;
                });

                Dialog dialog = alert.Create();
                dialog.Show();
                return false;
            }

            if (cardNameAnswerText.Text.Length < 4)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage("Verifica el nombre");

                alert.SetPositiveButton("Ok", (senderAlert, args) =>
                {
                    return;
                });

                Dialog dialog = alert.Create();
                dialog.Show();
                return false;
            }

            // Accepts 3 or 4 characters, e.g. 123 or 1234.
            if (cvvAnswerText.Text.Length < 3 || cvvAnswerText.Text.Length > 4)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage("Verifica tu CVV");

                alert.SetPositiveButton("Ok", (senderAlert, args) =>
                {
                    return;
                });

                Dialog dialog = alert.Create();
                dialog.Show();
                return false;
            }

            // Exactly five characters pass, as in the MM/YY form.
            if (expirationAnswerText.Text.Length != 5)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage("Verifica la fecha de expiración");

                alert.SetPositiveButton("Ok", (senderAlert, args) =>
                {
                    return;
                });

                Dialog dialog = alert.Create();
                dialog.Show();
                return false;
            }

            return true;
        }

    }
}
