// Stand-in for the PayPal Android SDK binding: Com.Paypal.Android.Sdk.Payments (PayPalConfiguration,
// PayPalService, PayPalPayment, PaymentActivity, PaymentConfirmation, ProofOfPayment).
// PaymentActivity is a billing stand-in: it answers unpaid (Result.Canceled) unless a test has
// called PaymentActivity.ApproveNextPaymentForTest first.
using Android.App;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Com.Paypal.Android.Sdk.Payments
{
    public class PayPalConfiguration : Java.Lang.Object, IParcelable
    {
        internal string environment;
        internal string clientId;
        internal string merchantName;

        public PayPalConfiguration Environment(string environment)
        {
            this.environment = environment;
            return this;
        }

        public PayPalConfiguration ClientId(string clientId)
        {
            this.clientId = clientId;
            return this;
        }

        public PayPalConfiguration MerchantName(string merchantName)
        {
            this.merchantName = merchantName;
            return this;
        }

        /// <summary>
        /// Ignores the uri, unlike the PayPal SDK, whose configuration records it;
        /// MerchantUserAgreementUri below ignores its uri the same way.
        /// </summary>
        public PayPalConfiguration MerchantPrivacyPolicyUri(global::Android.Net.Uri uri)
        {
            return this;
        }

        public PayPalConfiguration MerchantUserAgreementUri(global::Android.Net.Uri uri)
        {
            return this;
        }
    }

    public class PayPalService : Service
    {
    }

    public class PayPalPayment : Java.Lang.Object, IParcelable
    {
        internal readonly Java.Math.BigDecimal Amount;
        internal readonly string Currency;
        internal readonly string ShortDescription;

        /// <summary>
        /// paymentIntent is dropped here, unlike the SDK's payment, which keeps the intent.
        /// </summary>
        public PayPalPayment(Java.Math.BigDecimal amount, string currency, string shortDescription, string paymentIntent)
        {
            Amount = amount;
            Currency = currency;
            ShortDescription = shortDescription;
        }
    }

    public class ProofOfPayment : Java.Lang.Object
    {
        internal ProofOfPayment(string state, string paymentId)
        {
            State = state;
            PaymentId = paymentId;
        }

        public string State { get; }

        public string PaymentId { get; }
    }

    public class PaymentConfirmation : Java.Lang.Object, IParcelable
    {
        internal PaymentConfirmation(ProofOfPayment proofOfPayment)
        {
            ProofOfPayment = proofOfPayment;
        }

        public ProofOfPayment ProofOfPayment { get; }
    }

    public class PaymentActivity : Activity
    {
        const string ConfirmationExtra = "com.paypal.android.sdk.paymentConfirmation";

        static readonly object gate = new object();
        static string approvedPaymentId;

        // Test hook: the next payment is answered approved with this payment id.
        public static void ApproveNextPaymentForTest(string paymentId)
        {
            lock (gate)
            {
                approvedPaymentId = paymentId;
            }
        }

        /// <summary>
        /// Finishes at once, with no payment screen and no choice by the buyer. The test hook's
        /// payment id is read and cleared here, so one approval answers just one payment, and an
        /// approved proof always has the state "approved".
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string paymentId;
            lock (gate)
            {
                paymentId = approvedPaymentId;
                approvedPaymentId = null;
            }
            var payment = Intent.GetParcelableExtra("com.paypal.android.sdk.payment") as PayPalPayment;
            string what = payment == null ? "no payment" : payment.Amount + " " + payment.Currency + " \"" + payment.ShortDescription + "\"";
            if (paymentId != null)
            {
                var data = new Intent();
                data.PutExtra(ConfirmationExtra, new PaymentConfirmation(new ProofOfPayment("approved", paymentId)));
                SetResult(Result.Ok, data);
                Os.Event("paypal: " + what + " approved (" + paymentId + ")");
            }
            else
            {
                SetResult(Result.Canceled, null);
                Os.Event("paypal: " + what + " not paid (canceled)");
            }
            Finish();
        }
    }
}
