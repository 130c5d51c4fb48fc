/*
 * Maps server JSON rows for blog articles onto a local SQLite table. processFromServer looks the
 * row up by id and uses its status to insert it through newFromServer, refresh it through
 * updateFromServer, or delete it. A row that is absent locally and has a status other than 1 is
 * ignored. Every JSON value is read as a string, and numbers are parsed from it.
 */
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

		public static void processFromServer(JsonValue row)
		{
			try{
				SBlog blog = IXSQLDataAccess.sharedInstance ().getObjectAt<SBlog> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (blog == null && status == 1) {
					newFromServer (row);
				} else if (blog != null && status == 1) {
					blog.updateFromServer (row);
				}else if(blog != null && status != 1){
					blog.deleteFromServer<SBlog>(blog.id.ToString());
				}
			}catch(Exception ex){
				// Any failure, such as a missing key or a non-numeric id or status, is logged here
				// and the row is skipped instead of the exception propagating.
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SBlog) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SBlog blog = new SBlog ();
			// int.Parse throws FormatException on non-numeric text, which the catch in
			// processFromServer turns into a log line.
			blog.id = int.Parse ((string)row ["id"]);
			blog.title = (string)row ["title"];
			blog.article = (string)row ["article"];
			blog.web_url = (string)row ["web_url"];
			blog.author = (string)row ["author"];
			blog.image_name = (string)row ["image_name"];
			blog.event_id = int.Parse ((string)row ["event_id"]);

			return IXSQLDataAccess.sharedInstance ().addNewObject (blog);
		}

		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			// Sums the updateField results and writes once, only when the sum is positive; id and
			// event_id are never changed here.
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
