/*
 * Local copy of a user row, refreshed from server sync rows through processFromServer and edited
 * locally through updateFromLocal. Contact details come only in rows that carry an email field;
 * other rows touch names and image only. deletePrivateData blanks those details and
 * updateImageName changes the logged-in user's image, and both write straight to the local store.
 */
using System;
using SQLite;
using System.Json;
using System.Collections.Generic;

namespace Zallabex
{  
    public class SUser:SEntity
    { 
        public bool isSelected;

        [PrimaryKey]
        public int id {get;set;}
        public string first_name {get;set;}
        public string last_name {get;set;}
        public int active_chat {get;set;}
        public string email {get;set;}
        public string company {get;set;}
        public string position {get;set;}
        public string country {get;set;}
        /// <summary>
        /// Held as a string and passed as such to the SSector lookup in getSectorName.
        /// </summary>
        public string sector_id {get;set;}
        public string state {get;set;}
        public string city {get;set;}
        public string office_phone {get;set;}
        public string office_extention {get;set;}
        public string mobile_number {get;set;}
        public string image_name {get;set;}

        /// <summary>
        /// The key is taken from "id" or, failing that, from "userId", and a row with neither is
        /// skipped. Status "1" inserts or updates, and any other status deletes a stored user.
        /// Errors are logged, so the rest of the batch continues.
        /// </summary>
        public static void processFromServer(JsonValue row)
        {
            try{
                string id;
                if (row.ContainsKey ("id")) {
                    id = (string)row ["id"];
                } else if (row.ContainsKey ("userId")) {
                    id = (string)row ["userId"];
                } else {
                    return;
                }

                int status = int.Parse((string)row["status"]);

                SUser user = IXSQLDataAccess.sharedInstance().getObjectAt<SUser>(id);

                if (user == null && status == 1) {
                    SUser.newFromServer(row, id);
                } else if (user != null && status == 1) {
                    user.updateFromServer(row);
                } else if (user != null && status != 1) {
                    user.deleteFromServer<SUser>(id);
                }
            }
            catch(Exception ex){
                System.Console.WriteLine(string.Format("Exception occurred(processFromServer:SUser) {0} {1}",ex.Message,ex.InnerException));
            }

        }

        /// <summary>
        /// userID is passed separately because it may come from either key. Without an email field
        /// the new user gets only its id, names and image.
        /// </summary>
        public static Boolean newFromServer(JsonValue row, string userID)
        {
            SUser user=new SUser();
            user.id = int.Parse(userID);
            user.first_name = (string)row["first_name"];
            user.last_name = (string)row["last_name"];
            user.image_name = (string)row["image_name"];

            // An email field marks the row as carrying full contact details, and company,
            // sector_id, position, country, state, city and mobile_number are then all read from
            // it.
            if (row.ContainsKey("email")) {

                user.email = (string)row["email"];
                user.company = (string)row["company"];
                user.sector_id = (string)row["sector_id"];
                user.position = (string)row["position"];

                user.country = (string)row["country"];
                user.state = (string)row["state"];
                user.city = (string)row["city"];

                user.mobile_number = (string)row["mobile_number"];
            }

            return IXSQLDataAccess.sharedInstance().addNewObject(user);
        }

        public Boolean updateFromServer(JsonValue row)
        {
            int changeCount = 0;

            // Names and image are always compared. changeCount sums the updateField results, and
            // the row is saved once, only when the sum is above zero.
            changeCount += updateField(first_name,(string)row["first_name"],
                delegate(object result) {
                    first_name = (string)result;
                });

             changeCount += updateField(last_name,(string)row["last_name"],
                delegate(object result) {
                    last_name = (string)result;
                });

            changeCount += updateField(image_name,(string)row["image_name"],
                delegate(object result) {
                    image_name = (string)result;
                });

            // Without an email field the stored contact details are left as they are, not cleared.
            if (row.ContainsKey("email")) {

                changeCount += updateField(email, (string)row ["email"],
                    delegate(object result) {
                        email = (string)result;
                    });
                changeCount += updateField(company, (string)row ["company"],
                    delegate(object result) {
                        company = (string)result;
                    });
                changeCount += updateField(sector_id, (string)row ["sector_id"],
                    delegate(object result) {
                        sector_id = (string)result;
                    });

                changeCount += updateField(position, (string)row ["position"],
                    delegate(object result) {
                        position = (string)result;
                    });

                changeCount += updateField(country,(string)row["country"],
                    delegate(object result) {
                        country = (string)result;
                    });
                changeCount += updateField(state,(string)row["state"],
                    delegate(object result) {
                        state = (string)result;
                    });
                changeCount += updateField(city,(string)row["city"],
                    delegate(object result) {
                        city = (string)result;
                    });
                changeCount += updateField(mobile_number,(string)row["mobile_number"],
                    delegate(object result) {
                        mobile_number = (string)result;
                    });
            }

            if(changeCount>0)
            {
                IXSQLDataAccess.sharedInstance().updateObject(this);
            }
            return true;
        }

        /// <summary>
        /// Applies only the keys present in the dictionary and ignores any others: {"city": "X"}
        /// changes city alone. The row is saved once when anything changed, and image_name cannot
        /// be changed this way.
        /// </summary>
        public Boolean updateFromLocal(Dictionary<string,string> row)
        {
            int changeCount = 0;

            if (row.ContainsKey ("first_name")){
                changeCount += updateField(first_name,row["first_name"],
                    delegate(object result) {
                        first_name = (string)result;
                    });
            }
            if (row.ContainsKey ("last_name")){
                changeCount += updateField(last_name,row["last_name"],
                    delegate(object result) {
                        last_name = (string)result;
                    });
            }
            if (row.ContainsKey ("email")){
                changeCount += updateField(email,row["email"],
                    delegate(object result) {
                        email = (string)result;
                    });
            }
            if (row.ContainsKey ("company")){
                changeCount += updateField(company,row["company"],
                    delegate(object result) {
                        company = (string)result;
                    });
            }
            if (row.ContainsKey ("sector_id")){
                changeCount += updateField(sector_id,row["sector_id"],
                    delegate(object result) {
                        sector_id = (string)result;
                    });
            }
            if (row.ContainsKey ("position")){
                changeCount += updateField(position,row["position"],
                    delegate(object result) {
                        position = (string)result;
                    });
            }
            if (row.ContainsKey ("country")){
                changeCount += updateField(country, row["country"],
                    delegate(object result) {
                        country = (string)result;
                    });
            }
            if (row.ContainsKey ("state")){
                changeCount += updateField(state, row["state"],
                    delegate(object result) {
                        state = (string)result;
                    });
            }
            if (row.ContainsKey ("city")){
                changeCount += updateField(city, row["city"],
                    delegate(object result) {
                        city = (string)result;
                    });
            }
            if (row.ContainsKey ("mobile_number")){
                changeCount += updateField(mobile_number, row["mobile_number"],
                    delegate(object result) {
                        mobile_number = (string)result;
                    });
            }
            if(changeCount>0)
            {
                IXSQLDataAccess.sharedInstance().updateObject(this);
            }
            return true;
        }

        /// <summary>
        /// Blanks every contact field, office phone and extension included, while keeping id, names
        /// and image, then writes the row at once.
        /// </summary>
        public void deletePrivateData()
        {
            email = "";
            company = "";
            position = "";
            sector_id = "";

            country = "";
            state = "";
            city = "";

            office_phone = "";
            office_extention = "";
            mobile_number = "";

            IXSQLDataAccess.sharedInstance().updateObject(this);
        }

        /// <summary>
        /// Same lookup as SSpeaker.getSectorName, returning a single space when the sector is not
        /// stored.
        /// </summary>
        public string getSectorName()
        {
            SSector sector = IXSQLDataAccess.sharedInstance().getObjectAt<SSector>(sector_id);

            if (sector != null) {
                return sector.name;
            }
            return " ";
        }

        /// <summary>
        /// Edits the logged-in user's stored row, found by IXWSDataAccess.userID. That row must
        /// already exist locally, or the assignment below dereferences null.
        /// </summary>
        public static void updateImageName(String image_name)
        {
            SUser myself = IXSQLDataAccess.sharedInstance().getObjectAt<SUser>(IXWSDataAccess.sharedInstance().userID);
            myself.image_name = image_name;
            IXSQLDataAccess.sharedInstance().updateObject(myself);
        }
    }
}
