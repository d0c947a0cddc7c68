/*
 * Callback contract for an A/B test session's start, end and received JSON diffs.
 */
using UnityEngine;
using LitJson;

namespace Daltavik {
  public interface DaltavikABTestListener {

    void ABTestSessionDidStart();

    void ABTestSessionDidEnd();

    void ABTestSessionDiffReceived(JsonData diffs);
  }
}
