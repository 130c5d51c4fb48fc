/*
 * Copies poll questions from the server into the local SPollQuestion table, each linked to a poll
 * by poll_id and carrying raw options and validation text. processFromServer inserts, updates or
 * deletes from the stored copy and the row's status, and leaves an absent row with a status other
 * than 1 alone. Every listed key is required, and numeric fields must parse, or the row is logged
 * and skipped.
 */
using System;


using SQLite;
using System.Json;

namespace Zallabex
{
	public class SPollQuestion : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public int poll_id{ get; set; }
		public string question{ get; set; }
		public string options{ get; set; }
		public int kind_id{ get; set; }
		public int event_id{ get; set; }
        public string validation { get; set; }

        public static void processFromServer(JsonValue row)
		{
			try{
				SPollQuestion pollQuestion = IXSQLDataAccess.sharedInstance ().getObjectAt<SPollQuestion> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (pollQuestion == null && status == 1) {
					newFromServer (row);
				} else if (pollQuestion != null && status == 1) {
					pollQuestion.updateFromServer (row);
				}else if (pollQuestion != null && status != 1) {
					pollQuestion.deleteFromServer<SPollQuestion>(pollQuestion.id.ToString());
				}
			}catch(Exception ex){
				// Failures are logged and not rethrown.
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SPollQuestion) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SPollQuestion pollQuestion = new SPollQuestion ();
			pollQuestion.id = int.Parse ((string)row ["id"]);
			pollQuestion.poll_id = int.Parse ((string)row ["poll_id"]);
			pollQuestion.question = (string)row ["question"];
			// options and validation are stored as the server's raw strings, without any parsing
			// here.
			pollQuestion.options = (string)row ["options"];
			pollQuestion.kind_id = int.Parse ((string)row ["kind_id"]);
			pollQuestion.event_id = int.Parse ((string)row ["event_id"]);
            pollQuestion.validation = (string)row ["validation"];

            return IXSQLDataAccess.sharedInstance ().addNewObject (pollQuestion);
		}

		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			// poll_id is refreshed, so a question can move to another poll; event_id is not.
			updatesPerformed += updateField (this.poll_id, int.Parse ((string)row ["poll_id"]), result => this.poll_id = (int)result);
			updatesPerformed += updateField (this.question, (string)row ["question"], result => this.question = (string)result);
			updatesPerformed += updateField (this.options, (string)row ["options"], result => this.options = (string)result);
			updatesPerformed += updateField (this.kind_id, int.Parse ((string)row ["kind_id"]), result => this.kind_id = (int)result);
            updatesPerformed += updateField (this.validation, (string)row ["validation"], result => this.validation = (string)result);

            // The question is written once, only if the summed updateField results are positive.
            if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}

			return true;
		}
	}
}
