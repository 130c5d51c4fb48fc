/*
 * Shows one blog article chosen by the "blog_id" extra: it looks the article up through the model
 * and, if it is not there, asks the shared data access to synchronize the "blog" entity and looks
 * again. When the screen is opened from a notification, the event in "event_id" is selected before
 * that lookup. A found article fills the title, the author, a WebView with the article wrapped in
 * a small HTML page, and an image loaded with FFImageLoading. The web button opens the article's
 * own link.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;

namespace Zallabex.Droid
{
	/// <summary>
	/// Shows one blog article: title, author, image, text and a link to the full article.
	/// </summary>
	[Activity (Label = "BlogDetaiLayoutActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class BlogDetaiLayoutActivity : Activity
	{
		BlogViewModel model = new BlogViewModel();
		SBlog blogRow;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.BlogDetail);
			TextView titleText = FindViewById<TextView> (Resource.Id.blogTitle);
			TextView authorText = FindViewById<TextView> (Resource.Id.blogAuthor);
			ImageViewAsync blogImage = FindViewById<ImageViewAsync> (Resource.Id.blogImage);
			WebView articleText = FindViewById<WebView> (Resource.Id.blogArticle);
			Button webButton = FindViewById<Button> (Resource.Id.blogWebButton);
			titleText.SetTextColor (Colors.mainColor ());
			webButton.SetTextColor (Colors.mainColor ());

			FindViewById<ImageButton> (Resource.Id.menuButton).Click += delegate {
				LateralMenu.sharedInstance().openDialog (this);
			};

			// Runs before the lookup below, so the event selection is in place when the article is
			// searched for.
			if (Intent.GetBooleanExtra ("is_notification", false)) {
				IXWSDataAccess.sharedInstance ().SelectEventID (Intent.GetStringExtra ("event_id"));
			}

			blogRow = model.getArticleAt (Intent.GetStringExtra ("blog_id"));
			// An article announced by a push may be newer than the last sync: fetch it first.
			if (blogRow == null) {
				// The second lookup has no further fallback: if it is still null, the layout stays
				// empty and the web button gets no handler.
				IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof (SBlog), "blog", false);
				blogRow = model.getArticleAt (Intent.GetStringExtra ("blog_id"));
			}
			if (blogRow != null) {
				titleText.Text = blogRow.title;
				authorText.Text = blogRow.author;
				// The article markup goes in unchanged inside a body that justifies it and sets
				// its text color.
				string htmlText = "<html><body style='text-align:justify; color:#65686D'>" + blogRow.article + "</body></html>";
				articleText.LoadData (htmlText, "text/html", "utf-8");

				string image_url = CTKernel.imageStringURL (blogRow.image_name);
				// A null or empty URL skips loading, so blogImage keeps whatever the layout gives
				// it.
				if (!string.IsNullOrEmpty (image_url)) {
					ImageService.Instance.LoadUrl (image_url).Into (blogImage);
				}

				webButton.Click += (object sender, EventArgs e) => {
					// Requiring the "http" prefix also accepts "https"; a null, empty or relative
					// link makes the tap do nothing.
					if (blogRow.web_url != null && blogRow.web_url.StartsWith ("http")) {
						this.StartActivity (new Intent (Intent.ActionView, Android.Net.Uri.Parse (blogRow.web_url)));
					}
				};
			}
		}
	}
}
