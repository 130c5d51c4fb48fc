/*
 * Shows a fixed list of six social network names and, when a row is tapped, a short toast naming
 * the chosen one. The constructor builds the names before OnCreate hands that same list to
 * ChekInAdapter, so row positions match list indexes. The header is painted with the app's main
 * color, and the menu button opens the shared lateral menu.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using FlyMore_Drukkenguyon_Methode_Conferences.Droid;

namespace Zallabex.Droid
{
	[Activity(Label = "CheckInListActivity",ScreenOrientation = ScreenOrientation.Portrait)]
	public class CheckInListActivity:Activity
	{
		/// <summary>
		/// The list order is the on-screen row order; the click handler relies on it.
		/// </summary>
		List<string> socialNetworks;
        ListView checkInList;

		public CheckInListActivity ()
		{
			socialNetworks = new List<string>{ "Facebook","Twitter","Instagram","Swarm","Google+","LinkedIn"};
		}

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_checkInList);

            this.checkInList = this.FindViewById<ListView>(Resource.Id.checkInList);

            var layoutHeader = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            layoutHeader.SetBackgroundColor(Colors.mainColor());

            // The adapter gets the field itself, so the rows and the toast text come from one
            // list.
            ChekInAdapter checkInAdapter = new ChekInAdapter(this,socialNetworks);
            this.checkInList.Adapter = checkInAdapter;
            this.checkInList.ItemClick += CheckInList_ItemClick;

            var menu = this.FindViewById<ImageButton>(Resource.Id.menuButton);

            menu.Click += (object sender, System.EventArgs e) =>
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        void CheckInList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Position maps straight into socialNetworks, the same list given to the adapter.
            Toast.MakeText(this, "Elegiste "+this.socialNetworks[e.Position], ToastLength.Short).Show();
            
        }


        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
