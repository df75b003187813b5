/*
 * Holds static app-wide state: user profile, current case and its ID, first-load and update flags,
 * and the base API address.
 */
using UnityEngine;

public class GlobalInformation : MonoBehaviour
{
    internal static UserProfile G_UserProfile;
    internal static bool isFirstLoadMain;
    internal static string CaseID;
    internal static Case cur_Case;

    internal static bool isNeedUpdateDB = true;
    internal static string MainUrl = "http://3d.api.casebook.example";
}
