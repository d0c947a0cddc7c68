/*
 * Declares the callbacks an ads listener implements for an ad starting, appearing and its popup
 * being dismissed, and for the more-games screen appearing or dismissing; each failure callback
 * passes an error string.
 */
using UnityEngine;

namespace Daltavik {
  public interface DaltavikAdsListener {

    void AdDidStart();

    void AdDidFailToStart(string error);

    void AdWillAppear();

    void AdDidAppear();

    void AdDidFailToAppear(string error);

    void AdPopupDidDismiss();

    void AdMoreGamesWillAppear();

    void AdMoreGamesDidAppear();

    void AdMoreGamesDidFailToAppear(string error);

    void AdMoreGamesDidDismiss();
  }
}
