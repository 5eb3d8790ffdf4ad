/*
 * Reports reachability only: any state other than NotReachable returns true.
 */
using UnityEngine;

public class CheckInternetConnection
{
    public static bool CheckConnectionNow()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }
}
