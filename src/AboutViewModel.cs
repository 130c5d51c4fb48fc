/*
 * Reads sponsors and the current event from the local SQLite store, groups sponsors by kind for
 * sectioned display, and posts two mail forms to the web service. fetchSponsors must run before
 * getSponsorAtSection, because it rebuilds sponsorGroups and that method indexes into it. Every
 * query is scoped to IXWSDataAccess.eventID. updateSponsorData asks the server to synchronize
 * sponsor rows into the store that these queries read.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

using SQLite;
using System.Json;

namespace Zallabex
{
	public class AboutViewModel
	{
		/// <summary>
		/// Maps kind_id, as text, to that kind's sponsors in priority order; it stays null until
		/// fetchSponsors runs.
		/// </summary>
		public Dictionary<string, List<SSponsor>> sponsorGroups;

		public AboutViewModel()
		{
		}

		/// <summary>
		/// A null id returns null without touching the store.
		/// </summary>
		public SSponsor getSponsorAt(string id){
			if (id == null)
				return null;

			return IXSQLDataAccess.sharedInstance ().getObjectAt<SSponsor> (id);
		}

		public bool fetchSponsors(){
			sponsorGroups = new Dictionary<string, List<SSponsor>>();

			// The CASE maps priority 0 to a very large number, so rows with priorities 3, 0, 1
			// come back as 1, 3, 0.
			List<SSponsor> sponsors = IXSQLDataAccess.sharedInstance ().getObjects<SSponsor>("SELECT * FROM SSponsor WHERE event_id = ? ORDER BY CASE WHEN priority = 0 THEN 199999999999999 else priority END ", new string[] { IXWSDataAccess.eventID});

			if (sponsors.Count() > 0){
				foreach (SSponsor sponsor in sponsors) {

					string dictKey = sponsor.kind_id.ToString ();

					List<SSponsor> sponsorList;

					// The first sponsor of a kind creates its list and later ones append, so each
					// group keeps the query's priority order.
					if (sponsorGroups.ContainsKey(dictKey)) {
						sponsorList = sponsorGroups[dictKey];
					} else {
						sponsorList = new List<SSponsor> ();
						sponsorGroups.Add (dictKey, sponsorList);
					}

					sponsorList.Add (sponsor);
				}
			}

			// Returns true on every path, including when no sponsors exist.
			return true;
		}

		public List<SSponsor> getSponsorAtSection(int section){
			// Section n is the nth key in the order the dictionary enumerates them; a section at
			// or past the key count throws IndexOutOfRangeException.
			string key = sponsorGroups.Keys.ToArray () [section];
			return sponsorGroups [key];
		}


		public SEvent getEvent(){
			return IXSQLDataAccess.sharedInstance ().getObjectAt<SEvent> (IXWSDataAccess.eventID);
		}

		public List<SSponsor> getAllSponsors(){
			// Same CASE trick as fetchSponsors, but on kind_id, so kind 0 sorts after every other
			// kind.
			return IXSQLDataAccess.sharedInstance ().getObjects<SSponsor>("SELECT * FROM SSponsor WHERE event_id = ? ORDER BY CASE WHEN kind_id = 0 THEN 199999999999999 else kind_id END ", new string[] { IXWSDataAccess.eventID});

		}


		/// <summary>
		/// Returns null when status is 1, otherwise the server's message if it sent one; a null
		/// response or a missing message gives the fixed error text.
		/// </summary>
		public string BeSponsorSendMail(string mailData)
		{
			JsonValue result = IXWSDataAccess.sharedInstance ().postJSONRequest("api/sponsors/mail", mailData);

			if (result != null) {
				if ((int)result ["status"] == 1) {
					return null;
				} else {
					if (result.ContainsKey ("message")) {
						return (string)result ["message"];
					}
				}
			}
			return "Se produjo un error, intente de nuevo";
		}

		/// <summary>
		/// Follows the same result rules as BeSponsorSendMail, posting to the contact endpoint
		/// instead.
		/// </summary>
		public string ContactSendMail(string mailData)
		{
			JsonValue result = IXWSDataAccess.sharedInstance ().postJSONRequest("api/contact_us/mail/", mailData);

			if(result != null)
			{
				if((int)result ["status"] == 1)
				{
					return null;
				}
				else
				{
					if (result.ContainsKey ("message"))
					{
						return (string)result ["message"];
					}
				}
			}
			return "Se produjo un error, intente de nuevo";
		}

		public bool updateSponsorData(){
			IXWSDataAccess.sharedInstance().synchronizeEntity( typeof(SSponsor), "sponsor", true);
			return true;
		}
	}
}
