using UnityEngine;

/// <summary>
/// The AdMob network behind AdsManager.
/// </summary>
public class AdmobMediationController : AdsMediationController
{
}
