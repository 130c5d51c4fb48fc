/*
 * Checks registration and profile input, and sends registration, attendant metadata and payment
 * requests through the shared IXWSDataAccess instance. The validators return a bool or an error
 * message. The request methods return null on success and a message for the user otherwise, and
 * they update the stored login status from replies that carry event_status.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SQLite;
using System.Json;
using System.Net.Mail;

namespace Zallabex
{
    public class RegisterViewModel 
    {
        public bool validateEmail(String emailaddress)
        {
            if(emailaddress == null)
                return false;
            
            if(Regex.Match(emailaddress, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$").Success)
                return true;

            return false;
        }

        public bool validateRFC(String rfc)
        {
            if(rfc == null)
                return false;

            // Expects three or four uppercase letters (Ñ and & allowed), a six-digit yymmdd date
            // with month 01-12 and day 01-31, two uppercase letters or digits, and a final A or
            // digit. Optional space or hyphen separators are allowed, so "ABCD 900101 XY1"
            // matches.
            if(Regex.Match(rfc, @"^([A-ZÑ&]{3,4}) ?(?:- ?)?(\d{2}(?:0[1-9]|1[0-2])(?:0[1-9]|[12]\d|3[01])) ?(?:- ?)?([A-Z\d]{2})([A\d])$").Success)
                return true;

            return false;
        }

        public bool validateCP(String cp)
        {
            if(cp == null)
                return false;

            // Four or five digits and nothing else: 01234 passes and 123 fails.
            if(Regex.Match(cp, @"^\d{4,5}$").Success)
                return true;

            return false;
        }

        public bool validateString(String text)
        {
            if(text == null || text.Length < 3)
                return false;
            
            return true;

        }

        /// <summary>
        /// Answers are keyed by the question's position in registerQuestions. The first answer that
        /// is missing, shorter than two characters, or fails the question's pattern returns its
        /// message, and null means every answer passed. A pattern is applied only when it contains
        /// ^.
        /// </summary>
        public string validateAnswers(Dictionary<int,string> metadataAnswersDictionary, List<SPollQuestion> registerQuestions)
        {
            if(registerQuestions == null)
                return null;
            
            for(int i = 0; i < registerQuestions.Count; i++)
            {
                SPollQuestion question = registerQuestions[i];

                if(!metadataAnswersDictionary.ContainsKey(i))
                {
                    return "Faltó responder pregunta " + question.question;
                }

                String value = metadataAnswersDictionary[i];

                if(value.Length < 2)
                {
                    return "Faltó responder pregunta " + question.question;
                }

                if(question.validation != null && question.validation.Contains("^") && !Regex.Match(value, question.validation).Success)
                {
                    return "Formato erroneo en pregunta " + question.question;
                }
            }
            return null;
        }

        public string completeLoggedAtendant(string metadata)
        {
            if(IXWSDataAccess.sharedInstance().userID == null)
                return "No usuario.";

            // metadata is inserted as raw text, so it must already be a serialized JSON value.
            string parameters = "{\"metadata\":"+metadata+"}";

            JsonValue response = IXWSDataAccess.sharedInstance().postJSONRequest("api/attendants/add_metadata/", parameters);

            if(response != null)
            {
                // Here the login status changes only on success, whereas completeLoggedPayment
                // applies event_status before checking the result.
                if((int)response["status"] == 1)
                {
                    if(response.ContainsKey("event_status"))
                    {
                        IXWSDataAccess.sharedInstance().setLoggedUserStatus((int)response["event_status"]);
                    }
                    return null;
                }
                else if(response.ContainsKey("message"))
                {
                    return (string)response["message"];
                }
            }
            return "Se produjo un error, intente de nuevo";
        }

        public string completeLoggedPayment(int paymentKind, Dictionary<string,Object> paymentData)
        {
            string parameters = CTKernel.jsonSerialize(
                new Dictionary<string,Object>()
                {
                    {"payment_kind", paymentKind},
                    {"payment_data", paymentData},
                }
            );

            JsonValue response = IXWSDataAccess.sharedInstance().postJSONRequest("api/payments/complete", parameters);

            if(response != null)
            {
                if(response.ContainsKey("event_status"))
                {
                    IXWSDataAccess.sharedInstance().setLoggedUserStatus((int)response["event_status"]);
                }

                if((int)response["status"] == 1)
                {
                    return null;
                }
                else if(response.ContainsKey("message"))
                {
                    return (string)response["message"];
                }
            }
            return "Error al guardar metadata";
        }

        public string registerAtendant(String username, String password, string extras, string metadata)
        {
            // username, password and the event and client IDs are escaped as JSON strings, while
            // extras and metadata are inserted as raw JSON text.
            string parameters = "{\"username\":" + jsonString(username) + ", \"password\":" + jsonString(password) + ", \"event_id\":" + jsonString(IXWSDataAccess.eventID) + ", \"client_id\":" + jsonString(IXWSDataAccess.clientID) + ", \"extras\":"+extras+", \"metadata\":"+metadata+"}";

            JsonValue response = IXWSDataAccess.sharedInstance().postJSONRequest("api/login/register/", parameters);

            if(response != null)
            {
                if((int)response["status"] == 1)
                {
                    // A successful reply goes to loadUserFromServer, which stores the session only
                    // if the reply carries api_key.
                    IXWSDataAccess.sharedInstance().loadUserFromServer(response);
                    return null;
                }
                else if(response.ContainsKey("message"))
                {
                    return (string)response["message"];  
                }
            }

            return "Se produjo un error, intente de nuevo";
        }

        private static string jsonString(string value)
        {
            // JsonPrimitive.ToString yields a quoted, escaped JSON string, and a null input is
            // sent as an empty string.
            return new JsonPrimitive(value ?? "").ToString();
        }

        /// <summary>
        /// The dictionary must contain first_name, last_name and email, or the indexer throws.
        /// Names need at least three characters, and the email must pass validateEmail.
        /// </summary>
        public string validateString(Dictionary<string, string> extras) 
        {
            if (extras["first_name"].Length < 3)
                return "Nombre invalido";

            if (extras["last_name"].Length < 3)
                return "Apellido invalido";

            if (!validateEmail(extras["email"]))
                return "Email invalido";
            
            return null;
        }
    }
}
