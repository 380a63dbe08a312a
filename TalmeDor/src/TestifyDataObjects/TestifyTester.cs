/*
 * Holds the tester's mailing email, game rating and hashed ID, and writes them under "user_data"
 * in the submission. Email and ID are written only when non-empty, while the rating is always
 * written, as "0" if it was never set.
 */
using UnityEngine;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    public sealed class TestifyTester
    {
        private string _mailingEmail;
        private int _gameRating;
        private string _hashedId;

        public TestifyTester()
        {
        }

        public void appendFeedbackToSubmissionNode(JSONClass jsonObject)
        {
            if(!string.IsNullOrEmpty(_mailingEmail))
            {
                jsonObject["user_data"]["email"] = _mailingEmail;
            }
            if(!string.IsNullOrEmpty(_hashedId))
            {
                jsonObject["user_data"]["id"] = _hashedId;
            }
            jsonObject["user_data"]["game_rating"] = _gameRating.ToString();
        }

        public void setMailingEmail(string email)
        {
            _mailingEmail = email;
        }

        public void setGameRating(int rating)
        {
            _gameRating = rating;
        }

        public void setTID(string value)
        {
            _hashedId = value;
        }

        public string getHashedId()
        {
            return _hashedId;
        }

        public void reset()
        {
            // Clears the email and rating but keeps the hashed ID, so the ID is still written
            // after a reset.
            this._mailingEmail = null;
            this._gameRating = 0;
        }
    }
}
