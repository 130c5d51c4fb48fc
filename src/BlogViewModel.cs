/*
 * Reads the current event's blog articles from the local store, either all of them with the
 * highest id first or a single one by id, where a null id gives null.
 */
using System.Security.Cryptography;
using System.Collections.Generic;

using SQLite;
using System.Json;

namespace Zallabex
{
	public class BlogViewModel
	{
		public Dictionary<string, List< SBlog>> blogGroups;

		public BlogViewModel()
		{

		}

		public List<SBlog> getAllArticles(){
			return IXSQLDataAccess.sharedInstance ().getObjects<SBlog>("SELECT * FROM SBlog WHERE event_id = ? ORDER BY id DESC ", new string[] { IXWSDataAccess.eventID});
		}

		public SBlog getArticleAt(string id){
			if (id == null)
				return null;

			return IXSQLDataAccess.sharedInstance ().getObjectAt<SBlog> (id);
		}	
	}
}
