/*
 * Turns a horizontal fling on a RecyclerView into a one-item step. OnScrolled records the last
 * horizontal delta. When the view starts settling, the listener moves its own position counter one
 * step in that direction, or keeps it if there is no direction, and smooth-scrolls to that
 * position.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Views;
using Java.Lang;
using Java.Util.Concurrent.Atomic;
using Android.Widget;

namespace Zallabex.Droid
{
	[Activity (Label = "RecyclerViewListener")]			
	public class RecyclerViewListener : RecyclerView.OnScrollListener
	{
		private int currentPosition;
		private int itemCount;
		private int direction;

		public RecyclerViewListener(int count) {
			this.itemCount = count;
		}

		public override void OnScrolled(RecyclerView recyclerView, int dx, int dy) {
			// A delta of 10 pixels or less in either direction counts as no direction.
			if (dx > 10 || dx < -10) {
				direction = dx;
			}
			else {
				direction = 0;
			}
		}

		public override void OnScrollStateChanged (RecyclerView recyclerView, int newState)
		{
			switch (newState) {

			case RecyclerView.ScrollStateDragging:
				break;

			case RecyclerView.ScrollStateSettling:
				if (direction > 0) {
					scrollRecyclerView(recyclerView, false);
				}
				else if (direction == 0) recyclerView.SmoothScrollToPosition (currentPosition);
				else scrollRecyclerView(recyclerView, true);
				// Cleared after each settle, so the next fling starts from no direction.
				direction = 0;
				break;

			}
		}

		public void scrollRecyclerView(RecyclerView recyclerView, bool rightDirection) {
			if (rightDirection) {
				if (currentPosition != 0)
					currentPosition--;
			}
			else {
				// The counter is held within 0 and itemCount - 1: with 5 items, a forward step at
				// position 4 keeps 4 and scrolls back to it.
				if (currentPosition != itemCount - 1)
					currentPosition ++;
			}
			recyclerView.SmoothScrollToPosition (currentPosition);
		}
	}
}
