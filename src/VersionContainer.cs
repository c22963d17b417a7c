/*
 * Holds the app's local version as shared static state, starting at 1.8.10564.
 */
using UnityEngine;

public class VersionContainer  {
    private static Version localVersion = new Version(1, 8, 10564);

    public static Version LocalVersion
    {
        get { return localVersion; }
        set { localVersion = value; }
    }

}
