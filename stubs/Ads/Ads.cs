// Stand-ins for the ad service (Relakma, an interstitial ad component) and the device's toast
// notifications (AndroidToast): they log what they would show.
using UnityEngine;

public class Relakma : MonoBehaviour
{
    public void ShowInterstitial() { Debug.Log("Ad: an interstitial would show here"); }
}

public static class AndroidToast
{
    public static void ShowToastNotification(string message, int duration) { Debug.Log("Toast: " + message); }
}
