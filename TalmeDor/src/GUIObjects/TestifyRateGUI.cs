/*
 * Records the chosen star rating on the tester object, then moves the user journey to its next
 * state.
 */
using UnityEngine.UI;

namespace TalmeDor.GUIObjects {
    public class TestifyRateGUI : TestifyLinkedGUI {
        public void rateGame(int starRating) {
            TestifyInstance.getTesterObject().setGameRating(starRating);
            TestifyInstance.transitionToNextUserJourneyState();
        }
    }
}
