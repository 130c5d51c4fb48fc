/*
 * Loads the current event's galleries into galleryRows and, for each gallery, its images from the
 * local store.
 */
using System.Security.Cryptography;
using System.Collections.Generic;

using SQLite;
using System.Json;

namespace Zallabex
{
	public class EventGalleryViewModel
	{
		public List<SEventGallery> galleryRows; 

		public EventGalleryViewModel ()
		{
		}

		public SEventGallery getEventGalleryAt(string id){
			if (id == null)
				return null;

			return IXSQLDataAccess.sharedInstance ().getObjectAt<SEventGallery> (id);
		}

		/// <summary>
		/// Replaces galleryRows and returns whether the current event has any gallery.
		/// </summary>
		public bool listEventGalleries(){
			galleryRows = null;
			galleryRows = IXSQLDataAccess.sharedInstance ().getObjects<SEventGallery> ("SELECT * FROM SEventGallery WHERE event_id = ?", new string[] {IXWSDataAccess.eventID});

			if(galleryRows.Count > 0){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Filters by gallery id alone. It returns null rather than an empty list when nothing
		/// matches, so callers must test for null.
		/// </summary>
		public List<SEventGalleryImage> listEventGalleryImages(string gallery_id){
			List<SEventGalleryImage> gallery_images = IXSQLDataAccess.sharedInstance ().getObjects<SEventGalleryImage> ("SELECT * FROM SEventGalleryImage WHERE gallery_id = ?", new string[] {gallery_id});

			if (gallery_images.Count > 0) {
				return gallery_images;
			} else { 
				return null;
			}
		}
	}
}
