/*
 * Lets the user pick a payment method: the list shows the methods from the shared
 * PaymentViewModel, and a tap stores the chosen one back on that model and closes the screen. The
 * payment form reads the choice in its OnResume, so nothing is passed back through an intent or
 * activity result.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;

using Zallabex.Core;

namespace Zallabex.Droid
{
    [Activity(Label = "PaymentOptionsListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PaymentOptionsListActivity : Activity
    {
        private PaymentViewModel model = PaymentViewModel.sharedInstance();
        private List<SPaymentMethod> paymentMethods;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PaymentOptionsList);

            ListView optionsList = FindViewById<ListView>(Resource.Id.list);

            paymentMethods = model.getAllPaymentMethods();
            var adapter = new PaymentMultipleOptionAdapter(this, paymentMethods);

            optionsList.Adapter = adapter;

            optionsList.ItemClick += OptionsList_ItemClick;
        }

        private void OptionsList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter was built from this same list, so e.Position indexes it directly.
            model.paymentMethod = paymentMethods[e.Position];
            base.OnBackPressed();
            this.Finish();
        }

    }

    /// <summary>
    /// Shows one row per method with its name; the item id is just the position.
    /// </summary>
    class PaymentMultipleOptionAdapter : BaseAdapter<string>
    {
        List<SPaymentMethod> options;
        Dictionary<int, string> answersDictionary = new Dictionary<int, string>();
        Context nContext;
        string answer;
        public RegisterActivity registerActivity { get; set; }

        public PaymentMultipleOptionAdapter(Context context, List<SPaymentMethod> _options)
        {
            options = _options;
            nContext = context;
        }

        public override int Count
        {
            get { return options.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override string this[int position]
        {
            get { return options[position].name; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflates a fresh row on each call without using convertView, then sets the row's
            // text to the method's name.
            View view = LayoutInflater.From(nContext).Inflate(Resource.Layout.OptionsListRow, null);

            view.FindViewById<TextView>(Resource.Id.descrip).Text = options[position].name;

            return view;
        }
    }
}
