/*
 * Supports the review screens. It lists the current event's conferences that can be reviewed,
 * fetches one conference by id, and posts poll answers, conference reviews and event reviews to
 * the web API. The conference list is left in conferenceRows for the caller to read after the
 * call.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace Zallabex
{
	public class ReviewViewModel
	{
		public List<SConference> conferenceRows;
		public List<SPoll> pollRows;
		public ReviewViewModel()
		{
		}

		/// <summary>
		/// Without a date, lists conferences that are open for review and not yet reviewed. With a
		/// date, lists every reviewable conference starting by the end of that day, reviewed or
		/// not. Returns whether a list came back.
		/// </summary>
		public Boolean listConferenceAtDate(String dateString)
		{
			conferenceRows = null;
			if (dateString == null)
			{
				conferenceRows = IXSQLDataAccess.sharedInstance().getObjects<SConference>("SELECT * FROM SConference WHERE no_review = 0 " +
				                                                                           "AND review_submitted = 0 AND event_id = ? " +
				                                                                           "ORDER BY start_time ASC", new[]{IXWSDataAccess.eventID});
			}
			else
			{
				System.Console.WriteLine(dateString);
				// The end of the given day is formatted as "yyyy-MM-dd HH:mm:ss" and bound as the
				// upper limit for start_time.
				var date = Convert.ToDateTime(dateString + " 23:59:59");
				var dayEndString = date.ToString("yyyy-MM-dd HH:mm:ss");
				conferenceRows = IXSQLDataAccess.sharedInstance().getObjects<SConference>("SELECT * FROM SConference WHERE start_time <= ? " +
				                                                                           "AND no_review = 0 AND event_id = ? " +
				                                                                           "ORDER BY start_time ASC", new[]{dayEndString, IXWSDataAccess.eventID});
			}

			if (conferenceRows != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public SConference getConferenceAt(String id)
		{
			if (id != null)
			{
				return IXSQLDataAccess.sharedInstance().getObjectAt<SConference>(id);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// answers is inserted as raw JSON, and the id as an unquoted literal, so both must already
		/// be valid JSON. A null targetID sends poll_id instead of target_id. Returns the server's
		/// result, or 0.
		/// </summary>
		public int submitPollAnswers(String answers, String targetID, String pollID)
		{
			String requestString;
			if (targetID == null)
			{
				requestString = "{\"answers\":"+answers+", \"poll_id\":"+ pollID +"}";
			}
			else
			{
				requestString = "{\"answers\":" + answers + ", \"target_id\":" + targetID + "}";
			}

			var result = IXWSDataAccess.sharedInstance().postJSONRequest("api/conferences/submit_poll_answers/", requestString);

			if (result!= null && result.ContainsKey("result"))
			{
				return (int)result["result"];
			}
			return 0;
		}

		public Boolean submitConferenceReview(SConference conference, int score, String comment)
		{
			var requestString = "{\"user_id\":" + IXWSDataAccess.sharedInstance().userID + ", " +
				"\"speaker_id\":" + conference.speaker_id + ", "+
				"\"conference_id\":" + conference.id + ", " +
				"\"score\":" + score + ", " +
				"\"comment\":" + new JsonPrimitive(comment).ToString() + "}";

			var result = IXWSDataAccess.sharedInstance().postJSONRequest("api/conferences/submit_evaluation", requestString);

			if (result!= null && result.ContainsKey("result"))
			{
				// Marking the conference as submitted drops it from the undated list on the next
				// call.
				conference.review_submitted = 1;
				IXSQLDataAccess.sharedInstance().updateObject(conference);
				return true;
			}

			return false;
		}

		public Boolean submitEventReview(int contentScore, int serviceScore, int facilitiesScore, int generalScore, int nextEvent, String comment)
		{
			var requestString = "{\"content_score\":" + contentScore + ", " +
				"\"service_score\":" + serviceScore + ", "+
				"\"facilities_score\":" + facilitiesScore + ", " +
				"\"general_score\":" + generalScore + ", " +
				"\"next_event\":" + nextEvent + ", " +
				"\"comment\":" + new JsonPrimitive(comment).ToString() + "}";

			// Shares the evaluation endpoint with conference reviews. Success only means that the
			// reply has a "result" key.
			var result = IXWSDataAccess.sharedInstance().postJSONRequest("api/conferences/submit_evaluation", requestString);

			if (result != null && result.ContainsKey("result"))
			{
				return true;
			}

			return false;
		}

	}
}
