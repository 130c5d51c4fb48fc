/*
 * Mirrors payment method rows from the server into the local SPaymentMethod table, including API
 * user and password text. processFromServer chooses insert, update or delete from the stored copy
 * and the row's status, and skips a row that is absent locally with a status other than 1. A
 * missing key or non-numeric id, payment_kind_id or event_id throws, and that exception is logged
 * and the row dropped.
 */
using System;


using SQLite;
using System.Json;

namespace Zallabex
{
	public class SPaymentMethod : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public string name{ get; set; }
		public string api_user{ get; set; }
		public string api_password{ get; set; }
		public int payment_kind_id{ get; set; }
		public int event_id{ get; set; }

		public static void processFromServer(JsonValue row)
		{
			try{
				SPaymentMethod paymentMethod = IXSQLDataAccess.sharedInstance ().getObjectAt<SPaymentMethod> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (paymentMethod == null && status == 1) {
					newFromServer (row);
				} else if (paymentMethod != null && status == 1) {
					paymentMethod.updateFromServer (row);
				}else if (paymentMethod != null && status != 1) {
					paymentMethod.deleteFromServer<SPaymentMethod>(paymentMethod.id.ToString());
				}
			}catch(Exception ex){
				// Exceptions are logged with their inner exception and not rethrown.
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SPaymentMethod) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SPaymentMethod paymentMethod = new SPaymentMethod ();
			paymentMethod.id = int.Parse ((string)row ["id"]);
			paymentMethod.name = (string)row ["name"];
			paymentMethod.payment_kind_id = int.Parse ((string)row ["payment_kind_id"]);
			paymentMethod.event_id = int.Parse ((string)row ["event_id"]);
			// The credentials are stored exactly as the server sent them.
			paymentMethod.api_user = (string)row ["api_user"];
			paymentMethod.api_password = (string)row ["api_password"];

			return IXSQLDataAccess.sharedInstance ().addNewObject (paymentMethod);
		}

		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			// Refreshes name, kind and both credentials; event_id stays as inserted.
			updatesPerformed += updateField (this.name, (string)row ["name"], result => this.name = (string)result);
			updatesPerformed += updateField (this.payment_kind_id, int.Parse ((string)row ["payment_kind_id"]), result => this.payment_kind_id = (int)result);
			updatesPerformed += updateField (this.api_user, (string)row ["api_user"], result => this.api_user = (string)result);
			updatesPerformed += updateField (this.api_password, (string)row ["api_password"], result => this.api_password = (string)result);

			// The row is written only when the summed updateField results are positive.
			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}


			return true;
		}
	}
}
