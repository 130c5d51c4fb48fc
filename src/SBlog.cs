using System;


using SQLite;
using System.Json;

namespace Zallabex
{
	public class SBlog : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public string title{ get; set; }
		public string article{ get; set; }
		public string image_name{ get; set; }
		public string web_url{ get; set; }
		public string author{ get; set; }
		public int event_id{ get; set; }

		/// <summary>
		/// Status 1 inserts or updates; any other status deletes a known article; errors are logged
		/// per row.
		/// </summary>
		public static void processFromServer(JsonValue row)
		{
			try{
				SBlog b = IXSQLDataAccess.sharedInstance ().getObjectAt<SBlog> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (b == null && status == 1) {
					newFromServer (row);
				} else if (b != null && status == 1) {
					b.updateFromServer (row);
				}else if(b != null && status != 1){
					b.deleteFromServer<SBlog>(b.id.ToString());
				}
			}catch(Exception ex){
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SBlog) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SBlog b = new SBlog ();
			b.id = int.Parse ((string)row ["id"]);
			b.title = (string)row ["title"];
			b.article = (string)row ["article"];
			b.web_url = (string)row ["web_url"];
			b.author = (string)row ["author"];
			b.image_name = (string)row ["image_name"];
			b.event_id = int.Parse ((string)row ["event_id"]);

			return IXSQLDataAccess.sharedInstance ().addNewObject (b);
		}

		/// <summary>
		/// Refreshes text, links, author and image; event_id stays as inserted. The save happens
		/// only when a field changed.
		/// </summary>
		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			updatesPerformed += updateField (this.title, (string)row ["title"], result => this.title = (string)result);
			updatesPerformed += updateField (this.article, (string)row ["article"], result => this.article = (string)result);
			updatesPerformed += updateField (this.web_url, (string)row ["web_url"], result => this.web_url = (string)result);
			updatesPerformed += updateField (this.author, (string)row ["author"], result => this.author = (string)result);
			updatesPerformed += updateField (this.image_name, (string)row ["image_name"], result => this.image_name = (string)result);

			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}

			return true;
		}
	}
}
