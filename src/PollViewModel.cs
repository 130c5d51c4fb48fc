/*
 * Holds poll state as one shared instance: database lookups of polls and questions for the current
 * event, plus in-memory answers keyed by question position. Screens write answers through the Save
 * methods. SaveAnswers picks its dictionary from senderActivity, so the caller must set
 * senderActivity first. The instance and its dictionaries last until ResetInstance clears the
 * static reference, after which sharedInstance builds a fresh, empty one. updatePollData
 * synchronises polls and then their questions from the server.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zallabex
{
    public class PollViewModel
    {

        public List<SPoll> pollRows;

        /// <summary>
        /// Created on the first call to sharedInstance, without locking.
        /// </summary>
        private static PollViewModel instance;

        public Dictionary<int, string> answersDictionary = new Dictionary<int, string>();

        public Dictionary<int, string> extrasDictionary = new Dictionary<int, string>();

        public Dictionary<int, string> generalAnswersDictionary = new Dictionary<int, string>();

        public Dictionary<int, string> partialAnswersDictionary = new Dictionary<int, string>();

        public Dictionary<int, string> pollAnswersDictionary = new Dictionary<int, string>();

        public string promotionalCode;

        /// <summary>
        /// Selects the dictionary SaveAnswers writes to: 1 general, 2 partial, 3 poll; any other
        /// value stores nothing.
        /// </summary>
        public int senderActivity;

        /// <summary>
        /// Last section and row that had focus, as kept by SaveScrollData.
        /// </summary>
        public int lastFocusSection;

        public int lastFocusPosition;

        public string paymentMethod;

        public int paymentmethodID;

        public static PollViewModel sharedInstance()
        {
            if (instance == null)
            {
                instance = new PollViewModel();
            }
            return instance;
        }

        public void ResetInstance()
        {
            // Only drops the static reference; holders of the old instance keep using it and its
            // answers.
            instance = null;
        }

        public bool listPolls()
        {
            pollRows = IXSQLDataAccess.sharedInstance().getObjects<SPoll>("SELECT * FROM SPoll WHERE event_id = ? AND kind_id = 19", new string[1]
            {
            IXWSDataAccess.eventID
            });
            // True whenever the query returns a list, even an empty one.
            if (pollRows != null)
            {
                return true;
            }
            return false;
        }

        public bool getCurrentPoll()
        {
            // Both bounds are checked in SQL against this string. A poll counts as current only
            // when start_time is before it and end_time after it, so one starting exactly now does
            // not count.
            string now = CTKernel.stringFromTimestamp(DateTime.Now);
            if (IXSQLDataAccess.sharedInstance().getObjects<SPoll>("SELECT * FROM SPoll WHERE event_id = ? AND kind_id = 19 AND start_time < ? AND end_time > ?", new string[3]
            {
            IXWSDataAccess.eventID,
            now,
            now
            }).Count() > 0)
            {
                return true;
            }
            return false;
        }

        public List<SPollQuestion> getPollQuestions(string pollID)
        {
            List<SPollQuestion> questions = IXSQLDataAccess.sharedInstance().getObjects<SPollQuestion>("select * from SPollQuestion where poll_id=?", new string[1]
            {
            pollID
            });
            if (questions != null)
            {
                return questions;
            }
            return null;
        }

        public List<SPollQuestion> getRegisterPoll()
        {
            // Gathers, through a subquery, the questions of every poll with kind_id 17 for the
            // current event.
            return IXSQLDataAccess.sharedInstance().getObjects<SPollQuestion>("select q.* from SPollQuestion as q where q.poll_id in (select id from SPoll as p where p.kind_id = 17 and p.event_id = ?)", new string[1]
            {
            IXWSDataAccess.eventID
            });
        }

        public List<SPollQuestion> getGeneralEvaluationPoll()
        {
            return IXSQLDataAccess.sharedInstance().getObjects<SPollQuestion>("select * from SPollQuestion where poll_id in (select id from SPoll where kind_id=1 and event_id = ?)", new string[1]
            {
            IXWSDataAccess.eventID
            });
        }

        public List<SPollQuestion> getPartialEvaluationPoll()
        {
            return IXSQLDataAccess.sharedInstance().getObjects<SPollQuestion>("select * from SPollQuestion where poll_id in (select id from SPoll where kind_id=18 and event_id = ?)", new string[1]
            {
            IXWSDataAccess.eventID
            });
        }

        public List<SPoll> getPolls()
        {
            // Only the id column is selected, so the other SPoll fields keep their defaults in the
            // returned objects.
            return IXSQLDataAccess.sharedInstance().getObjects<SPoll>("select id from SPoll where kind_id=19 and event_id = ?", new string[1]
            {
            IXWSDataAccess.eventID
            });
        }

        public SPoll getPollAt(string pollID)
        {
            if (pollID != null)
            {
                return IXSQLDataAccess.sharedInstance().getObjectAt<SPoll>(pollID);
            }
            return null;
        }

        public SPollQuestion getQuestionAt(string questionID)
        {
            if (questionID != null)
            {
                return IXSQLDataAccess.sharedInstance().getObjectAt<SPollQuestion>(questionID);
            }
            return null;
        }

        public void SaveAnswersData(int position, string answer)
        {
            // Indexer assignment overwrites any earlier answer at the same position instead of
            // throwing on a duplicate key.
            answersDictionary[position] = answer;
        }

        public void SaveExtrasData(int position, string answer)
        {
            extrasDictionary[position] = answer;
        }

        public void SavePaymentData(int id, string answer)
        {
            // Stores only the latest choice; a second call replaces both fields.
            paymentMethod = answer;
            paymentmethodID = id;
        }

        public void SaveScrollData(int section, int position)
        {
            lastFocusSection = section;
            lastFocusPosition = position;
        }

        public void SaveAnswers(int position, string answer)
        {
            // The values are exclusive, so at most one dictionary receives the answer.
            if (senderActivity == 1)
            {
                generalAnswersDictionary[position] = answer;
            }
            if (senderActivity == 2)
            {
                partialAnswersDictionary[position] = answer;
            }
            if (senderActivity == 3)
            {
                pollAnswersDictionary[position] = answer;
            }
        }

        public bool updatePollData()
        {
            // Polls are synchronised before their questions.
            IXWSDataAccess.sharedInstance().synchronizeEntity(typeof(SPoll), "poll", true);
            IXWSDataAccess.sharedInstance().synchronizeEntity(typeof(SPollQuestion), "poll_question", true);
            return true;
        }
    }
}
