/*
 * Loads conference rows for the current event from the local SQL store and groups them by the
 * long-date text of their start time, so a list view can show one section per day.
 * listConferenceAtDate must run before getGroupAtSection, because it rebuilds the conferenceGroups
 * dictionary that getGroupAtSection reads. The other methods post small JSON payloads to server
 * endpoints for questions and attendance, and reduce each reply to a bool. updateConferenceData
 * asks the web data access object to synchronize the conference and speaker-conference entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zallabex
{
	public class ConferenceViewModel
	{
		/// <summary>
		/// Keyed by start_time.ToString("D"), the current culture's long date pattern, so every
		/// conference on the same calendar day lands in one list; it stays null until
		/// listConferenceAtDate first runs.
		/// </summary>
		public Dictionary<string,List<SConference>> conferenceGroups;
		public DateTime memoriesActivationDay = new DateTime(2017, 10, 24);
		public DateTime evaluationDeactivateDay = new DateTime(2017, 10, 24,10,54,0);

		public ConferenceViewModel ()
		{
		}

		/// <summary>
		/// A null id returns null without touching the store.
		/// </summary>
		public SConference getConferenceAt(string id){
			if (id != null) {
				return IXSQLDataAccess.sharedInstance ().getObjectAt<SConference> (id);
			}
			return null;
		}

		/// <summary>
		/// With a null dateString every conference of the event is listed; otherwise only those
		/// starting within that day. It returns false only when the query itself returns null; an
		/// empty result still returns true and leaves the dictionary with no groups.
		/// </summary>
		public bool listConferenceAtDate(string dateString){
			conferenceGroups = null;
			conferenceGroups = new Dictionary<string,List<SConference>> ();
			List<SConference> conferences;
			if (dateString == null) {
				conferences = IXSQLDataAccess.sharedInstance () .getObjects<SConference> ("SELECT * FROM SConference WHERE event_id = ? ORDER BY start_time ASC ", new string[]{ IXWSDataAccess.eventID });
			} else {
				// The day bounds are parsed in local time and converted to UTC before formatting,
				// so the query compares UTC text; in a zone at UTC-5, for example, 00:00:01 local
				// becomes 05:00:01 UTC on the same day.
				DateTime dayStart = Convert.ToDateTime (dateString + " 00:00:01");
				string from_dt = dayStart.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss");

				DateTime dayEnd = Convert.ToDateTime (dateString + " 23:59:59");
				string to_dt = dayEnd.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss");
				conferences = IXSQLDataAccess.sharedInstance ().getObjects<SConference> ("SELECT * FROM SConference WHERE start_time >= ? AND start_time <= ? AND event_id = ? ORDER BY start_time ASC", new string[]{ from_dt, to_dt, IXWSDataAccess.eventID});
			}

			if (conferences != null) {
				// Rows arrive ordered by start_time, so each day's list stays chronological and
				// day keys are added in date order.
				foreach (SConference conference in conferences) {
					string dictKey = conference.start_time.ToString("D");
						
					List<SConference> conferenceItems;
					if (conferenceGroups.ContainsKey (dictKey)) {
						conferenceItems = conferenceGroups [dictKey];
					} else {
						conferenceItems = new List<SConference> ();
						conferenceGroups.Add (dictKey, conferenceItems);
					}
					conferenceItems.Add (conference);
					
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Section n is the n-th key in the dictionary's key order. A section at or past the group
		/// count throws from the array index, and a null conferenceGroups throws as well.
		/// </summary>
		public List<SConference> getGroupAtSection(int section){
			string groupKey = conferenceGroups.Keys.ToArray () [section];
			return conferenceGroups[groupKey];
		}

		public bool submitQuestion(SConference conference, string question){
			// The question is tied to the signed-in user, the conference's speaker and the
			// conference itself.
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "user_id", IXWSDataAccess.sharedInstance().userID } ,
				{ "speaker_id", conference.speaker_id } ,
				{"conference_id",conference.id},
				{"question",question}
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);

			// Any response that has a "result" key counts as success, whatever its value. The
			// local row is then marked as asked and saved. No response (a failed request) is false.
			var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/conferences/submit_question/", jsonDataString);
			if (response != null && response.ContainsKey ("result")) {
				conference.asked_question = 1;
				IXSQLDataAccess.sharedInstance ().updateObject (conference);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Success means the reply's "result" converts to a non-zero int. A payload that fails to
		/// serialize, or no reply at all, gives false.
		/// </summary>
		public bool attendToConference(string conferenceID){
			System.Json.JsonValue response = null;
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "conference_id", conferenceID } 
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);
			if (jsonDataString != null) {
				response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/conference_attendants/", jsonDataString);
			}
			if (response != null) {
				if ((int)response ["result"] != 0) {
					return true;
				} else {
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Success only when the reply's "status" equals 1; removeConferenceAttendant below applies
		/// the same rule on its own endpoint.
		/// </summary>
		public bool newConferenceAttendant(string conferenceID){
			System.Json.JsonValue response = null;
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "conference_id", conferenceID } 
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);
			if (jsonDataString != null) {
				response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/conference_attendants/add/", jsonDataString);
			}
			if (response != null) {
				if ((int)response ["status"] == 1) {
					return true;
				} else {
					return false;
				}
			}
			return false;
		}

		public bool removeConferenceAttendant(string conferenceID){
			System.Json.JsonValue response = null;
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "conference_id", conferenceID } 
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);
			if (jsonDataString != null) {
				response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/conference_attendants/remove/", jsonDataString);
			}
			if (response != null) {
				if ((int)response ["status"] == 1) {
					return true;
				} else {
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Always returns true. Conferences are synchronized first and speaker-conference links
		/// second, each with true as the third argument.
		/// </summary>
		public bool updateConferenceData(){
			IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof(SConference), "conference", true);
			IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof(SSpeakerConference), "speaker_conference",true);
			return true;
		}

	}
}
