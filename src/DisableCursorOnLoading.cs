/*
 * Hides the mouse cursor once at startup, before the splash screen is shown.
 */
using UnityEngine;

public class DisableCursorOnLoading
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
    static void OnBeforeSceneLoadRuntimeMethod()
    {
        Cursor.visible = false;
    }
}
