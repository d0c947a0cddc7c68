/*
 * Callback contract for the start of an app settings download, then either its loaded JSON or an
 * error string.
 */
using UnityEngine;
using LitJson;

namespace Daltavik {
  public interface DaltavikAppSettingsListener {

    void AppSettingsDidLoad(JsonData data);

    void AppSettingsDidFailWithError(string error);

    void AppSettingsDidStartDownload();
  }
}
