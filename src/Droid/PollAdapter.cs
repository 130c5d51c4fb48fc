using Android.Content;
using Android.Widget;
using System.Collections.Generic;
using Android.Views;

namespace Zallabex.Droid
{
	/// <summary>
	/// Poll list adapter; each row shows a 1-based "Encuesta N" label and the poll text.
	/// </summary>
	class PollAdapter: BaseAdapter<string>{
		List<string> nItems;
		Context nContext;

		public PollAdapter(Context context, List<string> items) {
			this.nItems = items;
			this.nContext = context;
		}

		public override int Count {
			get {
				return this.nItems.Count;
			}
		}


		public override long GetItemId (int position)
		{
			return position;
		}

		public override string this [int position] {
			get {
				return this.nItems [position];
			}
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View row = convertView;
			if (row == null) {
				// Inflating with a null parent ignores the item layout's root layout parameters.
				row = LayoutInflater.From (this.nContext).Inflate (Resource.Layout.item_poll, null, false);
			}

			TextView labelView = row.FindViewById <TextView> (Resource.Id.titleText);
			TextView bodyView = row.FindViewById <TextView> (Resource.Id.bodyText);

			labelView.SetTextColor (Colors.mainColor ());

			// Position 0 shows as "Encuesta 1".
			labelView.Text = "Encuesta "+(position + 1);
			bodyView.Text = this.nItems[position];

			return row;

		}

	}

	/// <summary>
	/// Decodes an image file scaled down close to a target size to save memory.
	/// </summary>
	public static class BitmapHelpers{
		public static Android.Graphics.Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
		{
			// First we create some options used to decode the image.
			// Read information from file here without loading the
			// full file to memory.
			Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };

			// Now we read the file information stored in the BitmapFactory class
			// settings are set to the options so we can use them in calculations later on.
			Android.Graphics.BitmapFactory.DecodeFile(fileName, options);

			// here we create local variables with the height and width of our image
			int outHeight = options.OutHeight;
			int outWidth = options.OutWidth;
			// variable to hold how many times we will divide our image.
			// Ints are to be used here
			// as this way it partially decodes the image also saving memory.
			var inSampleSize = 1;
			// Sample size stays 1 when the image already fits; the decoder downscales by this
			// factor.
			if (outHeight > height || outWidth > width)
			{
				// Integer division on the smaller side: 4000x3000 to 1000x1000 gives 3000/1000 =
				// 3.
				inSampleSize = outWidth > outHeight ? outHeight / height : outWidth / width;
			}
			//We then reset the options to decode the file again. We set the sample size to equal memory efficient.
			options.InSampleSize = inSampleSize;

			// Now we actually decode the file because we have specified a scale.
			options.InJustDecodeBounds = false;
			return Android.Graphics.BitmapFactory.DecodeFile(fileName, options);
		}
	}
}
