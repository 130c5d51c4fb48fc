/*
 * Keeps event tiers from the server in the local SEventTier table, including price, validity and a
 * start and end date window. processFromServer inserts, updates or deletes according to the stored
 * copy and the row's status, and leaves a missing row with a status other than 1 alone. Prices are
 * parsed culture-independently and dates go through CTKernel.timestampFromString. Any parse
 * failure is logged and the row skipped.
 */
using System;


using SQLite;
using System.Json;
using System.Globalization;

namespace Zallabex
{
	public class SEventTier : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public decimal price{ get; set; }
		public int valid_for{ get; set; }
		public string tier_name{ get; set; }
		public string description{ get; set; }
		public DateTime start_date{ get; set; }
		public DateTime end_date{ get; set; }
		public string image_name{ get; set; }
		public int event_id{ get; set; }

		public static void processFromServer(JsonValue row)
		{
			try{
				SEventTier tier = IXSQLDataAccess.sharedInstance ().getObjectAt<SEventTier> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (tier == null && status == 1) {
					newFromServer (row);
				} else if (tier != null && status == 1) {
					tier.updateFromServer (row);
				}else if (tier != null && status != 1){
					tier.deleteFromServer<SEventTier>(tier.id.ToString());
				}
			}catch(Exception ex){
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SEventTier) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SEventTier tier = new SEventTier ();

			tier.id = int.Parse ((string)row ["id"]);
			// InvariantCulture reads "12.50" as twelve and a half, even on devices whose culture
			// uses a comma as the decimal separator.
			tier.price = decimal.Parse ((string)row ["price"], CultureInfo.InvariantCulture);
			tier.valid_for = int.Parse ((string)row ["valid_for"]);
			// Appends a zero offset, " +0000", to the server's date text before
			// CTKernel.timestampFromString parses it; end_date below gets the same treatment.
			tier.start_date = CTKernel.timestampFromString(((string)row ["start_date"])+" +0000");
			tier.end_date = CTKernel.timestampFromString(((string)row ["end_date"])+" +0000");
			tier.tier_name = (string)row ["tier_name"];
			tier.description = (string)row ["description"];
			tier.image_name = (string)row ["image_name"];
			tier.event_id = int.Parse ((string)row ["event_id"]);


			return IXSQLDataAccess.sharedInstance ().addNewObject (tier);
		}

		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			// Price is parsed first, so bad price text throws before any field changes. A bad
			// end_date leaves price, valid_for and start_date changed in memory but unsaved.
			updatesPerformed += updateField (this.price, decimal.Parse ((string)row ["price"], CultureInfo.InvariantCulture), result => this.price = (decimal)result);
			updatesPerformed += updateField (this.valid_for, int.Parse ((string)row ["valid_for"]), result => this.valid_for = (int)result);
			updatesPerformed += updateField (this.start_date, CTKernel.timestampFromString(((string)row ["start_date"])+" +0000"), result => this.start_date = (DateTime)result);
			updatesPerformed += updateField (this.end_date, CTKernel.timestampFromString(((string)row ["end_date"])+" +0000"), result => this.end_date = (DateTime)result);
			updatesPerformed += updateField (this.tier_name, (string)row ["tier_name"], result => this.tier_name = (string)result);
			updatesPerformed += updateField (this.description, (string)row ["description"], result => this.description = (string)result);
			updatesPerformed += updateField (this.image_name, (string)row ["image_name"], result => this.image_name = (string)result);

			// Writes once, only when the summed updateField results are positive; event_id is not
			// refreshed.
			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}


			return true;
		}
	}
}
